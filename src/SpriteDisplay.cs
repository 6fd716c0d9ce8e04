using UnityEngine;
using Miniscript;
using System.Collections.Generic;
using System;

/// <summary>
/// Layer that keeps one MMSprite per sprite map in spriteList, ordered by list position.
/// </summary>
public class SpriteDisplay : DisplayBase {
	public GameObject spritePrototype;    // an MMSprite that we'll clone
	public ValList spriteList;            // sprite def list for the currently-active sprites

	HashSet<MMSprite> sprites;
	HashSet<MMSprite> temp;               // transient hashset

	int sortingLayerID;

	Dictionary<Texture2D, Sprite> texToSpriteCache;
	static GameObject staticSpritePrototype;
	
	void Awake() {
		sprites = new HashSet<MMSprite>();
		temp = new HashSet<MMSprite>();
		texToSpriteCache = new Dictionary<Texture2D, Sprite>();
		spriteList = new ValList();
		// Static so EnsureHandle, which is static, can clone sprites; the last display to wake
		// sets it.
		staticSpritePrototype = spritePrototype;
	}

	void Update() {
		List<Value> list = spriteList.values;
		int count = list.Count;

		// Fill up our temporary sprite list with our current sprites.
		temp.Clear();
		foreach (MMSprite rend in sprites) temp.Add(rend);

		// For each def in the list, look for an existing sprite, and
		// set its sorting order to its list position.  If a def doesn't have
		// a corresponding sprite, create a new one.  Whatever is left unused
		// in our temp set gets removed.
		for (int i=0; i<count; i++) {
			if (!(list[i] is ValMap)) {
				// Decrementing i revisits the slot that now holds the next entry; count shrinks to
				// match.
				list.RemoveAt(i--);	// (remove this malformed sprite def)
				count--;
				continue;
			}
			ValMap rec = list[i] as ValMap;
			ValWrapper wrap = rec["_handle"] as ValWrapper;
			MMSprite rend = null;
			if (wrap != null) rend = wrap.content as MMSprite;
			// Handles whose sprite is not in our set, such as after a texture change or from
			// another display, get a fresh sprite.
			if (rend != null && sprites.Contains(rend)) {
				// Re-use an existing arrangement.
				temp.Remove(rend);
				// List position is draw order, so later entries draw on top.
				rend.sortingOrder = i;
				rend.enabled = true;
			} else {
				// Create a whole new sprite.
				AddSprite(rec, i);
			}
		}

		// Anything still left over in our temporary hashset is no longer
		// needed, so delete those sprites.
		foreach (MMSprite old in temp) {
			sprites.Remove(old);
			Destroy(old.gameObject);
		}
	}

	public void NoteTextureSizeChanged(Texture2D tex) {
		// An ImageHandle has notified us of a change in its Texture2D object.
		// This could indicate a change in resolution (unlikely) or in bounds
		// (which may mean we need to adjust our sprites).  We deal with it
		// gracefully by finding the associated MMSprites (if any), and deleting
		// them from our set, so that the _handle update in Update can make new
		// ones, basically.
		sprites.RemoveWhere(sprite => sprite.UsesTexture(tex));  // (and when Update comes round, this will trigger making new ones)
		// Clearing the cache makes the next sprite build a new Sprite with the new texture size.
		texToSpriteCache.Remove(tex);	// (nuke our cached Sprite, if we have one)
	}

	public override void Init() {
		// called after layerNum changes
		sortingLayerID = SortingLayer.NameToID("Display " + layerNum);
	}

	public override void SetLayer(int newLayerNum) {
		base.SetLayer(newLayerNum);
		Init();
	}

	public override ValMap GetClass() {
		return MiniMicroAPI.SpriteDisplayClass();
	}

	protected override void FillOutMap() {
		base.FillOutMap();

		// Put in an assignment override function
		map.assignOverride = (key, value) => {
			string skey = key.ToString();
			if (skey == "mode") {
				// user assigning a new mode to us!
				DisplayManager.Mode newMode = (DisplayManager.Mode)value.IntValue();
				DisplayManager.instance.SetDisplayMode(layerNum, newMode);
				// True stops the normal assignment, since switching mode replaces this display.
				return true;	// (now invalidated; caller shouldn't touch us anymore)
			} else if (skey == "scrollX") {
				// Sprite scrolls ARE NOT limited to bounds (the display limits that, if it wants to)
				var pos = transform.localPosition;
				// Scroll is in pixels; one pixel is 0.01 world units, and scrolling right moves
				// the layer left.
				pos.x = -0.01f * value.FloatValue();
				transform.localPosition = pos;
			} else if (skey == "scrollY") {
				var pos = transform.localPosition;
				pos.y = -0.01f * value.FloatValue();
				transform.localPosition = pos;
			} else if (skey == "sprites") {
				if (value is ValList) spriteList = (ValList)value;
				// The list is kept only in spriteList, not in the map; a non-list value is
				// ignored.
				return true;
			}
			return false;
		};

		// Go through and explicitly assign all the basic properties,
		// which should cause them to exist in the map by default.
		string[] properties = { "scrollX", "scrollY", "sprites" };
		foreach (string prop in properties) {
			ValString key = new ValString(prop);
			ValMap context;
			Value value = map.Lookup(key, out context);
			if (context == map) {
				// Running the override on each inherited default applies it to the display before
				// the key is removed.
				map.assignOverride(key, value);		// cause map to get filled automatically
				// Note: removal is required because otherwise they'd be shadowed,
				// and updates to the base class wouldn't work.
				map.map.Remove(key);
			}
		}
	}

