// Stands in for the PixSurf pixel-surface library: a plain raster of colours, origin bottom left.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixSurf {
/// <summary>
/// A totalWidth x totalHeight raster. Shapes replace the pixels whose centres they cover;
/// textures are alpha blended over them.
/// </summary>
public class PixelSurface : MonoBehaviour {
	public int totalWidth { get; set; }
	public int totalHeight { get; set; }
	public int sortingLayerID { get; set; }

	Color32[] pixels = new Color32[0];

	/// <summary>Reallocates the raster at totalWidth x totalHeight (all transparent).</summary>
	public void Reset() {
		pixels = new Color32[totalWidth * totalHeight];
	}

	public void SetSortingLayer(int sortingLayerID) {
		this.sortingLayerID = sortingLayerID;
	}

	public void Clear(Color color) {
		Array.Fill(pixels, (Color32)color);
	}

	/// <summary>Gets a pixel; transparent outside the raster. (PixelDisplay passes the flag as
	/// false; nothing here depends on it.)</summary>
	public Color GetPixel(int x, int y, bool flag) {
		return At(x, y);
	}

	Color32 At(int x, int y) {
		if (x < 0 || y < 0 || x >= totalWidth || y >= totalHeight) return new Color32(0, 0, 0, 0);
		return pixels[y * totalWidth + x];
	}

	public void SetPixel(int x, int y, Color color) {
		Plot(x, y, color);
	}

	void Plot(int x, int y, Color32 c) {
		if (x >= 0 && y >= 0 && x < totalWidth && y < totalHeight) pixels[y * totalWidth + x] = c;
	}

	/// <summary>Fills row y from x0 up to (not including) x1, clipped.</summary>
	void Span(int y, int x0, int x1, Color32 c) {
		if (y < 0 || y >= totalHeight) return;
		x0 = Math.Max(x0, 0);
		x1 = Math.Min(x1, totalWidth);
		if (x1 > x0) Array.Fill(pixels, c, y * totalWidth + x0, x1 - x0);
	}

	// First pixel whose centre is at or past v.
	static int Cover(double v) { return (int)Math.Ceiling(v - 0.5); }

	/// <summary>A one-pixel line (Bresenham), both ends included.</summary>
	public void DrawLine(Vector2 p1, Vector2 p2, Color color) {
		Color32 c = color;
		int x0 = (int)Math.Round(p1.x), y0 = (int)Math.Round(p1.y);
		int x1 = (int)Math.Round(p2.x), y1 = (int)Math.Round(p2.y);
		int dx = Math.Abs(x1 - x0), dy = -Math.Abs(y1 - y0);
		int sx = x0 < x1 ? 1 : -1, sy = y0 < y1 ? 1 : -1, err = dx + dy;
		while (true) {
			Plot(x0, y0, c);
			if (x0 == x1 && y0 == y1) break;
			int e2 = 2 * err;
			if (e2 >= dy) { err += dy; x0 += sx; }
			if (e2 <= dx) { err += dx; y0 += sy; }
		}
	}

	public void FillRect(Rect rect, Color color) {
		int x0 = Cover(rect.x), x1 = Cover(rect.x + rect.width);
		int y1 = Cover(rect.y + rect.height);
		for (int y = Cover(rect.y); y < y1; y++) Span(y, x0, x1, color);
	}

