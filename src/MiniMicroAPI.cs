/*
 * Registers Mini Micro's MiniScript intrinsics and keeps the Unity-side state some of them read.
 * Awake sets the host identity, stores the static instance and fills any component references left
 * unassigned; Start fetches display 5 in pixel mode; Update writes the mouse position into the
 * mouse module map every frame. Init runs once per process and creates intrinsics whose lambdas
 * either return module and class maps or work directly on arguments. Intrinsics that touch the
 * scene go through the static instance, so Awake must run before scripts call them. The geometry
 * helpers convert MiniScript lists to Vector2d lists, operate on them, then convert the result
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using Miniscript;

/// <summary>
/// This class acts as a central place for all the MiniScript API
/// implementations in Mini Micro.
/// </summary>
public partial class MiniMicroAPI : MonoBehaviour {

	public DisplayManager displayManager;	// all displays we currently have (owner: us)
	public Shell shell;						// our command-line shell
	public Console console;					// our console
	public PixelDisplay gfxDisplay;			// our pixel graphics
	public SoundSupport soundSupport;		// our sound effect support
	public AudioClip startupChime;			// our startup chime

	public VirtualKeyboard screenKeyboard;	// (only used in screen keyboard mode)

	#region Initialization

	/// <summary>
	/// Set by Init before registering anything, so a second call to Init returns at once instead of
	/// creating every intrinsic again.
	/// </summary>
	static bool initialized;
	/// <summary>
	/// The MiniMicroAPI that last ran Awake; lambdas such as display and _startupChime reach the
	/// scene through it, so they fail if no instance has woken.
	/// </summary>
	static MiniMicroAPI instance;

	/// <summary>
	/// Fills only the references left null in the inspector: displayManager is searched among
	/// children, the rest on this GameObject. UpdateMouseOffset reads shell.bezel and
	/// displayManager, so both must resolve here or the call throws.
	/// </summary>
	protected void Awake() {
		// set our implementation identity
		HostInfo.name = "Mini Micro";
		HostInfo.version = 1.21;
		HostInfo.info = "http://miniscript.org/MiniMicro";

		// set up some references
		instance = this;
		if (displayManager == null) displayManager = GetComponentInChildren<DisplayManager>();
		if (shell == null) shell = GetComponent<Shell>();
		if (console == null) console = GetComponent<Console>();
		if (soundSupport == null) soundSupport = GetComponent<SoundSupport>();
		UpdateMouseOffset();
	}

	protected void Start() {
		// Asks for display 5 in Pixel mode; the as cast leaves gfxDisplay null if what comes back
		// is not a PixelDisplay.
		gfxDisplay = displayManager.Display(5, DisplayManager.Mode.Pixel) as PixelDisplay;
		// Repeats the Awake computation now that every component's Awake has run.
		UpdateMouseOffset();
	}

	/// <summary>
	/// ContextMenu adds this method to the component's menu in the Unity inspector, so the offset
	/// can be recomputed by hand.
	/// </summary>
	[ContextMenu("Update Mouse Offset")]
	public void UpdateMouseOffset() {
		// Without the bezel the offset is zero. With it, the offset is the layer prototype's world
		// position times 100, so a position of (0.32, 0.64) gives (32, 64), which Update subtracts
		// from each mouse reading.
		if (!shell.bezel.enabled) {
			mouseOffset = Vector2.zero;
		} else {
			var layerTransform = displayManager.layerPrototype;
			mouseOffset = new Vector2(layerTransform.position.x*100, layerTransform.position.y*100);
		}
	}

	/// <summary>
	/// Scales the screen mouse position to display coordinates every frame. Example with the bezel
	/// on, a 2048x1536 camera and the mouse at (1024, 768) in the viewport: x = 1024*1024/2048 =
	/// 512 and y = 768*768/1536 = 384, then the offset is subtracted and the result rounded.
	/// </summary>
	protected void Update() {
		var mouse = MouseModule();
		var cam = Camera.main;
		Vector2 localPos = Input.mousePosition;
		// Measures from the camera's pixel rect origin rather than the screen corner, so a
		// letterboxed or offset viewport still maps from its own lower-left corner.
		localPos -= cam.pixelRect.min;
		var displaySize = new Vector2(Camera.main.pixelWidth, Camera.main.pixelHeight);

		var hasBezel = shell.bezel.enabled;
		// The logical display size depends on whether the bezel is shown, so the same screen point
		// maps to different numbers in the two modes.
		float displayWidth = hasBezel ? 1024 : 960;
		float displayHeight = hasBezel ? 768 : 640;

		// The values are written into the existing mouse map under the _x and _y keys, replacing
		// last frame's numbers.
		mouse.map[_x] = new ValNumber(Mathf.Round(localPos.x*displayWidth/displaySize.x - mouseOffset.x));
		mouse.map[_y] = new ValNumber(Mathf.Round(localPos.y*displayHeight/displaySize.y - mouseOffset.y));
	}

	/// <summary>
	/// Static, so every instance and Update call shares one offset; only UpdateMouseOffset changes
	/// it.
	/// </summary>
	private static Vector2 mouseOffset;

	/// <summary>
	/// Tick count of midnight on 1 January 2000, set in Init; _dateVal and _dateStr measure time in
	/// seconds from this moment.
	/// </summary>
	private static long epochTicks;

	/// <summary>
	/// Static slots for the MiniScript module and class maps, shared by all instances.
	/// </summary>
	static ValMap keyModule;
	static ValMap mouseModule;
	static ValMap displayClass;
	static ValMap solidColorDisplayClass;
	static ValMap textDisplayClass;
	static ValMap pixelDisplayClass;
	static ValMap spriteDisplayClass;
	static ValMap tileDisplayClass;

	static ValMap rawDataClass;
	static ValMap displayModeModule;
	static ValMap fileModule;
	static ValMap fileHandleClass;
	static ValMap httpModule;
	static ValMap imageClass;
	static ValMap soundClass;
	static ValMap boundsClass;
	static ValMap spriteClass;

	/// <summary>
	/// Every Intrinsic.Create call registers a new intrinsic under the given name; f is only a
	/// handle for attaching parameters and code, so reusing it does not undo earlier registrations.
	/// Each class accessor is called once here to key Intrinsic.shortNames and again in the lambda
	/// on every use, and the short name matches only if the accessor returns the same map both
	/// times.
	/// </summary>
	public static void Init() {
		if (initialized) return;
		initialized = true;

		Intrinsic f;

		// key module
		f = Intrinsic.Create("key");
		f.code = (context,partialResult) => { return new Intrinsic.Result(KeyModule()); };

		// display function
		f = Intrinsic.Create("display");
		// n defaults to 0 in the parameter list and again in GetLocalInt, so display with no
		// argument and display(0) behave the same.
		f.AddParam("n", 0);
		f.code = (context,partialResult) => {
			int n = context.GetLocalInt("n", 0);
			return new Intrinsic.Result(instance.GetOrCreateDisplay(n));
		};

		// displayMode module
		f = Intrinsic.Create("displayMode");
		f.code = (context,partialResult) => { return new Intrinsic.Result(DisplayModeModule()); };

		// Display class
		f = Intrinsic.Create("Display");
		f.code = (context,partialResult) => { return new Intrinsic.Result(DisplayClass()); };
		Intrinsic.shortNames[DisplayClass()] = "Display";

		// mouse module
		f = Intrinsic.Create("mouse");
		f.code = (context,partialResult) => { return new Intrinsic.Result(MouseModule()); };

		// SolidColorDisplay class
		f = Intrinsic.Create("SolidColorDisplay");
		f.code = (context,partialResult) => { return new Intrinsic.Result(SolidColorDisplayClass()); };
		Intrinsic.shortNames[SolidColorDisplayClass()] = "SolidColorDisplay";

		// TextDisplay class
		f = Intrinsic.Create("TextDisplay");
		f.code = (context,partialResult) => { return new Intrinsic.Result(TextDisplayClass()); };
		Intrinsic.shortNames[TextDisplayClass()] = "TextDisplay";

		// PixelDisplay class
		f = Intrinsic.Create("PixelDisplay");
		f.code = (context,partialResult) => { return new Intrinsic.Result(PixelDisplayClass()); };
		Intrinsic.shortNames[PixelDisplayClass()] = "PixelDisplay";

		// SpriteDisplay class
		f = Intrinsic.Create("SpriteDisplay");
		f.code = (context,partialResult) => { return new Intrinsic.Result(SpriteDisplayClass()); };
		Intrinsic.shortNames[SpriteDisplayClass()] = "SpriteDisplay";

		// TileDisplay class
		f = Intrinsic.Create("TileDisplay");
		f.code = (context,partialResult) => { return new Intrinsic.Result(TileDisplayClass()); };
		Intrinsic.shortNames[TileDisplayClass()] = "TileDisplay";

		// Image class
		f = Intrinsic.Create("Image");
		f.code = (context,partialResult) => { return new Intrinsic.Result(ImageClass()); };
		Intrinsic.shortNames[ImageClass()] = "Image";

		// Sound class
		f = Intrinsic.Create("Sound");
		f.code = (context,partialResult) => { return new Intrinsic.Result(SoundClass()); };
		Intrinsic.shortNames[SoundClass()] = "Sound";

		// Bounds class
		f = Intrinsic.Create("Bounds");
		f.code = (context,partialResult) => { return new Intrinsic.Result(BoundsClass()); };
		Intrinsic.shortNames[BoundsClass()] = "Bounds";

		// Sprite class
		f = Intrinsic.Create("Sprite");
		f.code = (context,partialResult) => { return new Intrinsic.Result(SpriteClass()); };
		Intrinsic.shortNames[SpriteClass()] = "Sprite";

		// file module
		f = Intrinsic.Create("file");
		f.code = (context,partialResult) => { return new Intrinsic.Result(FileModule()); };

		// FileHandle class
		f = Intrinsic.Create("FileHandle");
		f.code = (context,partialResult) => { return new Intrinsic.Result(FileHandleClass()); };
		Intrinsic.shortNames[FileHandleClass()] = "FileHandle";

		// http module
		f = Intrinsic.Create("http");
		f.code = (context,partialResult) => { return new Intrinsic.Result(HttpModule()); };

		// noteFreq intrinsic
		f = Intrinsic.Create("noteFreq");
		// The default of 60 appears in both the parameter and the GetFloat fallback, so noteFreq
		// with no argument passes 60 to FrequencyForNote.
		f.AddParam("note", new ValNumber(60));
		f.code = (context,partialResult) => {
			float note = MiniscriptUtils.GetFloat(context.variables, "note", 60);
			return new Intrinsic.Result(new ValNumber(SoundSupport.FrequencyForNote(note)));
		};

		// RawData class
		f = Intrinsic.Create("RawData");
		f.code = (context,partialResult) => { return new Intrinsic.Result(RawDataClass()); };
		Intrinsic.shortNames[RawDataClass()] = "RawData";

		// _startupChime intrinsic
		f = Intrinsic.Create("_startupChime");
		f.code = (context, partialResult) => {
			// The clip plays through the instance's SoundSupport; the intrinsic returns null
			// immediately rather than waiting for playback.
			instance.soundSupport.PlayClip(instance.startupChime, 1, 0, 1, false);
			return Intrinsic.Result.Null;
		};

		// vector math functions
		f = Intrinsic.Create("_pointInPoly");
		f.AddParam("point");
		f.AddParam("polygon");
		f.code = (context,partialResult) => {
			// The point may be a list or a map; only null is rejected here, and other shapes go to
			// the conversion helpers.
			var _point = context.GetLocal("point", null);
			if (_point == null) throw new RuntimeException("x,y list or map required for point parameter");
			var _polygon = context.GetLocal("polygon", null) as ValList;
			if (_polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			var polygon = MiniscriptUtils.ToVector2List(_polygon);
			// Fewer than three vertices enclose no area, so the answer is false; note the polygon
			// has already been converted by this point.
			if (_polygon.values.Count < 3) return Intrinsic.Result.False;

			bool result;
			// Only the first element is tested: [[0,0],[5,5]] is treated as a list of points and
			// succeeds if any one lies inside, while [3,4] or a map is a single point.
			if (_point is ValList && ((ValList)_point).values[0] is ValList) {
				// list of points: true if any is within the polygon
				result = MathUtils.AnyPointInPoly(MiniscriptUtils.ToVector2List((ValList)_point), polygon);
			} else {
				result = MathUtils.PointInPoly(MiniscriptUtils.ToVector2(_point), polygon);
			}

			if (result) return Intrinsic.Result.True;
			return Intrinsic.Result.False;
		};

		f = Intrinsic.Create("_offsetPoly");
		f.AddParam("polygon");
		f.AddParam("delta", ValNumber.one);
		f.code = (context,partialResult) => {
			// delta is read as a float; a positive or negative value is handed unchanged to
			// InsetPolygon.
			float delta= MiniscriptUtils.GetFloat(context.variables, "delta", 0);
			var polygon = context.GetLocal("polygon", null) as ValList;
			if (polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			List<Vector2d> poly = MiniscriptUtils.ToVector2List(polygon);
			// With fewer than two vertices the original list object is returned as it is, not a
			// converted copy.
			if (poly.Count < 2) return new Intrinsic.Result(polygon);

			poly = MathUtils.InsetPolygon(poly, delta);
			return new Intrinsic.Result(MiniscriptUtils.ToValue(poly));
		};

		f = Intrinsic.Create("_translatePoly");
		f.AddParam("polygon");
		f.AddParam("dx", ValNumber.zero);
		f.AddParam("dy", ValNumber.zero);
		f.code = (context,partialResult) => {
			var dx = MiniscriptUtils.GetFloat(context.variables, "dx", 0);
			var dy = MiniscriptUtils.GetFloat(context.variables, "dy", 0);
			var polygon = context.GetLocal("polygon", null) as ValList;
			if (polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			List<Vector2d> poly = MiniscriptUtils.ToVector2List(polygon);
			// Shifts each vertex by the same amount in place in the converted list, so the
			// caller's MiniScript list is not modified.
			for (int i=0; i<poly.Count; i++) {
				poly[i] = new Vector2d(poly[i].x + dx, poly[i].y + dy);
			}
			return new Intrinsic.Result(MiniscriptUtils.ToValue(poly));
		};

		f = Intrinsic.Create("_rotatePoly");
		f.AddParam("polygon");
		f.AddParam("degrees", ValNumber.zero);
		f.code = (context,partialResult) => {
			// degrees is converted to radians because Mathf.Cos and Mathf.Sin expect radians.
			var angle = MiniscriptUtils.GetFloat(context.variables, "degrees", 0) * Mathf.Deg2Rad;
			var polygon = context.GetLocal("polygon", null) as ValList;
			if (polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			List<Vector2d> poly = MiniscriptUtils.ToVector2List(polygon);
			// Rotation is about the origin, not the polygon's centre. Example at 90 degrees: (1,0)
			// becomes (1*0 - 0*1, 1*1 + 0*0) = (0,1), a counterclockwise turn in standard x-y
			// axes.
			var cos = Mathf.Cos(angle);
			var sin = Mathf.Sin(angle);
			for (int i=0; i<poly.Count; i++) {
				Vector2d point = poly[i];
				poly[i] = new Vector2d(point.x*cos - point.y*sin, 
					point.x*sin + point.y*cos);
			}
			return new Intrinsic.Result(MiniscriptUtils.ToValue(poly));
		};

		f = Intrinsic.Create("_polyPerimeter");
		f.AddParam("polygon");
		f.code = (context,partialResult) => {
			var polygon = context.GetLocal("polygon", null) as ValList;
			if (polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			List<Vector2d> poly = MiniscriptUtils.ToVector2List(polygon);
			// A single vertex or an empty list has no edges, so the result is null rather than 0.
			if (poly.Count < 2) return Intrinsic.Result.Null;
			// prev starts at the last vertex so the closing edge from last to first is counted.
			// Example: square (0,0),(1,0),(1,1),(0,1) adds four edges of length 1 for a perimeter
			// of 4.
			var prev = poly.Count - 1;
			double peri = 0;
			for (int i=0; i<poly.Count; i++) {
				peri += Vector2d.Distance(poly[prev], poly[i]);
				prev = i;
			}
			return new Intrinsic.Result(peri);
		};

		f = Intrinsic.Create("_polyArea");
		f.AddParam("polygon");
		f.code = (context,partialResult) => {
			var polygon = context.GetLocal("polygon", null) as ValList;
			if (polygon == null) throw new RuntimeException("List required for polygon parameter");
			// (built-in module uses x-y, not 2d coord system, so don't use Vector2 here!)
			List<Vector2d> poly = MiniscriptUtils.ToVector2List(polygon);
			// Unlike the perimeter helper, no vertex count is checked here; any list goes straight
			// to PolyArea.
			return new Intrinsic.Result(MathUtils.PolyArea(poly));
		};


		f = Intrinsic.Create("_proportionAlongLine");
		f.AddParam("endA");
		f.AddParam("endB");
		f.AddParam("p");
		f.code = (context,partialResult) => {
			// A missing or unreadable argument becomes (0,0), so the call still runs with the
			// origin in its place.
			Vector2d endA = MiniscriptUtils.GetVector2(context.variables, "endA", new Vector2d());
			Vector2d endB = MiniscriptUtils.GetVector2(context.variables, "endB", new Vector2d());
			Vector2d p = MiniscriptUtils.GetVector2(context.variables, "p", new Vector2d());
			return new Intrinsic.Result(MathUtils.ProportionAlongLine(endA, endB, p));
		};

		f = Intrinsic.Create("_nearestPointOnLine");
		f.AddParam("endA");
		f.AddParam("endB");
		f.AddParam("p");
		f.code = (context,partialResult) => {
			Vector2d endA = MiniscriptUtils.GetVector2(context.variables, "endA", new Vector2d());
			Vector2d endB = MiniscriptUtils.GetVector2(context.variables, "endB", new Vector2d());
			Vector2d p = MiniscriptUtils.GetVector2(context.variables, "p", new Vector2d());
			return new Intrinsic.Result(MiniscriptUtils.ToValue(MathUtils.NearestPointOnLine(endA, endB, p)));
		};

		f = Intrinsic.Create("_nearestPointOnLineSegment");
		f.AddParam("endA");
		f.AddParam("endB");
		f.AddParam("p");
		f.code = (context,partialResult) => {
			Vector2d endA = MiniscriptUtils.GetVector2(context.variables, "endA", new Vector2d());
			Vector2d endB = MiniscriptUtils.GetVector2(context.variables, "endB", new Vector2d());
			Vector2d p = MiniscriptUtils.GetVector2(context.variables, "p", new Vector2d());
			return new Intrinsic.Result(MiniscriptUtils.ToValue(MathUtils.NearestPointOnLineSegment(endA, endB, p)));
		};

		f = Intrinsic.Create("_lineIntersectProportion");
		f.AddParam("endA1");
		f.AddParam("endB1");
		f.AddParam("endA2");
		f.AddParam("endB2");
		f.code = (context,partialResult) => {
			Vector2d endA1 = MiniscriptUtils.GetVector2(context.variables, "endA1", new Vector2d());
			Vector2d endB1 = MiniscriptUtils.GetVector2(context.variables, "endB1", new Vector2d());
			Vector2d endA2 = MiniscriptUtils.GetVector2(context.variables, "endA2", new Vector2d());
			Vector2d endB2 = MiniscriptUtils.GetVector2(context.variables, "endB2", new Vector2d());
			double prop = MathUtils.LineSegIntersectFraction(endA1, endB1, endA2, endB2);
			// A NaN fraction from LineSegIntersectFraction is reported to MiniScript as null, not
			// as a number.
			if (double.IsNaN(prop)) return Intrinsic.Result.Null;
			return new Intrinsic.Result(prop);
		};

		f = Intrinsic.Create("_lineSegmentsIntersect");
		f.AddParam("endA1");
		f.AddParam("endB1");
		f.AddParam("endA2");
		f.AddParam("endB2");
		f.code = (context,partialResult) => {
			Vector2d endA1 = MiniscriptUtils.GetVector2(context.variables, "endA1", new Vector2d());
			Vector2d endB1 = MiniscriptUtils.GetVector2(context.variables, "endB1", new Vector2d());
			Vector2d endA2 = MiniscriptUtils.GetVector2(context.variables, "endA2", new Vector2d());
			Vector2d endB2 = MiniscriptUtils.GetVector2(context.variables, "endB2", new Vector2d());
			bool intersects = MathUtils.LineSegmentsIntersect(endA1, endB1, endA2, endB2);
			if (intersects) return Intrinsic.Result.True;
			return Intrinsic.Result.False;
		};

		f = Intrinsic.Create("_lineLineIntersection");
		f.AddParam("endA1");
		f.AddParam("endB1");
		f.AddParam("endA2");
		f.AddParam("endB2");
		f.code = (context,partialResult) => {
			Vector2d endA1 = MiniscriptUtils.GetVector2(context.variables, "endA1", new Vector2d());
			Vector2d endB1 = MiniscriptUtils.GetVector2(context.variables, "endB1", new Vector2d());
			Vector2d endA2 = MiniscriptUtils.GetVector2(context.variables, "endA2", new Vector2d());
			Vector2d endB2 = MiniscriptUtils.GetVector2(context.variables, "endB2", new Vector2d());
			Vector2d intersect;
			// intersect is used only when LineLineIntersection returns true; otherwise the result
			// is null.
			if (MathUtils.LineLineIntersection(endA1, endB1, endA2, endB2, out intersect)) {
				return new Intrinsic.Result(MiniscriptUtils.ToValue(intersect));
			}
			return Intrinsic.Result.Null;
		};

		// color helpers
		f = Intrinsic.Create("_lerpColor");
		// Both colours default to opaque white and t to 0.5, so missing arguments still give a
		// valid blend.
		f.AddParam("colorA", "#FFFFFFFF");
		f.AddParam("colorB", "#FFFFFFFF");
		f.AddParam("t", 0.5);
		f.code = (context,partialResult) => {
			Color32 colA = ColorUtils.ToColor32(MiniscriptUtils.GetString(context.variables, "colorA"));
			Color32 colB = ColorUtils.ToColor32(MiniscriptUtils.GetString(context.variables, "colorB"));
			float t = MiniscriptUtils.GetFloat(context.variables, "t", 0.5f);
			// Unity's Color32.Lerp clamps t to 0..1, so t = 2 gives colorB and t = -1 gives
			// colorA.
			Color32 blend = Color32.Lerp(colA, colB, t);
			return new Intrinsic.Result(ColorUtils.ToHexString(blend));
		};

		f = Intrinsic.Create("_colorToRGBA");
		f.AddParam("c", "#FFFFFFFF");
		f.code = (context,partialResult) => {
			Color32 c = ColorUtils.ToColor32(MiniscriptUtils.GetString(context.variables, "c"));
			List<Value> rgba = new List<Value>();
			// Each channel is a whole number from 0 to 255, in r, g, b, a order.
			rgba.Add(new ValNumber(c.r));
			rgba.Add(new ValNumber(c.g));
			rgba.Add(new ValNumber(c.b));
			rgba.Add(new ValNumber(c.a));
			return new Intrinsic.Result(new ValList(rgba));
		};

		f = Intrinsic.Create("_RGBAtoColor");
		f.AddParam("rgbaList");
		f.code = (context,partialResult) => {
			var list = context.GetLocal("rgbaList", null) as ValList;
			if (list == null) throw new RuntimeException("List required for rgbaList parameter");
			// Values are cast straight to byte, so numbers outside 0..255 wrap, e.g. 256 gives 0
			// and 300 gives 44.
			List<int> rgba = MiniscriptUtils.ToIntList(list);
			if (rgba.Count < 3 || rgba.Count > 4) throw new RuntimeException("rgbaList parameter requires list of 3 or 4 numbers");
			Color32 c = new Color32((byte)rgba[0], (byte)rgba[1],
				(byte)rgba[2], (byte)(rgba.Count==4 ? rgba[3] : 255));
			return new Intrinsic.Result(ColorUtils.ToHexString(c));
		};

		f = Intrinsic.Create("_colorToHSVA");
		f.AddParam("c", "#FFFFFFFF");
		f.code = (context,partialResult) => {
			Color c = ColorUtils.ToColor(MiniscriptUtils.GetString(context.variables, "c"));
			float h, s, v;
			// RGBToHSV returns h, s and v in 0..1; scaling by 255 maps the full hue circle onto
			// 0..255, so pure green (h = 1/3) becomes 85.
			Color.RGBToHSV(c, out h, out s, out v);
			List<Value> hsva = new List<Value>();
			hsva.Add(new ValNumber(Mathf.RoundToInt(h*255)));
			hsva.Add(new ValNumber(Mathf.RoundToInt(s*255)));
			hsva.Add(new ValNumber(Mathf.RoundToInt(v*255)));
			hsva.Add(new ValNumber(Mathf.RoundToInt(c.a*255)));
			return new Intrinsic.Result(new ValList(hsva));
		};

		f = Intrinsic.Create("_HSVAtoColor");
		f.AddParam("hsvaList");
		f.code = (context,partialResult) => {
			var list = context.GetLocal("hsvaList", null) as ValList;
			if (list == null) throw new RuntimeException("List required for hsvaList parameter");
			List<float> hsva = MiniscriptUtils.ToFloatList(list);
			if (hsva.Count < 3 || hsva.Count > 4) throw new RuntimeException("hsvaList parameter requires list of 3 or 4 numbers");
			// Reverses the 0..255 scaling used by _colorToHSVA, so 85 for hue gives roughly 1/3,
			// which is green.
			Color c = Color.HSVToRGB(hsva[0]/255, hsva[1]/255, hsva[2]/255);
			// With only three values the alpha stays at what HSVToRGB returns, which is 1, fully
			// opaque.
			if (hsva.Count > 3) c.a = hsva[3]/255;
			return new Intrinsic.Result(ColorUtils.ToHexString(c));
		};

		// date/time functions
		epochTicks = new DateTime(2000, 1, 1).Ticks;

		f = Intrinsic.Create("_dateVal");
		f.AddParam("dateStr");
		f.code = (context,partialResult) => {
			DateTime date;
			var dateStr = context.GetLocal("dateStr", null);
			// No argument means the current local time; a number is taken to be a date value
			// already and returned unchanged; a string that DateTime.TryParse rejects gives null.
			if (dateStr == null) date = DateTime.Now;
			else if (dateStr is ValNumber) return new Intrinsic.Result(dateStr);	// already a date (number)
			else if (!DateTime.TryParse(dateStr.ToString(), out date)) return Intrinsic.Result.Null;
			// Ticks are 100-nanosecond units, so dividing by 1E7 gives seconds since 2000-01-01;
			// for example 2000-01-02 00:00 gives 86400.
			return new Intrinsic.Result((date.Ticks - epochTicks) / 1E7);
		};

		f = Intrinsic.Create("_dateStr");
		f.AddParam("date");
		// The same default format string is used for the parameter and for the GetString fallback.
		f.AddParam("format", "yyyy-MM-dd HH:mm:ss");
		f.code = (context,partialResult) => {
			string format = MiniscriptUtils.GetString(context.variables, "format", "yyyy-MM-dd HH:mm:ss");
			DateTime dateTime;
			var date = context.GetLocal("date", null);
			if (date == null) dateTime = DateTime.Now;
			else if (date is ValNumber) {
				// Reverses _dateVal: 86400 becomes 2000-01-02 00:00:00, negative values give dates
				// before 2000, and the cast drops any fraction of a tick. Values outside
				// DateTime's range make the constructor throw.
				long ticks = (long)(date.DoubleValue() * TimeSpan.TicksPerSecond) + epochTicks;
				dateTime = new DateTime(ticks);
			} else if (!DateTime.TryParse(date.ToString(), out dateTime)) return Intrinsic.Result.Null;
			// The invariant culture keeps separators and month names the same whatever the
			// machine's locale.
			return new Intrinsic.Result(dateTime.ToString(format, CultureInfo.InvariantCulture));
		};
	}
	#endregion
}
