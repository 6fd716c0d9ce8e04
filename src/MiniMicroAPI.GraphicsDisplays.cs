/*
 * Builds, once each, the MiniScript class maps for pixel, sprite and tile displays; each map
 * inherits from the shared display class and holds intrinsics that act on the script's `self` map.
 * Every intrinsic first turns `self` into its C# display object, using the display wrapper stored
 * under the handle key, through GetDisplayAndColor, GetSpriteDisplay or GetTileDisplay. It then
 * reads its named parameters from the call context and forwards them to the display's drawing,
 * image or cell methods. If the handle is missing or holds the wrong type, the pixel and sprite
 * helpers create a fresh display and attach it to `self`, while `pixel` looks the display up by
 * the map's index instead. Each class map is cached in a static field after the first call, and
 * assignment into it is disallowed once it is fully built.
 */
using Miniscript;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// A container for "global" Mini Micro API functions that
// require access to Unity types.  Most of the intrinsic
// API is implemented in the Miniscript package, and is
// platform-neutral.  This class adds the additional bits
// needed by (and available to) Mini Micro.
public partial class MiniMicroAPI : MonoBehaviour {

	/// <summary>
	/// Returns the cached map after the first call, so the intrinsics are created once and shared
	/// by every pixel display map. The 960 by 640 size here is only the class-level default;
	/// `clear` writes the actual size onto each instance.
	/// </summary>
	public static ValMap PixelDisplayClass() {
		if (pixelDisplayClass != null) return pixelDisplayClass;
		pixelDisplayClass = new ValMap();
		// Setting magicIsA makes any key missing here fall through to the shared display class.
		pixelDisplayClass.SetElem(ValString.magicIsA, DisplayClass());
		pixelDisplayClass["mode"] = DisplayModeModule()["pixel"];
		pixelDisplayClass["width"] = new ValNumber(960);
		pixelDisplayClass["height"] = new ValNumber(640);
		pixelDisplayClass["scale"] = ValNumber.one;
		pixelDisplayClass["scrollX"] = ValNumber.zero;
		pixelDisplayClass["scrollY"] = ValNumber.zero;
		pixelDisplayClass["color"] = new ValString("#FFFFFFFF");

		var f = Intrinsic.Create("");
		f.AddParam("self");
		// `color` has a default string here, so it is never null inside clear unless the script
		// passes null explicitly; the fallback to display.defaultColor in GetDisplayAndColor then
		// applies.
		f.AddParam("color", new ValString("#00000000"));
		f.AddParam("width", new ValNumber(960));
		f.AddParam("height", new ValNumber(640));
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			// Fails only when `self` is not a map or no pixel display could be obtained; in that
			// case the call quietly returns null.
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			float width = MiniscriptUtils.GetFloat(context.variables, "width", 960f);
			float height = MiniscriptUtils.GetFloat(context.variables, "height", 640f);
			// Fractional sizes are rounded, for example 959.6 becomes 960, before the display is
			// reset.
			display.Clear(color, Mathf.RoundToInt(width), Mathf.RoundToInt(height));
			// Also update the width and height on our map, so the code can always get this info.
			var self = context.GetVar("self") as ValMap;
			// These are read back from the display rather than copied from the arguments, so the
			// map reports whatever size the display actually adopted.
			self["width"] = new ValNumber(display.width);
			self["height"] = new ValNumber(display.height);
			// Scale is reset to 1 and both scroll offsets to 0 on the instance map as part of
			// clearing.
			self.SetElem(magicScale, ValNumber.one);
			self.SetElem(new ValString("scrollX"), ValNumber.zero);
			self.SetElem(new ValString("scrollY"), ValNumber.zero);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["clear"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x1", ValNumber.zero);
		f.AddParam("y1", ValNumber.zero);
		f.AddParam("x2", new ValNumber(960));
		f.AddParam("y2", new ValNumber(640));
		// `color` has no default, so an omitted color arrives as null and GetDisplayAndColor
		// substitutes the display's defaultColor. The same holds for every drawing call below that
		// declares `color` without a default.
		f.AddParam("color");
		f.AddParam("penSize", ValNumber.one);
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			// Coordinates are converted to integers; with no arguments the line runs from (0,0) to
			// (960,640), the full default display diagonal.
			int x1 = context.GetLocalInt("x1");
			int y1 = context.GetLocalInt("y1");
			int x2 = context.GetLocalInt("x2");
			int y2 = context.GetLocalInt("y2");
			float penSize = MiniscriptUtils.GetFloat(context.variables, "penSize", 1f);
			display.DrawLine(x1, y1, x2, y2, color, penSize);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["line"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("points");
		f.AddParam("color");
		f.AddParam("penSize", ValNumber.one);
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			var pointsVal = context.GetLocal("points");
			// Anything other than a list raises a script-visible TypeException instead of
			// returning null.
			if (!(pointsVal is ValList)) throw new TypeException("List of [x,y] coordinates required for drawPoly");
			// Converts the list of [x,y] pairs into the vector list that DrawPoly expects.
			var points = MiniscriptUtils.ToVector2fList((ValList)pointsVal);
			float penSize = MiniscriptUtils.GetFloat(context.variables, "penSize", 1f);
			display.DrawPoly(points, color, penSize);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["drawPoly"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("points");
		f.AddParam("color");
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			var pointsVal = context.GetLocal("points");
			if (!(pointsVal is ValList)) throw new TypeException("List of [x,y] coordinates required for drawPoly");
			var points = MiniscriptUtils.ToVector2fList((ValList)pointsVal);
			display.FillPoly(points, color);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["fillPoly"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", new ValNumber(100));
		f.AddParam("height", new ValNumber(100));
		f.AddParam("color");
		f.AddParam("penSize", ValNumber.one);
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			// The rectangle is given by its lower-left corner plus size; with no arguments it is
			// 100 by 100 at the origin.
			int left = context.GetLocalInt("left");
			int bottom = context.GetLocalInt("bottom");
			int width = context.GetLocalInt("width");
			int height = context.GetLocalInt("height");
			float penSize = MiniscriptUtils.GetFloat(context.variables, "penSize", 1f);
			display.DrawRect(left, bottom, width, height, color, penSize);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["drawRect"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", new ValNumber(100));
		f.AddParam("height", new ValNumber(100));
		f.AddParam("color");
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			int left = context.GetLocalInt("left");
			int bottom = context.GetLocalInt("bottom");
			int width = context.GetLocalInt("width");
			int height = context.GetLocalInt("height");
			display.FillRect(left, bottom, width, height, color);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["fillRect"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", new ValNumber(100));
		f.AddParam("height", new ValNumber(100));
		f.AddParam("color");
		f.AddParam("penSize", ValNumber.one);
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			int left = context.GetLocalInt("left");
			int bottom = context.GetLocalInt("bottom");
			int width = context.GetLocalInt("width");
			int height = context.GetLocalInt("height");
			float penSize = MiniscriptUtils.GetFloat(context.variables, "penSize", 1f);
			// The ellipse is described by the same bounding-box parameters as drawRect, so a given
			// box produces an ellipse inscribed in the matching rectangle.
			display.DrawEllipse(left, bottom, width, height, color, penSize);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["drawEllipse"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", new ValNumber(100));
		f.AddParam("height", new ValNumber(100));
		f.AddParam("color");
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			int left = context.GetLocalInt("left");
			int bottom = context.GetLocalInt("bottom");
			int width = context.GetLocalInt("width");
			int height = context.GetLocalInt("height");
			display.FillEllipse(left, bottom, width, height, color);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["fillEllipse"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x", ValNumber.zero);
		f.AddParam("y", ValNumber.zero);
		// Reading a pixel needs no color, so this does its own display lookup instead of calling
		// GetDisplayAndColor.
		f.code = (context, partialResult) => {
			PixelDisplay display = null;
			var self = context.GetVar("self") as ValMap;
			if (self == null) return Intrinsic.Result.Null;
			var handle = self.Lookup(_handle) as ValWrapper;
			// On a bad handle this does not create a new display; it asks the display manager for
			// the pixel display at the map's `index`, and returns null if none is found.
			if (handle != null && handle.content is PixelDisplay) {
				display = handle.content as PixelDisplay;
			} else {
				// Dang... a scripter really screwed this one up.
				// Fall back on the display at this map's index.
				var dispIndex = self["index"].IntValue();
				display = instance.displayManager.Display(dispIndex, DisplayManager.Mode.Pixel) as PixelDisplay;
			}
			if (display == null) return Intrinsic.Result.Null;
			int x = context.GetLocalInt("x");
			int y = context.GetLocalInt("y");
			// The color is returned to the script as a hex string.
			return new Intrinsic.Result(ColorUtils.ToHexString(display.GetPixel(x, y)));
		};
		pixelDisplayClass["pixel"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x", ValNumber.zero);
		f.AddParam("y", ValNumber.zero);
		f.AddParam("color");
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			int x = context.GetLocalInt("x");
			int y = context.GetLocalInt("y");
			display.SetPixel(x, y, color);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["setPixel"] = f.GetFunc();

		f = Intrinsic.Create("");
		// -1 is the sentinel for "use the natural size" in the width, height, srcWidth and
		// srcHeight parameters below.
		var minusone = new ValNumber(-1);
		f.AddParam("self");
		f.AddParam("image");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", minusone);
		f.AddParam("height", minusone);
		f.AddParam("srcLeft", ValNumber.zero);
		f.AddParam("srcBottom", ValNumber.zero);
		f.AddParam("srcWidth", minusone);
		f.AddParam("srcHeight", minusone);
		f.AddParam("tint", new ValString("#FFFFFF"));
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			var image = context.GetLocal("image") as ValMap;
			// A non-map `image`, or one without an ImageHandle, is ignored and returns null rather
			// than raising an error.
			if (image == null) return Intrinsic.Result.Null;
			var handleWrapper = image.Lookup(_handle) as ValWrapper;
			if (handleWrapper == null || !(handleWrapper.content is ImageHandle)) return Intrinsic.Result.Null;

			var dest = new Rect(MiniscriptUtils.GetInt(context.variables, "left", 0),
								MiniscriptUtils.GetInt(context.variables, "bottom", 0),
								MiniscriptUtils.GetInt(context.variables, "width", -1),
								MiniscriptUtils.GetInt(context.variables, "height", -1));
			var src = new Rect(MiniscriptUtils.GetInt(context.variables, "srcLeft", 0),
								MiniscriptUtils.GetInt(context.variables, "srcBottom", 0),
								MiniscriptUtils.GetInt(context.variables, "srcWidth", -1),
								MiniscriptUtils.GetInt(context.variables, "srcHeight", -1));
			// The tint is parsed separately here; the `color` produced by GetDisplayAndColor is
			// not used by drawImage.
			var tint = ColorUtils.ToColor(MiniscriptUtils.GetString(context.variables, "tint", "#FFFFFF"));
			var handle = handleWrapper.content as ImageHandle;
			// Empty images are rejected before the -1 defaults are filled in, so those defaults
			// never produce a zero-sized rectangle.
			if (handle.texture2D.width <= 0 || handle.texture2D.height <= 0) return Intrinsic.Result.Null;	// can't/don't draw empty images
			// The source defaults to the whole texture and the destination defaults to the source
			// size. Example: a 64 by 32 image drawn with width 128 and no other sizes gives src 64
			// by 32 and dest 128 by 32.
			if (src.width < 0) src.width = handle.texture2D.width;
			if (src.height < 0) src.height = handle.texture2D.height;
			if (dest.width < 0) dest.width = src.width;
			if (dest.height < 0) dest.height = src.height;
			// The pixel array is fetched once and kept on the handle, so later draws of the same
			// image skip GetPixels32.
			if (handle.pixels == null) {
				handle.pixels = handle.texture2D.GetPixels32();
			}
			display.DrawImage(handle.texture2D, dest, src, handle.pixels, tint);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["drawImage"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("left", ValNumber.zero);
		f.AddParam("bottom", ValNumber.zero);
		f.AddParam("width", new ValNumber(960));
		f.AddParam("height", new ValNumber(640));
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			var left = context.GetLocalInt("left");
			var bottom = context.GetLocalInt("bottom");
			var width = context.GetLocalInt("width");
			var height = context.GetLocalInt("height");
			// Copies the given region of the display into a texture; a null result from the
			// display is passed back to the script as null.
			Texture2D image = display.GetImage(left, bottom, width, height);
			if (image == null) return Intrinsic.Result.Null;
			// TextureToImage wraps the texture as a script image map before returning it.
			return new Intrinsic.Result(TextureToImage(image), true);
		};
		pixelDisplayClass["getImage"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("str");
		f.AddParam("x", ValNumber.zero);
		f.AddParam("y", ValNumber.zero);
		f.AddParam("color");
		f.AddParam("fontName", new ValString("normal"));
		f.code = (context, partialResult) => {
			PixelDisplay display;
			Color color;
			if (!GetDisplayAndColor(context, out display, out color)) return Intrinsic.Result.Null;
			var str = MiniscriptUtils.GetString(context.variables, "str");
			var x = MiniscriptUtils.GetInt(context.variables, "x");
			var y = MiniscriptUtils.GetInt(context.variables, "y");
			// Both strings are read without explicit defaults here; `fontName` still falls back to
			// "normal" through its parameter default.
			var fontName = MiniscriptUtils.GetString(context.variables, "fontName");
			display.DrawString(str, x, y, color, fontName);
			return Intrinsic.Result.Null;
		};
		pixelDisplayClass["print"] = f.GetFunc();

		// Installed after every entry above is in place, so scripts cannot assign into the class
		// map.
		pixelDisplayClass.assignOverride = DisallowAllAssignment;
		return pixelDisplayClass;
	}
	
	// Helper function to extract the PixelDisplay instance and the color parameter to
	// most PixelDisplay API calls.  Provides a default for the color if not specified.
	// Returns false if anything didn't work.
	private static bool GetDisplayAndColor(TAC.Context context, out PixelDisplay display, out Color color) {
		// Both outputs are set first, so every false return leaves display null and color white.
		display = null;
		color = Color.white;
		var self = context.GetVar("self") as ValMap;
		if (self == null) return false;
		ValWrapper handle = self.Lookup(_handle) as ValWrapper;
		if (handle != null && handle.content is PixelDisplay) {
			display = handle.content as PixelDisplay;
		} else {
			// Dang... a scripter really screwed this one up.
			// We'll just create a virgin display, but it won't have the other expected properties.
			display = DisplayManager.instance.CreateDisplay(DisplayManager.Mode.Pixel) as PixelDisplay;
			self.SetElem(_handle, new ValWrapper(display));
			display.SetMap(self);
		}
		if (display == null) return false;
		// Null here means the caller omitted a color that had no default.
		var colorVal = context.GetLocal("color");
		if (colorVal == null) {
			color = display.defaultColor;
		} else {
			// ToString lets non-string values reach ToColor as well.
			color = ColorUtils.ToColor(colorVal.ToString());
		}
		return true;
	}

	/// <summary>
	/// Built and cached the same way as the pixel class, with only clear and sprites as methods.
	/// </summary>
	public static ValMap SpriteDisplayClass() {
		if (spriteDisplayClass != null) return spriteDisplayClass;
		spriteDisplayClass = new ValMap();
		spriteDisplayClass.SetElem(ValString.magicIsA, DisplayClass());
		spriteDisplayClass["mode"] = DisplayModeModule()["sprite"];
		spriteDisplayClass["scrollX"] = ValNumber.zero;
		spriteDisplayClass["scrollY"] = ValNumber.zero;

		var f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			SpriteDisplay display;
			if (!GetSpriteDisplay(context, out display)) return Intrinsic.Result.Null;
			display.Clear();
			return Intrinsic.Result.Null;
		};
		spriteDisplayClass["clear"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			SpriteDisplay display;
			if (!GetSpriteDisplay(context, out display)) return Intrinsic.Result.Null;
			// Hands the script the display's spriteList value itself.
			return new Intrinsic.Result(display.spriteList, true);
		};
		spriteDisplayClass["sprites"] = f.GetFunc();

		spriteDisplayClass.assignOverride = DisallowAllAssignment;
		return spriteDisplayClass;
	}

	// Helper function to extract the SpriteDisplay instance for
	// most SpriteDisplay API calls.
	// Returns false if anything didn't work.
	private static bool GetSpriteDisplay(TAC.Context context, out SpriteDisplay display) {
		display = null;
		var self = context.GetVar("self") as ValMap;
		if (self == null) return false;
		ValWrapper handle = self.Lookup(_handle) as ValWrapper;
		if (handle != null && handle.content is SpriteDisplay) {
			display = handle.content as SpriteDisplay;
		} else {
			display = DisplayManager.instance.CreateDisplay(DisplayManager.Mode.Sprite) as SpriteDisplay;
			self.SetElem(_handle, new ValWrapper(display));
			display.SetMap(self);
		}
		return display != null;
	}

	/// <summary>
	/// Same lazy pattern. Default geometry is 12 by 7 cells of 64 by 64 pixels, with no overlap and
	/// no odd-row or odd-column offset.
	/// </summary>
	public static ValMap TileDisplayClass() {
		if (tileDisplayClass != null) return tileDisplayClass;
		tileDisplayClass = new ValMap();
		tileDisplayClass.SetElem(ValString.magicIsA, DisplayClass());
		tileDisplayClass["mode"] = DisplayModeModule()["tile"];
		tileDisplayClass["scrollX"] = ValNumber.zero;
		tileDisplayClass["scrollY"] = ValNumber.zero;
		tileDisplayClass["extent"] = MiniscriptUtils.ToValue(new Vector2d(12,7));
		tileDisplayClass["tileSet"] = null;
		// The chained assignment stores one and the same value object under both tileSetTileSize
		// and cellSize.
		tileDisplayClass["tileSetTileSize"] = tileDisplayClass["cellSize"] = MiniscriptUtils.ToValue(new Vector2d(64,64));
		tileDisplayClass["overlap"] = MiniscriptUtils.ToValue(Vector2d.zero);
		tileDisplayClass["scrollX"] = ValNumber.zero;
		tileDisplayClass["scrollY"] = ValNumber.zero;
		tileDisplayClass["oddRowOffset"] = ValNumber.zero;
		tileDisplayClass["oddColOffset"] = ValNumber.zero;

		var f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("toIndex");
		f.code = (context, partialResult) => {
			TileDisplay display;
			if (!GetTileDisplay(context, out display)) return Intrinsic.Result.Null;
			var toIndex = context.GetLocal("toIndex");
			// An omitted toIndex is passed to Clear as -1.
			display.Clear(toIndex == null ? -1 : toIndex.IntValue());
			return Intrinsic.Result.Null;
		};
		tileDisplayClass["clear"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x");
		f.AddParam("y");
		f.code = (context, partialResult) => {
			TileDisplay display;
			if (!GetTileDisplay(context, out display)) return Intrinsic.Result.Null;
			int x = MiniscriptUtils.GetInt(context.variables, "x");
			int y = MiniscriptUtils.GetInt(context.variables, "y");
			var cell = display.Get(x, y);
			// A negative cell value from the display is reported to the script as null.
			if (cell < 0) return Intrinsic.Result.Null;
			return new Intrinsic.Result(new ValNumber(cell), true);
		};
		tileDisplayClass["cell"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x");
		f.AddParam("y");
		f.AddParam("index");
		f.code = (context, partialResult) => {
			TileDisplay display;
			if (!GetTileDisplay(context, out display)) return Intrinsic.Result.Null;
			var xv = context.GetLocal("x");
			var yv = context.GetLocal("y");
			var indexV = context.GetLocal("index");
			// An omitted index is passed on as -1.
			int index = indexV == null ? -1 : indexV.IntValue();
			// Either coordinate may be a list; a scalar is wrapped into a one-element list and
			// every x,y combination is set. Example: x=[1,2] and y=5 set (1,5) and (2,5), with y
			// in the outer loop.
			if (xv is ValList || yv is ValList) {
				var xList = xv is ValList ? ((ValList)xv).values : new List<Value> { xv };
				var yList = yv is ValList ? ((ValList)yv).values : new List<Value> { yv };
				foreach (var vy in yList) {
					foreach (var vx in xList) {
						display.Set(vx.IntValue(), vy.IntValue(), index);
					}
				}
			} else {
				display.Set(xv.IntValue(), yv.IntValue(), index);
			}
			return Intrinsic.Result.Null;
		};
		tileDisplayClass["setCell"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x");
		f.AddParam("y");
		f.code = (context, partialResult) => {
			TileDisplay display;
			if (!GetTileDisplay(context, out display)) return Intrinsic.Result.Null;
			int x = MiniscriptUtils.GetInt(context.variables, "x");
			int y = MiniscriptUtils.GetInt(context.variables, "y");
			// The tint is returned as a hex string.
			var tint = display.GetColor(x, y);
			return new Intrinsic.Result(ColorUtils.ToHexString(tint));
		};
		tileDisplayClass["cellTint"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("x");
		f.AddParam("y");
		// This tint defaults to white given as a string, unlike the pixel calls, whose `color` has
		// no default.
		f.AddParam("color", "#FFFFFF");
		f.code = (context, partialResult) => {
			TileDisplay display;
			if (!GetTileDisplay(context, out display)) return Intrinsic.Result.Null;
			var xv = context.GetLocal("x");
			var yv = context.GetLocal("y");
			// Missing coordinates make this return early, so the list handling below always has
			// both values.
			if (xv == null || yv == null) return Intrinsic.Result.Null;
			var colorV = context.GetLocal("color");
			// The string is parsed to a Color32 and widened to Color; a null color becomes white.
			var color = colorV == null ? Color.white : (Color)ColorUtils.ToColor32(colorV.ToString());
			// Uses the same list expansion as setCell, applying one tint to every x,y combination.
			if (xv is ValList || yv is ValList) {
				var xList = xv is ValList ? ((ValList)xv).values : new List<Value> { xv };
				var yList = yv is ValList ? ((ValList)yv).values : new List<Value> { yv };
				foreach (var vy in yList) {
					foreach (var vx in xList) {
						display.SetColor(vx.IntValue(), vy.IntValue(), color);
					}
				}
			} else {
				display.SetColor(xv.IntValue(), yv.IntValue(), color);
			}
			return Intrinsic.Result.Null;
		};
		tileDisplayClass["setCellTint"] = f.GetFunc();

		tileDisplayClass.assignOverride = DisallowAllAssignment;
		return tileDisplayClass;
	}

}