	/// <summary>Scanline fill, even-odd rule, sampled at pixel centres.</summary>
	public void FillPolygon(List<Vector2> points, Color color) {
		int n = points.Count;
		if (n < 3) return;
		Color32 c = color;
		float minY = float.MaxValue, maxY = float.MinValue;
		foreach (var p in points) { minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y); }
		var xs = new List<double>();
		for (int y = Math.Max(Cover(minY), 0); y < Math.Min(Cover(maxY), totalHeight); y++) {
			double sy = y + 0.5;
			xs.Clear();
			for (int i = 0, j = n - 1; i < n; j = i++) {
				Vector2 a = points[j], b = points[i];
				if ((a.y <= sy) != (b.y <= sy)) xs.Add(a.x + (sy - a.y) * (b.x - a.x) / (b.y - a.y));
			}
			xs.Sort();
			for (int k = 0; k + 1 < xs.Count; k += 2) Span(y, Cover(xs[k]), Cover(xs[k + 1]), c);
		}
	}

	public void FillEllipse(Rect rect, Color color) {
		DrawRing(rect, float.MaxValue, color);
	}

	public void DrawEllipse(Rect rect, Color color) {
		DrawRing(rect, 1, color);
	}

	/// <summary>The band of the ellipse in rect that lies within thickness of its edge.</summary>
	public void DrawRing(Rect rect, float thickness, Color color) {
		Color32 c = color;
		double rx = rect.width / 2, ry = rect.height / 2;
		double cx = rect.x + rx, cy = rect.y + ry;
		double ix = rx - thickness, iy = ry - thickness;
		int x0 = Cover(rect.x), x1 = Cover(rect.x + rect.width);
		int y1 = Cover(rect.y + rect.height);
		for (int y = Cover(rect.y); y < y1; y++) {
			for (int x = x0; x < x1; x++) {
				double dx = x + 0.5 - cx, dy = y + 0.5 - cy;
				if (dx * dx / (rx * rx) + dy * dy / (ry * ry) > 1) continue;
				if (ix > 0 && iy > 0 && dx * dx / (ix * ix) + dy * dy / (iy * iy) < 1) continue;
				Plot(x, y, c);
			}
		}
	}

	/// <summary>Draws srcRect of the texture scaled into destRect, tinted and alpha blended.</summary>
	public void DrawTexture(Texture2D tex, Rect destRect, Rect srcRect, Color32[] srcPixels, Color tint) {
		Color32 t = tint;
		Blit(tex, srcPixels, destRect, srcRect, s => new Color32((byte)(s.r * t.r / 255), (byte)(s.g * t.g / 255),
			(byte)(s.b * t.b / 255), (byte)(s.a * t.a / 255)));
	}

	/// <summary>Draws with the given colour wherever the texture has alpha (as font glyphs).</summary>
	public void DrawTextureWithColor(Texture2D tex, Rect destRect, Rect srcRect, Color color) {
		Color32 k = color;
		Blit(tex, tex.GetPixels32(), destRect, srcRect, s => new Color32(k.r, k.g, k.b, (byte)(s.a * k.a / 255)));
	}

	void Blit(Texture2D tex, Color32[] src, Rect dest, Rect srcRect, Func<Color32, Color32> shade) {
		if (dest.width == 0 || dest.height == 0) return;
		int x0 = Cover(dest.x), x1 = Cover(dest.x + dest.width);
		int y1 = Cover(dest.y + dest.height);
		for (int y = Math.Max(Cover(dest.y), 0); y < Math.Min(y1, totalHeight); y++) {
			int sy = (int)Math.Floor(srcRect.y + (y + 0.5 - dest.y) * srcRect.height / dest.height);
			if (sy < 0 || sy >= tex.height) continue;
			for (int x = Math.Max(x0, 0); x < Math.Min(x1, totalWidth); x++) {
				int sx = (int)Math.Floor(srcRect.x + (x + 0.5 - dest.x) * srcRect.width / dest.width);
				if (sx < 0 || sx >= tex.width) continue;
				Color32 s = shade(src[sy * tex.width + sx]);
				if (s.a == 0) continue;
				int i = y * totalWidth + x;
				Color32 d = pixels[i];
				int a = s.a, na = 255 - a;
				pixels[i] = new Color32((byte)((s.r * a + d.r * na) / 255), (byte)((s.g * a + d.g * na) / 255),
					(byte)((s.b * a + d.b * na) / 255), (byte)(a + d.a * na / 255));
			}
		}
	}

	/// <summary>A new texture holding a copy of rect (transparent where it leaves the raster).</summary>
	public Texture2D GetTexture(Rect rect) {
		int left = (int)rect.x, bottom = (int)rect.y, w = (int)rect.width, h = (int)rect.height;
		var tex = new Texture2D(w, h);
		var copy = new Color32[w * h];
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) copy[y * w + x] = At(left + x, bottom + y);
		}
		tex.SetPixels32(copy, 0);
		tex.Apply();
		return tex;
	}
}
}
