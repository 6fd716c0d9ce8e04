using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keys held on an external (Bluetooth) keyboard, as its ExternalInput callbacks report them:
/// the device calls DidBeginPress, DidEndPress and DidCancelPress.
/// </summary>
public class BluetoothSupport : MonoBehaviour {
	public static BluetoothSupport instance { get; private set; }

	HashSet<KeyCode> held = new HashSet<KeyCode>();
	Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>();
	Dictionary<KeyCode, int> upFrame = new Dictionary<KeyCode, int>();

	protected void Awake() {
		instance = this;
	}

	protected void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void DidBeginPress(KeyCode pressedKey) {
		held.Add(pressedKey);
		downFrame[pressedKey] = Time.frameCount;
	}

	public void DidEndPress(KeyCode releasedKey) {
		if (held.Remove(releasedKey)) upFrame[releasedKey] = Time.frameCount;
	}

	/// <summary>
	/// A cancelled press lets the key go, as a release does.
	/// </summary>
	public void DidCancelPress(KeyCode cancelledKey) {
		DidEndPress(cancelledKey);
	}

	public bool anyKey { get { return held.Count > 0; } }

	public bool GetKey(KeyCode keyCode) { return held.Contains(keyCode); }

	/// <summary>
	/// True in the frame in which the key went down.
	/// </summary>
	public bool GetKeyDown(KeyCode keyCode) {
		return downFrame.TryGetValue(keyCode, out int frame) && frame == Time.frameCount;
	}

	public bool GetKeyUp(KeyCode keyCode) {
		return upFrame.TryGetValue(keyCode, out int frame) && frame == Time.frameCount;
	}
}
