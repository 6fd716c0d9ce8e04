/*
 * Provides a script-facing pixel drawing layer on a PixelSurface, with rectangles given by their
 * left and bottom edges. Lines, polygons, rectangles, ellipses, text and images become surface
 * calls, and thin and thick strokes take separate paths. As a display layer, it sets the surface's
 * sorting layer from the layer number and starts cleared at 960x640. Script assignments of color,
 * scale, scroll and mode on its map go through an override that updates a field, the transform or
 * the display manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PixSurf;
using Miniscript;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(PixelSurface))]
public class PixelDisplay : DisplayBase
{
	public ScreenFont smallFont;
	public ScreenFont mediumFont;
	public ScreenFont normalFont;
	public ScreenFont largeFont;

	public Color defaultColor = Color.white;

	PixelSurface pixSurf;

	/// <summary>
	/// Reports the surface's current size, which Clear can change.
	/// </summary>
	public int width { get { return pixSurf.totalWidth; } }
	public int height { get { return pixSurf.totalHeight; } }

	// Called by Unity when running in play mode
	void Awake()
	{
		pixSurf = GetComponent<PixelSurface>();
	}

	public void Clear()
	{
		Clear(Color.white, 960, 640);			// 960x640 is the conventional "pixel display" dimensions
	}

	public void Clear(Color color, int width, int height)
	{
		// Resizes only when the size differs, since Reset rebuilds the surface; Clear() on a
		// display that is already 960x640 just fills it white.
		if (pixSurf.totalWidth != width || pixSurf.totalHeight != height) {
			pixSurf.totalWidth = width;
			pixSurf.totalHeight = height;
			pixSurf.Reset();			// need to pass this to apply the new size
		}
		pixSurf.Clear(color);
	}

	public void DrawLine(int x1, int y1, int x2, int y2, Color color, float width=1)
	{
		if (width < 1.01f) {
			pixSurf.DrawLine(new Vector2(x1, y1), new Vector2(x2, y2), color);
		} else {
			// Draw a thick line as a rectangle
			Vector2 line = new Vector2(y2 - y1, x1 - x2);
			float mag = line.magnitude;
			// A zero-length thick line draws nothing.
			if (mag == 0) return;
			line = line * width * 0.5f / mag;
			List<Vector2> poly = new List<Vector2>() {
				new Vector2(x1 - line.x, y1 - line.y),
				new Vector2(x1 + line.x, y1 + line.y),
				new Vector2(x2 + line.x, y2 + line.y),
				new Vector2(x2 - line.x, y2 - line.y)
			};
			pixSurf.FillPolygon(poly, color);
		}
	}

	public void DrawPoly(List<Vector2> polygon, Color color, float width=1)
	{
		if (polygon.Count < 3) return;
		if (width < 1.01f) {
			// Starting from the last point closes the outline back to the first.
			Vector2 prev = polygon[polygon.Count - 1];
			for (int i = 0; i < polygon.Count; i++) {
				Vector2 pt = polygon[i];
				pixSurf.DrawLine(prev, pt, color);
				prev = pt;
			}
		} else {
			// remove any zero-length segments first or we'll get bad output
			Vector2 prev = polygon[0];
			// Walks backward, comparing each point to its successor and wrapping to the first
			// point, so a closing duplicate of the first point is dropped too. The caller's list
			// is changed in place.
			for (int i = polygon.Count - 1; i >= 0; --i) {
				if (polygon[i] == prev) {
					polygon.RemoveAt(i);
				} else {
					prev = polygon[i];
				}
			}

			// Fill a thick border
			List<Vector2> inside = MathUtils.InsetPolygon(polygon, width * 0.5f);
			// The closed inner ring followed by the closed outer ring forms one polygon, so the
			// fill can cover the band between the two offsets.
			inside.Add(inside[0]);
			List<Vector2> outside = MathUtils.InsetPolygon(polygon, -width * 0.5f);
			inside.AddRange(outside);
			inside.Add(outside[0]);
			pixSurf.FillPolygon(inside, color);
		}
	}

	public void FillPoly(List<Vector2> polygon, Color color)
	{
		pixSurf.FillPolygon(polygon, color);
	}

	public void DrawRect(int left, int bottom, int width, int height, Color color, float lineWidth=1)
	{
		if (width == 0 || height == 0) return;
		if (lineWidth <= 1.01f) {
			Vector2 bl = new Vector2(left, bottom);
			// Corners use width - 1, so a width of 10 covers pixels left through left + 9.
			Vector2 br = new Vector2(left + width - 1, bottom);
			Vector2 tl = new Vector2(left, bottom + height - 1);
			Vector2 tr = new Vector2(left + width - 1, bottom + height - 1);
			pixSurf.DrawLine(tl, tr, color);
			pixSurf.DrawLine(tr, br, color);
			pixSurf.DrawLine(br, bl, color);
			pixSurf.DrawLine(bl, tl, color);
		} else {
			// The user will expect the bounds to be the outside edge of the rectangle, but this
			// rectangle is drawn using the middle of the math rect, so there's going to be an off-by-a-half
			// error built in.  We compensate for this by centering the lines we draw on the left, right, top, and bottom
			// of the math rect - and then drawing "lineWidth" around that.
			float half = lineWidth * 0.5f;

			// For example, left 0, bottom 0, 10x10 at lineWidth 4: top spans y 8..12 and bottom
			// spans y -2..2, both across x -2..12. The sides span y 2..8, exactly between them.
			pixSurf.FillRect(new Rect(left - half, bottom + height - half, width + lineWidth, lineWidth), color);	// top
			pixSurf.FillRect(new Rect(left - half, bottom - half, width + lineWidth, lineWidth), color);	// bottom
			pixSurf.FillRect(new Rect(left - half, bottom + half, lineWidth, height - lineWidth), color);	// left
			pixSurf.FillRect(new Rect(left + width - half, bottom + half, lineWidth, height - lineWidth), color);	// right
		}
	}

	public void FillRect(int left, int bottom, int width, int height, Color color)
	{
		if (width == 0 || height == 0) return;
		Rect r = new Rect(left, bottom, width, height);
		pixSurf.FillRect(r, color);
	}

	public void DrawEllipse(int left, int bottom, int width, int height, Color color, float lineWidth=1)
	{
		if (width == 0 || height == 0) return;
		if (lineWidth <= 1.01f) {
			Rect r = new Rect(left, bottom, width, height);
			pixSurf.DrawEllipse(r, color);
		} else {
			float half = lineWidth * 0.5f;
			// Grows the bounds by half the stroke on each side so the ring is centered on them:
			// 100x50 at lineWidth 4 becomes a 104x54 rect at left - 2, bottom - 2.
			Rect r = new Rect(left - half, bottom - half, width + lineWidth, height + lineWidth);
			pixSurf.DrawRing(r, lineWidth, color);
		}
	}

	public void FillEllipse(int left, int bottom, int width, int height, Color color)
	{
		if (width == 0 || height == 0) return;
		Rect r = new Rect(left, bottom, width, height);
		pixSurf.FillEllipse(r, color);
	}

	// Functions below here are internal, not part of the Pixel display API.

	public Color GetPixel(int x, int y)
	{
		return pixSurf.GetPixel(x, y, false);
	}

	public void SetPixel(int x, int y, Color c)
	{
		pixSurf.SetPixel(x, y, c);
	}

	public void DrawImage(Texture2D tex, Rect destRect, Rect srcRect, Color32[] srcPixels, Color tint) {
		pixSurf.DrawTexture(tex, destRect, srcRect, srcPixels, tint);
	}

	public void DrawString(string s, int x, int y, Color color, string fontname="normal") {
		if (string.IsNullOrEmpty(s)) return;

		ScreenFont font = normalFont;
		// Any other font name falls back to the normal font.
		if (fontname == "large") font = largeFont;
		else if (fontname == "small") font = smallFont;
		else if (fontname == "medium") font = mediumFont;

		Texture2D srcTex = font.fontTexture;
		Rect r = new Rect(x, y, font.charWidth, font.charHeight);
		// Each character advances by its width minus kerning; for example, 10 - 2 moves 8 pixels.
		float xstep = r.width - font.kerning;
		foreach (char c in s) {
			Rect srcRect = font.GetCharBoundsInTexture(c);
			pixSurf.DrawTextureWithColor(srcTex, r, srcRect, color);
			r.x += xstep;
		}
	}

	public Texture2D GetImage(int left, int bottom, int width, int height)
	{
		var tex = pixSurf.GetTexture(new Rect(left, bottom, width, height));
		tex.filterMode = FilterMode.Point;			// (makes scaling in sprites less blurry)
		return tex;
	}

	#region DisplayBase methods

	public override void Init()
	{
		// Sorting layers are looked up by name; for example, layer 3 uses 'Display 3'.
		int sortID = SortingLayer.NameToID("Display " + layerNum);
		// Lets Init work even if Awake has not run yet.
		if (pixSurf == null) Awake();
		pixSurf.sortingLayerID = sortID;
		pixSurf.Reset();
		Clear(new Color(0,0,.05f), 960, 640);	// (960x640 is the conventional resolution for this display)
	}

	public override void SetLayer(int newLayerNum)
	{
		base.SetLayer(newLayerNum);
		int sortID = SortingLayer.NameToID("Display " + layerNum);
		if (pixSurf != null) pixSurf.SetSortingLayer(sortID);
	}

	public override ValMap GetClass()
	{
		return MiniMicroAPI.PixelDisplayClass();
	}

	protected override void FillOutMap() {
		base.FillOutMap();
		// Returns true for mode and for a scale list with fewer than two items, and false for
		// every other key.
		map.assignOverride = (key, value) => {
			switch (key.ToString()) {
				case "color": defaultColor = ColorUtils.ToColor(value.ToString()); break;
				case "mode":
					// The script integer is cast to a display Mode and applied to this layer
					// through the display manager.
					var mode = (DisplayManager.Mode)value.IntValue();
					DisplayManager.instance.SetDisplayMode(layerNum, mode);
					return true;
				case "scale":
					// Accepts [sx, sy] or a single number; non-finite values leave the transform
					// unchanged.
					if (value is ValList valList) {
						var items = valList.values;
						if (items.Count < 2) return true;
						float sx = items[0].FloatValue();
						float sy = items[1].FloatValue();
						if (float.IsFinite(sx) && float.IsFinite(sy)) transform.localScale = new Vector3(sx, sy, 1);
					} else {
						float s = value.FloatValue();
						if (float.IsFinite(s)) transform.localScale = Vector3.one * s;
					}
					break;
				case "scrollX":
					var vec = transform.localPosition;
					// Negated and scaled by 0.01, so scrollX 100 puts the display at local x -1.
					vec.x = -value.FloatValue() * 0.01f;
					if (float.IsFinite(vec.x)) transform.localPosition = vec;
					break;
				case "scrollY":
					var vec2 = transform.localPosition;
					vec2.y = -value.FloatValue() * 0.01f;
					if (float.IsFinite(vec2.y)) transform.localPosition = vec2;
					break;
			}
			return false;
		};
		string[] keys = new[] {"color", "scale", "scrollX", "scrollY"};
		// Replays values set directly on this map, not ones found elsewhere by Lookup, so the
		// field and transform match them once the map is built.
		foreach (string k in keys) {
			var key = new ValString(k);
			var value = map.Lookup(key, out var foundInMap);
			if (foundInMap == map) map.assignOverride?.Invoke(key, value);
		}
	}
	
	public override DisplayManager.Mode GetMode()
	{
		return DisplayManager.Mode.Pixel;
	}
	#endregion
}
