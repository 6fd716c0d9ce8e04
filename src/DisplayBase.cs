using UnityEngine;
using Miniscript;

/// <summary>
/// Base of every display layer: its layer number and the script map that scripts see it through
/// (`__isa` its class, `index`, `mode` and a `_handle` back to this component).
/// </summary>
public class DisplayBase : MonoBehaviour {
	public int layerNum;
	protected ValMap map;

	static ValString _index = new ValString("index");
	static ValString _mode = new ValString("mode");
	static ValString _handle = new ValString("_handle");

	/// <summary>
	/// Called after the display is made or its layer changes: resets it to a fresh state.
	/// </summary>
	public virtual void Init() {}

	public virtual void SetLayer(int newLayerNum) {
		layerNum = newLayerNum;
		if (map != null) map.map[_index] = new ValNumber(layerNum);
	}

	/// <summary>
	/// The script map of this display, made on first use.
	/// </summary>
	public virtual ValMap GetMap() {
		if (map == null) {
			map = new ValMap();
			map.map[ValString.magicIsA] = GetClass();
			map.map[_index] = new ValNumber(layerNum);
			map.map[_mode] = new ValNumber((int)GetMode());
			map.map[_handle] = new ValWrapper(this);
			FillOutMap();
		}
		return map;
	}

	/// <summary>
	/// Adopts a map that a script made (e.g. with `new`) as this display's map.
	/// </summary>
	public void SetMap(ValMap map) {
		this.map = map;
		FillOutMap();
	}

	public virtual ValMap GetClass() {
		return MiniMicroAPI.DisplayClass();
	}

	/// <summary>
	/// Installs the assignment override: `mode` switches the layer's mode; other keys go to
	/// OverrideAssignment (true = handled, not stored).
	/// </summary>
	protected virtual void FillOutMap() {
		map.assignOverride = (key, value) => {
			string skey = key.ToString();
			if (skey == "mode") {
				DisplayManager.instance.SetDisplayMode(layerNum, (DisplayManager.Mode)value.IntValue());
				return true;
			}
			return OverrideAssignment(skey, value);
		};
	}

	public virtual DisplayManager.Mode GetMode() {
		return DisplayManager.Mode.Off;
	}

	protected virtual bool OverrideAssignment(string key, Value value) {
		return false;
	}
}
