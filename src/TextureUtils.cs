using System;
using UnityEngine;

/// <summary>
/// Copies and in-place flips and quarter turns of textures, for the Image class.
/// </summary>
public static class TextureUtils {
	/// <summary>A new texture holding the part of tex in the given rectangle (clipped to tex);
	/// null if none of it lies in tex.</summary>
	public static Texture2D Subsection(Texture2D tex, int left, int bottom, int width, int height) {
		int x0 = Math.Max(left, 0), y0 = Math.Max(bottom, 0);
		int w = Math.Min(left + width, tex.width) - x0, h = Math.Min(bottom + height, tex.height) - y0;
		if (w <= 0 || h <= 0) return null;
		var result = new Texture2D(w, h);
		result.SetPixels32(Remap(tex, w, h, (x, y) => (x + x0, y + y0)), 0);
		result.Apply();
		return result;
	}

	public static void FlipVertical(Texture2D tex) {
		Replace(tex, tex.width, tex.height, (x, y) => (x, tex.height - 1 - y));
	}

	public static void FlipHorizontal(Texture2D tex) {
		Replace(tex, tex.width, tex.height, (x, y) => (tex.width - 1 - x, y));
	}

	/// <summary>A quarter turn counter-clockwise.</summary>
	public static void RotateLeft(Texture2D tex) {
		Replace(tex, tex.height, tex.width, (x, y) => (y, tex.height - 1 - x));
	}

	public static void Rotate180(Texture2D tex) {
		Replace(tex, tex.width, tex.height, (x, y) => (tex.width - 1 - x, tex.height - 1 - y));
	}

	/// <summary>A quarter turn clockwise.</summary>
	public static void RotateRight(Texture2D tex) {
		Replace(tex, tex.height, tex.width, (x, y) => (tex.width - 1 - y, x));
	}

	// Pixels of a w x h image whose pixel (x, y) comes from tex at source(x, y).
	static Color32[] Remap(Texture2D tex, int w, int h, Func<int, int, (int, int)> source) {
		Color32[] src = tex.GetPixels32(), result = new Color32[w * h];
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				var (sx, sy) = source(x, y);
				result[y * w + x] = src[sy * tex.width + sx];
			}
		}
		return result;
	}

	// Rebuilds tex at w x h from its own pixels.
	static void Replace(Texture2D tex, int w, int h, Func<int, int, (int, int)> source) {
		var pixels = Remap(tex, w, h, source);
		tex.Reinitialize(w, h);
		tex.SetPixels32(pixels, 0);
		tex.Apply();
	}
}
