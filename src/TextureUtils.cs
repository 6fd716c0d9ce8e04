// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class TextureUtils {
	public static Texture2D Subsection(Texture2D tex, int left, int bottom, int width, int height) { throw new System.NotImplementedException(); }
	public static void FlipVertical(Texture2D tex) { throw new System.NotImplementedException(); }
	public static void FlipHorizontal(Texture2D tex) { throw new System.NotImplementedException(); }
	public static void RotateLeft(Texture2D tex) { throw new System.NotImplementedException(); }
	public static void Rotate180(Texture2D tex) { throw new System.NotImplementedException(); }
	public static void RotateRight(Texture2D tex) { throw new System.NotImplementedException(); }
}
