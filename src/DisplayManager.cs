using UnityEngine;

/// <summary>
/// Holds the eight display layers (0 in front, 7 at the back), each off or showing one display
/// cloned from the prototype of its mode.  A layer keeps the display it made for each mode (hidden
/// while another mode shows), so the scripts' maps of it (e.g. text, gfx) stay good across switches.
/// </summary>
public class DisplayManager : MonoBehaviour {
	public static DisplayManager instance { get; private set; }

	public Transform layerPrototype;	// placed at the screen's lower-left corner; cloned once per layer
	public DisplayBase[] prototypes;	// one display per Mode, indexed by mode (Off has none)

	public enum Mode {
		Off = 0,
		SolidColor = 1,
		Text = 2,
		Pixel = 3,
		Tile = 4,
		Sprite = 5,
	}

	Transform[] layers;
	DisplayBase[] displays;
	DisplayBase[,] made;	// made[layer, mode]

	protected void Awake() {
		instance = this;
		layers = new Transform[8];
		displays = new DisplayBase[8];
		made = new DisplayBase[8, 6];
		for (int i = 0; i < 8; i++) {
			layers[i] = Instantiate(layerPrototype, transform);
			layers[i].name = "Layer " + i;
		}
	}

	/// <summary>
	/// The display now on the given layer, or null if the layer is off.
	/// </summary>
	public DisplayBase GetDisplay(int layerNum) {
		return displays[layerNum];
	}

	/// <summary>
	/// Layer layerNum's display, switched to the given mode first if needed.
	/// </summary>
	public DisplayBase Display(int layerNum, Mode mode) {
		SetDisplayMode(layerNum, mode);
		return displays[layerNum];
	}

	public void SetDisplayMode(int layerNum, Mode mode) {
		var old = displays[layerNum];
		if (old != null && old.GetMode() == mode) return;
		if (old != null) old.gameObject.SetActive(false);
		displays[layerNum] = null;
		if (mode == Mode.Off) return;
		var disp = made[layerNum, (int)mode];
		if (disp == null) {
			disp = made[layerNum, (int)mode] = CreateDisplay(mode, layers[layerNum]);
			disp.name = mode + " Display " + layerNum;
			disp.SetLayer(layerNum);
		}
		disp.gameObject.SetActive(true);
		displays[layerNum] = disp;
	}

	/// <summary>
	/// Makes a display of the given mode outside the layers.
	/// </summary>
	public DisplayBase CreateDisplay(Mode mode) {
		return CreateDisplay(mode, transform);
	}

	DisplayBase CreateDisplay(Mode mode, Transform parent) {
		var proto = prototypes[(int)mode];
		if (proto == null) return null;
		var disp = Instantiate(proto, parent);
		disp.transform.localPosition = Vector3.zero;
		disp.Init();
		return disp;
	}
}
