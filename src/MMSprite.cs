// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class MMSprite : UnityEngine.MonoBehaviour {
	public int sortingOrder { get; set; }
	public int sortingLayerID { get; set; }
	public Sprite sprite { get; set; }
	public Color color { get; set; }
	public bool boundsMapDirty;
	public ValMap boundsMap;
	public int localChangeCounter;
	public bool UsesTexture(Texture2D tex) { throw new System.NotImplementedException(); }
	public Vector2[] GetLocalCorners() { throw new System.NotImplementedException(); }
	public Vector2[] GetLocalCornersForSize(float width, float height) { throw new System.NotImplementedException(); }
	public void SetLocalCorners(Vector2[] corners) { throw new System.NotImplementedException(); }
}
