/*
 * Builds the script-facing prototype maps for sounds, bounding boxes and sprites, and copies files
 * between a virtual disk and the host. Each prototype is created on first request and cached in a
 * static field, and its intrinsics receive the calling map as "self". Sound methods pass that map
 * to the shared instance's soundSupport. Bounds methods turn a map into a MathUtils.BoundingBox
 * through BoundingBoxFromMap. Sprite methods combine the sprite's x, y, rotation and scale with
 * its localBounds or display corners, and GetWorldBounds caches a world-space bounds map on the
 * sprite's display handle until it goes stale. ExportFile and ImportFile copy raw bytes between a
 * resolved disk path and a host file opened by file name alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Miniscript;
using UnityEngine;
using Object = UnityEngine.Object;
using StackOverflowException = System.StackOverflowException;

using ValueDictionary = System.Collections.Generic.Dictionary<Miniscript.Value, Miniscript.Value>;

public partial class MiniMicroAPI : MonoBehaviour
{
	static bool fileDialogUp = false;

	/// <summary>
	/// Key strings shared by the lookups below, so each access reuses one ValString instead of
	/// allocating a new one; magicScale and _scale hold the same text.
	/// </summary>
	static ValString magicScale = new ValString("scale");
	static ValString magicImage = new ValString("image");
	static ValString _handle = new ValString("_handle");
	static ValString magicTrans = new ValString("_spriteTrans");
	static ValString _x = new ValString("x");
	static ValString _y = new ValString("y");
	static ValString _width = new ValString("width");
	static ValString _height = new ValString("height");
	static ValString _rotation = new ValString("rotation");
	static ValString _scale = new ValString("scale");

	static ValString _duration = new ValString("duration");

	static ValString _name = new ValString("name");
	static ValString _path = new ValString("path");
	static ValList keyNames = null;
	static ValString _littleEndian = new ValString("littleEndian");

	static ValString _localBounds = new ValString("localBounds");

	//--------------------------------------------------------------------------------
	#region outer Classes

	public static Miniscript.ValMap SoundClass() {
		// The prototype is built only once; later calls return the same map, so every sound that
		// inherits from it shares these functions and wave tables.
		if (soundClass != null) return soundClass;

		soundClass = new Miniscript.ValMap();
		// Wave tables are computed once here and stored as values, so scripts read precomputed
		// data rather than calling a function.
		soundClass["sineWave"] = SoundSupport.SineWave(128).ToValue();
		soundClass["squareWave"] = SoundSupport.SquareWave(128).ToValue();
		soundClass["triangleWave"] = SoundSupport.TriangleWave().ToValue();
		soundClass["sawtoothWave"] = SoundSupport.SawtoothWave().ToValue();

		// Noise is a function rather than a stored table so that callers can choose the seed and
		// length; the parameter defaults match the GetInt fallbacks of 42 and 509 inside the body.
		var noise = Miniscript.Intrinsic.Create("");
		noise.AddParam("seed", 42);
		noise.AddParam("samples", 509);
		noise.code = (context,partialResult) => {
			var seed = context.variables.GetInt("seed", 42);
			var noiseRes = MiniscriptUtils.ToValue(SoundSupport.NoiseWave(
				context.variables.GetInt("samples",509), seed));
			return new Intrinsic.Result(noiseRes);
		};
		soundClass["noiseWave"] = noise.GetFunc();

		var stopAll = Miniscript.Intrinsic.Create("");
		stopAll.code = (context,partialResult) => {
			instance.soundSupport.StopAll();
			return Intrinsic.Result.Null;
		};
		soundClass["stopAll"] = stopAll.GetFunc();

		// init stops any playing instance of this sound before overwriting the fields that
		// describe it, then returns self so a new sound can be set up in one expression.
		var init = Miniscript.Intrinsic.Create("");
		init.AddParam("self");
		init.AddParam("duration", ValNumber.one);
		init.AddParam("freq", 440);
		init.AddParam("envelope", (Value)null);
		init.AddParam("waveform", (Value)null);
		init.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .init");
			instance.soundSupport.Stop(self);
			self["duration"] = context.GetLocal("duration");
			self["freq"] = context.GetLocal("freq");
			var waveform = context.GetLocal("waveform");		// a waveform definition
			// A null waveform falls back to the class's sawtooth table, and a null envelope falls
			// back to a constant 1.
			if (waveform == null) waveform = soundClass["sawtoothWave"];
			self["waveform"] = waveform;
			var envelope = context.GetLocal("envelope");
			if (envelope == null) envelope = ValNumber.one;
			self["envelope"] = envelope;
			self["fadeIn"] = self["fadeOut"] = new ValNumber(0.01f);
			self.map[_handle] = null;							// (since we've changed which sound it represents)
			return new Intrinsic.Result(self);
		};
		soundClass["init"] = init.GetFunc();

		var play = Miniscript.Intrinsic.Create("");
		play.AddParam("self");
		play.AddParam("volume", ValNumber.one);
		play.AddParam("pan", ValNumber.zero);
		play.AddParam("speed", 1);
		play.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .play");
			float volume = context.GetLocalFloat("volume");
			float pan = context.GetLocalFloat("pan");
			float speed = context.GetLocalFloat("speed");
			// loop is not a parameter; it is read from the sound map, and the class supplies a
			// default of 0 further down.
			bool loop = self.GetBool("loop");
			instance.soundSupport.Play(self, volume, pan, speed, loop);
			return Intrinsic.Result.Null;
		};
		soundClass["play"] = play.GetFunc();
			
		var adjust = Miniscript.Intrinsic.Create("");
		adjust.AddParam("self");
		adjust.AddParam("volume", ValNumber.one);
		adjust.AddParam("pan", ValNumber.zero);
		adjust.AddParam("speed", 1);
		// Uses the same defaults as play, so an omitted argument resets to volume 1, pan 0 or
		// speed 1 rather than keeping its current value.
		adjust.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .play");
			float volume = context.GetLocalFloat("volume");
			float pan = context.GetLocalFloat("pan");
			float speed = context.GetLocalFloat("speed");
			instance.soundSupport.Adjust(self, volume, pan, speed);
			return Intrinsic.Result.Null;
		};
		soundClass["adjust"] = adjust.GetFunc();
		
		var stop = Miniscript.Intrinsic.Create("");
		stop.AddParam("self");
		stop.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .play");
			instance.soundSupport.Stop(self);
			return Intrinsic.Result.Null;
		};
		soundClass["stop"] = stop.GetFunc();
		
		var isPlaying = Miniscript.Intrinsic.Create("");
		isPlaying.AddParam("self");
		isPlaying.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .play");
			return instance.soundSupport.IsPlaying(self) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		soundClass["isPlaying"] = isPlaying.GetFunc();
		
		var mix = Miniscript.Intrinsic.Create("");
		mix.AddParam("self");
		mix.AddParam("sound");
		mix.AddParam("level", ValNumber.one);
		mix.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .mix");
			var otherSound = context.GetLocal("sound") as ValMap;
			if (otherSound == null) throw new RuntimeException("sound object required as argument to .mix");
			float level = context.GetLocalFloat("level");
			// mixes is keyed by the other sound map, so mixing the same sound twice replaces its
			// level instead of adding a second entry.
			var mixes = self.GetMap("mixes", true);
			mixes.SetElem(otherSound, new ValNumber(level));
			// As in init, the stored handle is cleared because the content this sound describes
			// has changed.
			self.map[_handle] = null;
			return new Intrinsic.Result(self);
		};
		soundClass["mix"] = mix.GetFunc();

		soundClass["loop"] = ValNumber.zero;

		var amp = Miniscript.Intrinsic.Create("");
		amp.AddParam("self");
		amp.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("sound object required for .play");
			return new Intrinsic.Result(instance.soundSupport.GetAmplitude(self));
		};
		soundClass["amp"] = amp.GetFunc();

		// Installed only after every entry above has been stored on the class map.
		soundClass.assignOverride = DisallowAllAssignment;

		return soundClass;
	}

	public static Miniscript.ValMap BoundsClass() {
		if (boundsClass != null) return boundsClass;

		boundsClass = new Miniscript.ValMap();
		// The bounds defaults describe a 100 by 100 box centred at 0,0 with no rotation; width and
		// height share one ValNumber instance.
		boundsClass.map[_handle] = null;	// (reserved)
		boundsClass.map[_x] = ValNumber.zero;
		boundsClass.map[_y] = ValNumber.zero;
		var widthAndHeight = new ValNumber(100);
		boundsClass.map[_width] = widthAndHeight;
		boundsClass.map[_height] = widthAndHeight;
		boundsClass.map[_rotation] = ValNumber.zero;

		var corners = Intrinsic.Create("");
		corners.AddParam("self");
		corners.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Map required for bounding box parameter");
			var bb = BoundingBoxFromMap(self);
			// Returns the four corners as a list of [x,y] pairs, in the order that
			// overlapsLineSegment walks as edges.
			return new Intrinsic.Result(new List<Vector2d>(bb.Corners()).ToValue());
		};
		boundsClass["corners"] = corners.GetFunc();

		var overlaps = Miniscript.Intrinsic.Create("");
		overlaps.AddParam("self");
		overlaps.AddParam("other");
		overlaps.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Map required for bounding box parameter");
			var selfBB = BoundingBoxFromMap(self);
			var other = context.GetLocal("other") as ValMap;
			if (other == null) throw new RuntimeException("Map required for bounding box parameter");
			var otherBB = BoundingBoxFromMap(other);
			// When either map cannot be turned into a box, the result is null rather than false,
			// unlike Sprite.overlaps.
			if (selfBB == null || otherBB == null) return Intrinsic.Result.Null;
			return selfBB.Intersects(otherBB) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		boundsClass["overlaps"] = overlaps.GetFunc();

		var contains = Miniscript.Intrinsic.Create("");
		contains.AddParam("self");
		contains.AddParam("x", 0);
		contains.AddParam("y", 0);
		contains.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Map required for bounding box parameter");
			var selfBB = BoundingBoxFromMap(self);
			if (selfBB == null) return Intrinsic.Result.Null;

			float x,y;
			// The point can be given as x,y numbers, as an [x,y] list, or as a map with x and y
			// entries.
			GetXYParameters(context, out x, out y);

			return selfBB.Contains(new Vector2d(x,y)) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		boundsClass["contains"] = contains.GetFunc();

		var overlapsLineSegment = Miniscript.Intrinsic.Create("");
		overlapsLineSegment.AddParam("self");
		overlapsLineSegment.AddParam("endA");
		overlapsLineSegment.AddParam("endB");
		overlapsLineSegment.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Map required for bounding box parameter");
			var selfBB = BoundingBoxFromMap(self);
			// A missing box yields false here, while contains on the same map yields null.
			if (selfBB == null) return Intrinsic.Result.False;

			// An endpoint that is not supplied defaults to (0,0).
			var endA = MiniscriptUtils.GetVector2(context.variables, "endA", default(Vector2d));
			var endB = MiniscriptUtils.GetVector2(context.variables, "endB", default(Vector2d));
			
			// A segment that starts inside the box overlaps it even if it crosses no edge, which
			// covers a segment lying wholly inside. Otherwise, any overlap must cross one of the
			// four edges, and these are tested as corner pairs 0-1, 1-2, 2-3 and 3-0.
			if (selfBB.Contains(endA)) return Intrinsic.Result.True;
			var corners = selfBB.Corners();
			if (MathUtils.LineSegmentsIntersect(endA, endB, corners[0], corners[1])) return Intrinsic.Result.True;
			if (MathUtils.LineSegmentsIntersect(endA, endB, corners[1], corners[2])) return Intrinsic.Result.True;
			if (MathUtils.LineSegmentsIntersect(endA, endB, corners[2], corners[3])) return Intrinsic.Result.True;
			if (MathUtils.LineSegmentsIntersect(endA, endB, corners[3], corners[0])) return Intrinsic.Result.True;
			return Intrinsic.Result.False;
		};
		boundsClass["overlapsLineSegment"] = overlapsLineSegment.GetFunc();

		return boundsClass;
	}
	
	/// <summary>
	/// Reads a point from the "x" and "y" locals. A map argument uses Lookup, so inherited x and y
	/// entries count. A list argument must hold at least two elements, and the y parameter is then
	/// ignored; for example, contains([3,4]) gives x=3, y=4. Otherwise x is a number and y is read
	/// separately.
	/// </summary>
	static void GetXYParameters(TAC.Context context, out float x, out float y) {
		var inputValue = context.GetLocal("x");
		if (inputValue is ValMap) {
			// Assume it's a map or list, that can yield [x,y]
			x = ((ValMap)inputValue).Lookup(_x).FloatValue();
			y = ((ValMap)inputValue).Lookup(_y).FloatValue();
		} else if (inputValue is ValList) {
			x = ((ValList)inputValue).values[0].FloatValue();
			y = ((ValList)inputValue).values[1].FloatValue();
		} else {
			x = inputValue.FloatValue();
			y = context.GetLocalFloat("y");
		}
	}

	public static Miniscript.ValMap SpriteClass() {
		if (spriteClass != null) return spriteClass;

		spriteClass = new Miniscript.ValMap();
		spriteClass.map[_handle] = null;	// (reserved)
		spriteClass["image"] = null;
		spriteClass["x"] = ValNumber.zero;
		spriteClass["y"] = ValNumber.zero;
		spriteClass["scale"] = ValNumber.one;
		spriteClass["rotation"] = ValNumber.zero;
		spriteClass["tint"] = new ValString("#FFFFFF");
		// With localBounds left null, worldBounds returns null and contains and overlaps return
		// false.
		spriteClass["localBounds"] = null;

		var worldBounds = Miniscript.Intrinsic.Create("");
		worldBounds.AddParam("self");
		worldBounds.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Sprite required for self parameter");
			var resultMap = GetWorldBounds(self);
			if (resultMap == null) return Intrinsic.Result.Null;	// (no localBounds setting)
			return new Intrinsic.Result(resultMap);
		};
		spriteClass["worldBounds"] = worldBounds.GetFunc();

		var contains = Miniscript.Intrinsic.Create("");
		contains.AddParam("self");
		contains.AddParam("x", 0);
		contains.AddParam("y", 0);
		contains.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Sprite required for self parameter");
			MathUtils.BoundingBox selfBB;
			// Without localBounds on the sprite, there is no box to test, so the answer is false.
			if (GetWorldBounds(self, out selfBB) == null) return Intrinsic.Result.False;

			float x,y;
			GetXYParameters(context, out x, out y);

			return selfBB.Contains(new Vector2d(x,y)) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		spriteClass["contains"] = contains.GetFunc();

		var overlaps = Miniscript.Intrinsic.Create("");
		overlaps.AddParam("self");
		overlaps.AddParam("other");
		overlaps.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Sprite required for self parameter");
			MathUtils.BoundingBox selfBB;
			if (GetWorldBounds(self, out selfBB) == null) return Intrinsic.Result.False;
			var other = context.GetLocal("other") as ValMap;
			if (other == null) throw new RuntimeException("Sprite or Bounds required for other parameter");

			MathUtils.BoundingBox otherBB;
			// A sprite argument is compared by its world bounds, and a plain Bounds map is used as
			// is; IsA also accepts maps that inherit from either class.
			if (other.IsA(SpriteClass(), context.vm)) {
				// GetWorldBounds leaves otherBB null when the other sprite has no localBounds,
				// which the check below turns into false.
				GetWorldBounds(other, out otherBB);
			} else if (other.IsA(BoundsClass(), context.vm)) {
				otherBB = BoundingBoxFromMap(other);
			} else {
				throw new RuntimeException("Sprite or Bounds required for other parameter");
			}
			if (otherBB == null) return Intrinsic.Result.False;	// (no corresponding localBounds)
			return selfBB.Intersects(otherBB) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		spriteClass["overlaps"] = overlaps.GetFunc();

		// expose a binding for getting the sprite corners
		var corners = Miniscript.Intrinsic.Create("");
		corners.AddParam("self");
		corners.code = (context,partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Sprite required for self parameter");

			// EnsureHandle supplies the display object that holds the sprite's local corner
			// geometry.
			var sprite = SpriteDisplay.EnsureHandle(self, null);

			List<Vector2> resultVerts;
			// Before a Unity sprite exists, the corners come from the image map's width and
			// height; with no image map, the result is null.
			if (sprite.sprite == null) {
				var imageMap = self["image"] as ValMap;
				if (imageMap == null) return Intrinsic.Result.Null;
				var width = imageMap["width"].FloatValue();
				var height = imageMap["height"].FloatValue();
				resultVerts = new List<Vector2>(sprite.GetLocalCornersForSize(width, height));
			} else {
				resultVerts = new List<Vector2>(sprite.GetLocalCorners());
			}
			
			// World placement comes from x and y, from rotation in degrees converted to radians,
			// and from scale, which is either one number for both axes or an [sx, sy] list.
			var trans = new MathUtils.Transform2D();
			trans.center.x = self.Lookup(_x).FloatValue();
			trans.center.y = self.Lookup(_y).FloatValue();
			trans.rotation = self.Lookup(_rotation).FloatValue() * Mathf.Deg2Rad;
			var scaleVal = self.Lookup(_scale);
			if (scaleVal is ValList) {
				var scaleList = scaleVal as ValList;
				trans.scale.x = scaleList.values[0].FloatValue();
				trans.scale.y = scaleList.values[1].FloatValue();
			} else {
				trans.scale.x = trans.scale.y = scaleVal.FloatValue();
			}
			// Exactly four corners are produced, and each is mapped from local to world space in
			// place.
			for (int i = 0; i < 4; i++) resultVerts[i] = (Vector2)trans.TransformPoint(resultVerts[i]);

			return new Intrinsic.Result(resultVerts.ToValue());
		};
		spriteClass["corners"] = corners.GetFunc();

		// and one for setting the sprite corners
		var setCorners = Miniscript.Intrinsic.Create("");
		setCorners.AddParam("self");
		setCorners.AddParam("points");
		// setCorners mirrors corners: the given world points are mapped back through the inverse
		// of the sprite's current transform and stored as local corners.
		setCorners.code = (context,partialResult) => {
			var pointsVal = context.GetLocal("points") as ValList;
			if (pointsVal == null) throw new TypeException("List of [x,y] coordinates required for setCorners");
		
			var vectors = pointsVal.ToVector2fList();
			// The point list is checked before self, so a bad list raises an error even when self
			// is missing.
			if (vectors.Count != 4) throw new IndexException("points list for setCorners must be exactly 4 elements");

			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("Sprite required for self parameter");

			var sprite = SpriteDisplay.EnsureHandle(self, null);
			
			var trans = new MathUtils.Transform2D();
			trans.center.x = self.Lookup(_x).FloatValue();
			trans.center.y = self.Lookup(_y).FloatValue();
			trans.rotation = self.Lookup(_rotation).FloatValue() * Mathf.Deg2Rad;
			var scaleVal = self.Lookup(_scale);
			if (scaleVal is ValList) {
				var scaleList = scaleVal as ValList;
				trans.scale.x = scaleList.values[0].FloatValue();
				trans.scale.y = scaleList.values[1].FloatValue();
			} else {
				trans.scale.x = trans.scale.y = scaleVal.FloatValue();
			}
			for (int i = 0; i < 4; i++) {
				vectors[i] = (Vector2)trans.InverseTransformPoint(vectors[i]);
			}
			sprite.SetLocalCorners(vectors.ToArray());
			return Intrinsic.Result.Null;
		};
		spriteClass["setCorners"] = setCorners.GetFunc();

		return spriteClass;
	}

	/// <summary>
	/// Skips building the out box when the cache is still valid, since the caller only needs the
	/// map.
	/// </summary>
	static Miniscript.ValMap GetWorldBounds(Miniscript.ValMap spriteMap) {
		MathUtils.BoundingBox bb;
		return GetWorldBounds(spriteMap, out bb, false);
	}
	/// <summary>
	/// Returns null, with bb null, when the sprite has no localBounds map. Otherwise it returns the
	/// sprite's cached world-bounds map and rebuilds it first when the handle is marked dirty or
	/// the localBounds change count differs from the one recorded at the last rebuild.
	/// </summary>
	static Miniscript.ValMap GetWorldBounds(Miniscript.ValMap spriteMap, out MathUtils.BoundingBox bb, bool bbWanted=true) {
		bb = null;
		var localBounds = spriteMap.Lookup(_localBounds) as Miniscript.ValMap;
		if (localBounds == null) return null;	// (no localBounds setting)
		// The change count of this box is what the cache compares against
		// sprite.localChangeCounter.
		var localBoundsBB = BoundingBoxFromMap(localBounds);
		var sprite = SpriteDisplay.EnsureHandle(spriteMap, null);
		// The same map object is reused across calls, so a script holding an earlier result sees
		// it update in place.
		var result = sprite.boundsMap;
		if (result == null) {
			result = new Miniscript.ValMap();
			// Inheriting from BoundsClass lets scripts call overlaps, contains and corners on the
			// returned map.
			result.map[Miniscript.ValString.magicIsA] = BoundsClass();
			sprite.boundsMap = result;
		} else if (!sprite.boundsMapDirty && sprite.localChangeCounter == localBoundsBB.changeCount) {
			// Looks like our cached bounds are still good!
			if (bbWanted) bb = BoundingBoxFromMap(result);
			return result;
		}

		// The box is read from the result map and then overwritten by TransformBounds below; bb
		// receives that same box.
		var resultBB = BoundingBoxFromMap(result);
		bb = resultBB;
		MathUtils.Transform2D trans = new MathUtils.Transform2D();
		trans.center.x = spriteMap.Lookup(_x).FloatValue();
		trans.center.y = spriteMap.Lookup(_y).FloatValue();
		trans.rotation = spriteMap.Lookup(_rotation).FloatValue() * Mathf.Deg2Rad;
		var scaleVal = spriteMap.Lookup(_scale);
		if (scaleVal is ValList) {
			var scaleList = scaleVal as ValList;
			trans.scale.x = scaleList.values[0].FloatValue();
			trans.scale.y = scaleList.values[1].FloatValue();
		} else {
			trans.scale.x = trans.scale.y = scaleVal.FloatValue();
		}
		trans.TransformBounds(localBoundsBB, resultBB);
		
		result.map[_x] = new ValNumber(resultBB.center.x);
		result.map[_y] = new ValNumber(resultBB.center.y);
		// Rotation is converted back to degrees, and the half sizes are doubled to get full width
		// and height, matching the bounds map format.
		result.map[_rotation] = new ValNumber(resultBB.rotation * Mathf.Rad2Deg);
		result.map[_width] = new ValNumber(resultBB.halfSize.x * 2);
		result.map[_height] = new ValNumber(resultBB.halfSize.y * 2);

		// Recording the current count marks the cache valid until the localBounds box changes or
		// the handle is marked dirty again.
		sprite.boundsMapDirty = false;
		sprite.localChangeCounter = localBoundsBB.changeCount;
		// The override is installed only once per sprite map, and it captures this sprite's
		// display object.
		if (spriteMap.assignOverride == null) {
			// Create a special assignment override that will invalidate our
			// bounds when the user manually assigns to the bounds map.
			spriteMap.assignOverride = (k,v) => {
				sprite.localChangeCounter--;	// (because the next time we read the localBounds, it will increase)
				// (return false to allow the assignment to go ahead *and*
				//  let _StoreElem invalidate the wrapper.)
				return false;
			};
		}

		return result;
	}

	/// <summary>
	/// Prints an error and stops at the first step that fails: path resolution, disk lookup or
	/// reading the bytes.
	/// </summary>
	static void ExportFile(Shell shell, string path) {
        string err;
		path = shell.ResolvePath(path, out err);
        if (path == null) {
            shell.PrintLine("Error: " + err, true);
            return;
        }
        // GetDisk takes the path by reference, and the path it leaves behind is the one passed to
        // ReadBinary.
        Disk d = FileUtils.GetDisk(ref path);
        if (d == null) {
            shell.PrintLine("Error: Disk not found", true);
            return;
        }
        byte[] savedata = d.ReadBinary(path);
        if (savedata == null) {
            shell.PrintLine("Error: Unable to read file", true);
            return;
        }

		var fileName = FileUtils.GetFileName(path);
		// An empty file name falls back to "Untitled.ms" for the host file.
		if(string.IsNullOrEmpty(fileName)) fileName = "Untitled.ms";

		try {
			// The host file is opened by name alone, so it lands relative to the process's current
			// directory, and FileMode.Create overwrites any existing file.
			using (var outFile = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
				outFile.Write(savedata, 0, savedata.Length);
				shell.PrintLine(fileName + " exported to " + fileName, true);
			}
		} catch (Exception e) {
			// Any write failure is printed to the shell rather than rethrown.
			shell.PrintLine("Error saving data: " + e, true);
		}
	}
	
	/// <summary>
	/// Resolves the path and disk as ExportFile does, then reads a host file with the same name and
	/// writes its bytes to the disk path.
	/// </summary>
	static void ImportFile(Shell shell, string path) {
        string err;
		path = shell.ResolvePath(path, out err);
        if (path == null) {
            shell.PrintLine("Error: " + err, true);
            return;
        }
        Disk d = FileUtils.GetDisk(ref path);
        if (d == null) {
            shell.PrintLine("Error: Disk not found", true);
            return;
        }

        var fileName = FileUtils.GetFileName(path);
		
		try {
			// A missing or unreadable host file throws here and is reported through the catch
			// below, so the disk is left untouched.
			var savedata = File.ReadAllBytes(fileName);
			d.WriteBinary(path, savedata);
			shell.PrintLine(fileName + " imported from " + fileName, true);
		} catch (Exception e) {
			shell.PrintLine("Error saving data: " + e, true);
		}
	}
	#endregion
}
