// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace PixSurf {
public class PixelSurface : UnityEngine.MonoBehaviour {
	public int totalWidth { get; set; }
	public int totalHeight { get; set; }
	public int sortingLayerID { get; set; }
	public void Reset() { throw new System.NotImplementedException(); }
	public void Clear(Color color) { throw new System.NotImplementedException(); }
	public void SetSortingLayer(int sortingLayerID) { throw new System.NotImplementedException(); }
	public void DrawLine(Vector2 p1, Vector2 p2, Color color) { throw new System.NotImplementedException(); }
	public void FillPolygon(List<Vector2> points, Color color) { throw new System.NotImplementedException(); }
	public void FillRect(Rect rect, Color color) { throw new System.NotImplementedException(); }
	public void DrawEllipse(Rect rect, Color color) { throw new System.NotImplementedException(); }
	public void DrawRing(Rect rect, float thickness, Color color) { throw new System.NotImplementedException(); }
	public void FillEllipse(Rect rect, Color color) { throw new System.NotImplementedException(); }
	public Color GetPixel(int x, int y, bool flag) { throw new System.NotImplementedException(); }
	public void SetPixel(int x, int y, Color color) { throw new System.NotImplementedException(); }
	public void DrawTexture(Texture2D tex, Rect destRect, Rect srcRect, Color32[] srcPixels, Color tint) { throw new System.NotImplementedException(); }
	public void DrawTextureWithColor(Texture2D tex, Rect destRect, Rect srcRect, Color color) { throw new System.NotImplementedException(); }
	public Texture2D GetTexture(Rect rect) { throw new System.NotImplementedException(); }
}
}
