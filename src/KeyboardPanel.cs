/*
 * Builds an on-screen keyboard from child key components and turns taps into synthetic key-down
 * events. VirtualKeyboard indexes its keys by id and by key name. It tracks which pressed shift or
 * alt keys select one of four usages per key, and relabels every key when that choice changes; a
 * script layout map can replace each key's usages. Each VirtualKeyboardKey reads the keyboard's
 * current usage to pick its label and output, repeats while held, and reports modifier changes and
 * releases back to the keyboard. VirtualShiftKey is a separate button that toggles a tint on its
 * own label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Miniscript;

public class VirtualKeyboard : MonoBehaviour
{
	/// <summary>
	/// One usage of a key: text to type, or a key name to send when the text is empty, plus an
	/// optional label and icon.
	/// </summary>
	[Serializable]
	public struct TextAndKey
	{
		public string text;
		public string keyName;
		public string labelText;
		public Sprite icon;

		/// <summary>
		/// Falls back from labelText to text to keyName, so a key with only a keyName, like
		/// backspace, shows that name.
		/// </summary>
		public string label
		{
			get
			{
				if (!string.IsNullOrEmpty(labelText)) return labelText;
				if (!string.IsNullOrEmpty(text)) return text;
				return keyName;
			}
		}

		public override string ToString()
		{
			return "text:" + text + " keyName:" + keyName + " labelText:" + labelText + " sprite:" + (icon == null ? "<null>" : icon.name);
		}

		/// <summary>
		/// Field-by-field comparison that ApplyLayout uses to decide whether a key's config must be
		/// reapplied.
		/// </summary>
		public bool Equals(TextAndKey obj)
		{
			return text == obj.text && keyName == obj.keyName && labelText == obj.labelText && icon == obj.icon;
		}
	}
	
	[Serializable]
	public struct Key
	{
		public string id;
		public TextAndKey[] usage;
	}

	public Dictionary<string, VirtualKeyboardKey> keys;	// key is the key (button) id
	/// <summary>
	/// Maps each non-empty keyName in any usage to the keys that use it. A key appears once for
	/// each usage naming it, so it can repeat in a list. FindModifierKeys rebuilds it.
	/// </summary>
	Dictionary<string, List<VirtualKeyboardKey>> keyNameToKeys;

	/// <summary>
	/// Bitmask computed in CheckModifiers: shift sets bit 1 and alt sets bit 2.
	/// </summary>
	public int curUsageIdx { get; private set; }

	/// <summary>
	/// Keys whose first usage names a shift or alt key, as flagged by their own ApplyConfig.
	/// </summary>
	List<VirtualKeyboardKey> modifierKeys = new List<VirtualKeyboardKey>();

	protected void Awake()
	{
		keys = new Dictionary<string, VirtualKeyboardKey>();
		foreach (var key in GetComponentsInChildren<VirtualKeyboardKey>()) {
			// If two children share an id, the later one replaces the earlier.
			keys[key.keyConfig.id] = key;
		}
		Debug.Log(string.Format("{0}: found {1} virtual keyboard keys", gameObject.name, keys.Count));
	}

	protected void Start()
	{
		// Builds the modifier and key-name lookups from the keys collected in Awake; isModifierKey
		// comes from each key's ApplyConfig.
		FindModifierKeys();
	}

	protected void OnEnable()
	{
		// Registers this keyboard as Input.screenKeyboard only while it is enabled.
		Input.screenKeyboard = this;
	}

	protected void OnDisable()
	{
		Input.screenKeyboard = null;
	}

	// layout Value is a Map with keys that match the keys of our key dict.  The values for each
	// key are even further submaps, with keys like text, keyName, etc. as above.
	public void ApplyLayout(Miniscript.ValMap layout, Shell shell)
	{
		foreach (KeyValuePair<string, VirtualKeyboardKey> pair in keys) {
			string keyId = pair.Key;
			// Keys absent from the layout keep their current usages. A single map is treated as a
			// one-item list, and any other value is skipped.
			if (!layout.ContainsKey(keyId)) continue;
			var layoutVal = layout.Lookup(new ValString(keyId));
			var keyValues = layoutVal as ValList;
		    if (keyValues == null && layoutVal is ValMap) {
		        keyValues = new ValList();
		        keyValues.values.Add(layoutVal);
		    }
		    if (keyValues == null) continue;
		    // Only the first four definitions are read; extra ones just produce this warning.
		    if (keyValues.values.Count > 4) {
		        shell.PrintErrLine($"Warning: more than 4 key definitions found for key {keyId}", true);
		    }
		    
		    ValMap keyValue = null;
		    // Key is a struct copy, but usage is a shared array, so writing key.usage[idx] changes
		    // the component's config directly.
		    var key = pair.Value.keyConfig;
		    bool changed = false;
			for (int idx = 0; idx < 4; idx++) {
			    // keyValue is not reset per slot, so with fewer than four definitions the last one
			    // fills the remaining usages; for example, one map sets all four slots. A non-map
			    // entry becomes an empty usage.
			    if (idx < keyValues.values.Count) {
			        keyValue = keyValues.values[idx] as ValMap;
			    }
			    if (keyValue == null) keyValue = new ValMap();			    

				var ta = new TextAndKey();
				ta.text = MiniscriptUtils.GetString(keyValue, "text");
				ta.keyName = MiniscriptUtils.GetString(keyValue, "keyName");
				// Only a string label is kept, and icon is never read from the layout, so it ends
				// up null in every slot.
				var label = keyValue.Lookup(new ValString("label"));
				if (label is ValString) ta.labelText = label.ToString();

				if (!key.usage[idx].Equals(ta)) {
					key.usage[idx] = ta;
					changed = true;
				}
			}
			// Reapplies the label and modifier status only for keys whose usages actually changed.
			if (changed) pair.Value.ApplyConfig();
		}
		// Rebuilt because key names and modifier status may have changed.
		FindModifierKeys();
	}

	void FindModifierKeys()
	{
		modifierKeys.Clear();
		keyNameToKeys = new Dictionary<string, List<VirtualKeyboardKey>>();
		foreach (var key in keys.Values) {
			if (key.isModifierKey) modifierKeys.Add(key);
			// Expects exactly four usages per key, which OnValidate enforces.
			for (int i = 0; i < 4; i++) {
				var keyName = key.keyConfig.usage[i].keyName;
				if (string.IsNullOrEmpty(keyName)) continue;
				if (!keyNameToKeys.TryGetValue(keyName, out var list)) {
					list = new List<VirtualKeyboardKey>();
					keyNameToKeys[keyName] = list;
				}
				list.Add(key);
			}
		}
	}

	public void CheckModifiers()
	{
		int oldUsageIdx = curUsageIdx;
		// Recomputed from scratch each time. For example, pressed 'left shift' and 'right alt'
		// keys give 1 | 2 = 3. The match uses the suffix of usage 0's keyName, as ApplyConfig
		// does.
		curUsageIdx = 0;
		foreach (VirtualKeyboardKey key in modifierKeys) {
			if (key.isPressed) {
				if (key.keyConfig.usage[0].keyName.EndsWith("shift")) curUsageIdx |= 1;
				if (key.keyConfig.usage[0].keyName.EndsWith("alt")) curUsageIdx |= 2;
			}
		}
		// Labels are refreshed only when the usage index actually changes.
		if (curUsageIdx != oldUsageIdx) {
			foreach (VirtualKeyboardKey key in keys.Values) {
				key.UpdateLabel();
			}
		}
	}
	
	/// <summary>
	/// Releases every visible modifier which was tagged for release on the next modifier key up event.
	/// </summary>
	public void ReleaseModifiers()
	{
		// Only modifiers that were tapped briefly, and so marked releasable by Release, are
		// unpressed here; held ones stay pressed until their own release.
		foreach (VirtualKeyboardKey key in modifierKeys) {
			if (key.releasable) {
				key.ReleaseAsModifier();
			}
		}
		CheckModifiers();
	}

	/// <summary>
	/// This check is intended to see if a regular key is pressed, which can be used as a modifier by another.
	/// So only keys which are not modifiers should be checked in this method.
	/// </summary>
	public bool IsPressedByName(string keyName)
	{
		// Counts a key only when its current usage carries this name, so a key whose shifted usage
		// has a different name does not match while shift is active.
		if (!keyNameToKeys.TryGetValue(keyName, out var list)) return false;
		foreach (var key in list) {
			if (key.isPressed && key.keyConfig.usage[curUsageIdx].keyName == keyName) return true;
		}
		return false;
	}
}

public class VirtualKeyboardKey : MonoBehaviour
{
	[Tooltip("How long to wait before starting to generate repeat inputs when a key is held")]
	public float keyRepeatDelay = 0.3f;

	[Tooltip("Interval between repeat inputs when a key is held")]
	public float keyRepeatInterval = 0.075f;

	public VirtualKeyboard.Key keyConfig;
	public AudioClip keyDownClip;
	public AudioClip keyUpClip;

	protected AudioSource audioSource;

	/// <summary>
	/// True when usage 0's keyName ends in shift or alt; such keys never type and never
	/// auto-repeat.
	/// </summary>
	public bool isModifierKey { get; protected set; }
	public bool isPressed { get; protected set; }
	/// <summary>
	/// Set when a modifier is tapped for under half a second, so the next regular key release
	/// unpresses it.
	/// </summary>
	public bool releasable { get; protected set; }
	/// <summary>
	/// Compared with Time.time in Release to tell a tap from a hold.
	/// </summary>
	protected float downTime;
	/// <summary>
	/// Time.time at which Update sends the next repeat while the key stays held.
	/// </summary>
	protected float nextAutorepeatTime;
	protected static VirtualKeyboard keyboard;

	protected void OnValidate()
	{
		// Editor-time defaults: an object named 'a' gets usage 0 with text and keyName 'a', and
		// usage 1 with text 'A' and keyName 'a'.
		if (keyConfig.usage == null || keyConfig.usage.Length == 0) {
			keyConfig.usage = new VirtualKeyboard.TextAndKey[4];
			keyConfig.usage[0].text = keyConfig.usage[0].keyName = keyConfig.usage[1].keyName = gameObject.name;
			keyConfig.usage[1].text = gameObject.name.ToUpperInvariant();
		} else if (keyConfig.usage.Length != 4) {
			// Pads with empty usages or drops extras, keeping the four slots that other code
			// indexes.
			Array.Resize(ref keyConfig.usage, 4);
		}
		if (!string.IsNullOrEmpty(keyConfig.usage[0].text)) {
			GetComponentInChildren<TextMeshProUGUI>().text = keyConfig.usage[0].text;
		}
		if (!string.IsNullOrEmpty(keyConfig.id)) {
			// Shows the id and plain text in the hierarchy, e.g. 'K12 (a)'.
			gameObject.name = keyConfig.id + " (" + keyConfig.usage[0].text + ")";
		}
	}

	[ContextMenu("Fix it")]
	void FixIt()
	{
		// Lowercases usage 0's keyName and copies it into every slot that has none, e.g. 'Shift'
		// becomes 'shift'.
		string keyName = keyConfig.usage[0].keyName.ToLowerInvariant();
		for (int i = 0; i < 4; i++) {
			if (i == 0 || string.IsNullOrEmpty(keyConfig.usage[i].keyName)) {
				keyConfig.usage[i].keyName = keyName;
			}
		}
	}

	protected void Start()
	{
		ApplyConfig();
	}

	protected void Update()
	{
		if (isPressed && !isModifierKey) {
			// With the default settings, a held key types when pressed, again after 0.3 s, then
			// every 0.075 s, because Press and Apply push nextAutorepeatTime forward.
			if (Time.time > nextAutorepeatTime) Apply();
		}
	}

	public virtual void ApplyConfig()
	{
		UpdateLabel();
		string keyName = keyConfig.usage[0].keyName;
		isModifierKey = false;
		if (keyName != null) {
			// Suffix test, so names like 'left shift' or 'right alt' count as modifiers.
			if (keyName.EndsWith("shift") || keyName.EndsWith("alt")) {
				isModifierKey = true;
			}
		}
	}

	protected virtual void Press()
	{
		if (!isModifierKey) Apply();
		// Modifiers get this timestamp too, but Update never repeats them.
		nextAutorepeatTime = Time.time + keyRepeatDelay;
	}

	protected virtual void ShowPressed()
	{
		if (isPressed) {
			PlayClip(keyDownClip);
		} else {
			PlayClip(keyUpClip);
		}
		// A modifier change immediately recomputes the keyboard's usage index and relabels the
		// keys.
		if (isModifierKey) keyboard.CheckModifiers();
	}

	// for debugging in the inspector
	[ContextMenu("Press")]
	void _ShowPressed() { isPressed = true; ShowPressed(); }
	[ContextMenu("Unpress")]
	void _ShowUnpressed() { isPressed = false; ShowPressed(); }

	public void UpdateLabel()
	{
		var text = GetComponentInChildren<TextMeshProUGUI>();
		// The keyboard's shared usage index lets one shift key switch every label at once.
		VirtualKeyboard.TextAndKey usage = keyConfig.usage[keyboard.curUsageIdx];
		text.text = usage.label;
		// Gray marks usages with no text, such as name-only keys or empty slots.
		text.color = string.IsNullOrEmpty(usage.text) ? Color.gray : Color.black;
	}

	void PlayClip(AudioClip clip)
	{
		if (clip == null) return;
		// The audio source, pan and pitch are set up on the first play only.
		if (audioSource == null) {
			audioSource = GetComponentInChildren<AudioSource>();
			if (audioSource == null) return;		// no audio sources available

			var rt = transform as RectTransform;
			var canvas = GetComponentInParent<Canvas>();
			// Maps the position plus half the key's width across the canvas width to -1..1. For
			// example, x 400 with width 80 on a 960-wide canvas gives (440/960 - 0.5) * 2, about
			// -0.08.
			float pan = ((transform.position.x + (rt.sizeDelta.x / 2)) / canvas.pixelRect.width - .5f) * 2;
			audioSource.panStereo = pan;
			// A width of 72 plays at pitch 1 and wider keys play lower; for example, 192 gives 1 -
			// 120/600 = 0.8.
			audioSource.pitch = 1 - (rt.sizeDelta.x - 72) / 600;
		}

		audioSource.clip = clip;
		audioSource.Play();
	}

	public virtual void ReleaseAsModifier()
	{
		if (!isPressed) return;
		isPressed = false;
		ShowPressed();
	}

	public void Release()
	{
		// For example, tap shift for 0.2 s and it stays pressed and releasable. Type 'a' and you
		// get usage 1. Releasing 'a' calls ReleaseModifiers, which unpresses shift.
		if (isModifierKey) {
			// special logic: if the modifier key was quickly pressed and released, it should
			// remain in effect for the next key press (this way you never have to hold down the
			// modifier in order to make it work!)
			if (Time.time - downTime >= .5f) {
				Debug.Log(string.Format("press time {0}, so releasing now", Time.time - downTime));
				isPressed = false;
				ShowPressed();
				releasable = false;
			} else {
				Debug.Log(string.Format("press time {0}, so marking as releasable later", Time.time - downTime));
				releasable = true;
			}
		} else if (isPressed) {
			isPressed = false;
			ShowPressed();
			// Dropping tapped modifiers here means they affect exactly this one key.
			keyboard.ReleaseModifiers();
		}
		return;
	}

	[ContextMenu("Apply")]
	protected void Apply()
	{
		// Each output schedules the next repeat, so Update repeats at keyRepeatInterval.
		nextAutorepeatTime = Time.time + keyRepeatInterval;
		int usageIdx = keyboard.curUsageIdx;
		string text = keyConfig.usage[usageIdx].text;
		// Text takes priority: each character goes out as its own KeyDown with keyCode 0, and
		// keyName is ignored.
		if (!string.IsNullOrEmpty(text)) {
			// send each character as an event
			foreach (char c in text) {
				FakeKeyEventDispatcher.Send(new Event { type = EventType.KeyDown, keyCode = 0, character = c });
			}
			return;
		}
		string keyName = keyConfig.usage[usageIdx].keyName?.ToLowerInvariant();
		if (string.IsNullOrEmpty(keyName)) return;

		int keyCharCode = 0;
		// Unlisted names keep character 0 and rely on the keyCode from KeyCodeFromName. 'enter'
		// and '^c' share character 3; backspace, for example, sends 8.
		switch (keyName) {
			case "return": keyCharCode = 10; break;	
			case "enter": keyCharCode = 3; break;

			case "backspace": keyCharCode = 8; break;
			case "delete": keyCharCode = 127; break;
			case "left": keyCharCode = 17; break;
			case "right": keyCharCode = 18; break;
			case "up": keyCharCode = 19; break;
			case "down": keyCharCode = 20; break;
			case "tab": keyCharCode = 9; break;
			case "home": keyCharCode = 1; break;
			case "end": keyCharCode = 5; break;
			case "^c": keyCharCode = 3; break;
		}

		FakeKeyEventDispatcher.Send(new Event { type = EventType.KeyDown, keyCode = Input.KeyCodeFromName(keyName), character = (char)keyCharCode, modifiers = 0 });
	}
}

/// <summary>
/// Toggle button that flips its shifted state when released over itself, and tints its label to
/// show that state.
/// </summary>
public class VirtualShiftKey : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IDragHandler
{
	public RectTransform keysContainer;
	
	Graphic targetGraphic;
	Color pressedColor;
	Color normalColor;

	bool isPressed;
	bool isShifted;

	static Console console;

	protected void OnValidate()
	{
		GetComponentInChildren<TextMeshProUGUI>().text = gameObject.name;
	}

	protected void Start()
	{
		targetGraphic = GetComponent<Graphic>();
		normalColor = targetGraphic.color;
		// The pressed tint is the normal color halfway toward black.
		pressedColor = Color.Lerp(normalColor, Color.black, .5f);
		if (console == null) console = FindObjectOfType<Console>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		targetGraphic.color = pressedColor;
		isPressed = true;
	}

	public void OnDrag(PointerEventData eventData)
	{
		RectTransform rt = transform as RectTransform;
		// Dragging off the key cancels the press, so letting go outside does not toggle.
		isPressed = RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, eventData.pressEventCamera);
		var color = isPressed ? pressedColor : normalColor;
		if (targetGraphic.color != color) targetGraphic.color = color;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		targetGraphic.color = normalColor;
		if (isPressed) {
			isShifted = !isShifted;

			// tint the label to show the shift state
			GetComponentInChildren<TextMeshProUGUI>().color = isShifted ? Color.blue : Color.black;

			isPressed = false;
		}
	}
}
