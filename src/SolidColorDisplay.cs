using UnityEngine;
using Miniscript;


/// <summary>
/// Display layer that fills its sorting layer with one colour; script reads and writes it through
/// the "color" key of its map.
/// </summary>
public class SolidColorDisplay : DisplayBase {

	SpriteRenderer rend;

	public Color32 color {
		get {
			return rend.color;
		}

		set {
			rend.color = value;
		}
	}

	protected void Awake() {
		rend = GetComponent<SpriteRenderer>();
	}

	public override void Init() {
		// called after layerNum changes
		if (rend == null) {
			rend = GetComponent<SpriteRenderer>();
		}
		// Sorting layer names must follow the "Display N" pattern, so renumbering the layer moves
		// the renderer to another named layer.
		rend.sortingLayerID = SortingLayer.NameToID("Display " + layerNum);
	}

	public override void SetLayer(int newLayerNum) {
		base.SetLayer(newLayerNum);
		Init();
	}

	public override ValMap GetMap() {
		if (map == null) {
			map = base.GetMap();
			map["__isa"] = MiniMicroAPI.SolidColorDisplayClass();
			map["color"] = new ValString(ColorUtils.ToHexString(color));
		}
		return map;
	}

	protected override void FillOutMap() {
		base.FillOutMap();

		// Go through and explicitly assign all the basic properties,
		// which should cause them to exist in the map by default.
		string[] properties = { "color" };
		foreach (string prop in properties) {
			ValString key = new ValString(prop);
			ValMap context;
			Value value = map.Lookup(key, out context);
			if (context == map) {
				map.assignOverride(key, value);		// cause map to get filled automatically
				// Note: removal is required because otherwise they'd be shadowed,
				// and updates to the base class wouldn't work.
				map.map.Remove(key);
			}
		}
	}

	public override DisplayManager.Mode GetMode() {
		return DisplayManager.Mode.SolidColor;
	}

	protected override bool OverrideAssignment(string key, Value value) {
		if (key == "color") {
			// Returning false lets the normal map assignment also store the value, so later reads
			// of "color" see what was assigned.
			rend.color = ColorUtils.ToColor32(value.ToString());
			return false;
		}
		return false;
	}
}