	public override DisplayManager.Mode GetMode() {
		return DisplayManager.Mode.Sprite;
	}

	public void Clear() {
		// Clear out the list of sprites we're displaying
		spriteList = new ValList();
		transform.localPosition = Vector3.zero;     // reset scroll
		ValMap map = GetMap();
		map["scrollX"] = map["scrollY"] = ValNumber.zero;
	}

	private static ValString _handle = new ValString("_handle");
	/// <summary>
	/// Creates the MMSprite for a sprite map on first use and stores it under _handle.
	/// </summary>
	public static MMSprite EnsureHandle(ValMap sprite, Transform parent=null) {
		ValWrapper wrap = sprite.Lookup(_handle) as ValWrapper;
		MMSprite rend = null;
		if (wrap != null) rend = wrap.content as MMSprite;
		if (rend == null) {
			// Create a new sprite object.
			var spriteObject = Instantiate(staticSpritePrototype, parent);
			spriteObject.name = "Sprite";
			MMSprite r = spriteObject.GetComponent<MMSprite>();
			sprite.map[_handle] = new ValWrapper(r);
			return r;
		}
		// rend equals wrap.content here, so this returns the existing sprite.
		return wrap.content as MMSprite;
	}

	void AddSprite(ValMap sprite, int sortingOrder) {
		var rend = EnsureHandle(sprite, transform);
		// Needed when EnsureHandle found an existing sprite created under another parent.
		rend.transform.SetParent(transform);
		sprites.Add(rend);
		rend.sortingLayerID = this.sortingLayerID;
		rend.sortingOrder = sortingOrder;
		rend.sprite = SpriteForImageMap(sprite["image"] as ValMap);
		rend.transform.localPosition = new Vector3(sprite["x"].FloatValue(), sprite["y"].FloatValue());
		rend.transform.localEulerAngles = new Vector3(0, 0, sprite["rotation"].FloatValue());
		var scale = sprite["scale"];
		if (scale is ValList) {
			List<Value> parts = (scale as ValList).values;
			if (parts.Count >= 2) {
				float scaleX = parts[0].FloatValue();
				float scaleY = parts[1].FloatValue();
				rend.gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1);
			}
		} else {
			rend.gameObject.transform.localScale = Vector3.one * scale.FloatValue();
		}
		rend.color = ColorUtils.ToColor32(sprite["tint"].ToString());

		// Set up an Assign override, so that if the user modifies this sprite's
		// x, y, scale, rotation, image, or tint fields, the new values get applied.
		sprite.assignOverride = (key, value) => {
			// We may need to re-create rend if its _handle was removed during the update.
			rend = EnsureHandle(sprite);
			string skey = key.ToString();
			if (skey == "x") {
				var pos = rend.gameObject.transform.localPosition;
				pos.x = value.FloatValue();
				rend.gameObject.transform.localPosition = pos;
				// Moving, scaling or rotating marks the sprite's bounds data for recomputation.
				rend.boundsMapDirty = true;
			} else if (skey == "y") {
				var pos = rend.gameObject.transform.localPosition;
				pos.y = value.FloatValue();
				rend.gameObject.transform.localPosition = pos;
				rend.boundsMapDirty = true;
			} else if (skey == "scale") {
				if (value is ValList) {
					List<Value> parts = (value as ValList).values;
					// A scale list with fewer than two entries is rejected and the stored value
					// stays as it was.
					if (parts.Count < 2) return true;	// (leaves property unchanged)
					float scaleX = parts[0].FloatValue();
					float scaleY = parts[1].FloatValue();
					rend.gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1);
				} else {
					rend.gameObject.transform.localScale = Vector3.one * value.FloatValue();
				}
				rend.boundsMapDirty = true;
			} else if (skey == "rotation") {
				rend.gameObject.transform.localEulerAngles = new Vector3(0, 0, value.FloatValue());
				rend.boundsMapDirty = true;
			} else if (skey == "image") {
				// user is modifying the image itself
				rend.sprite = SpriteForImageMap(value as ValMap);
			} else if (skey == "tint") {
				// user is modifying the tint
				rend.color = ColorUtils.ToColor32(value.ToString());
			} else if (skey == "localBounds") {
				rend.boundsMapDirty = true;
			}
			return false;	// (normal assignment always done)
		};
	}

	Sprite SpriteForImageMap(ValMap imgMap) {
		ValWrapper imgWrap = null;
		if (imgMap != null) imgWrap = imgMap["_handle"] as ValWrapper;
		ImageHandle image = null;
		if (imgWrap != null) image = imgWrap.content as ImageHandle;
		if (image == null) return null;
		Sprite result;
		// Sprites are shared per texture so many sprites using one image reuse one Sprite.
		if (texToSpriteCache.TryGetValue(image.texture2D, out result)) return result;
		// Pivot at centre and 1 pixel per unit, so a sprite's x and y are its centre.
		result = Sprite.Create(image.texture2D, new Rect(0,0, image.texture2D.width, image.texture2D.height),
			new Vector2(0.5f, 0.5f), 1, 0, SpriteMeshType.FullRect, Vector4.zero);
		texToSpriteCache[image.texture2D] = result;
		return result;
	}
}
