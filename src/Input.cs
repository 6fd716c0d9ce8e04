/*
 * Stands in for UnityEngine.Input, merging three key sources: the engine's own input, a Bluetooth
 * keyboard reached through BluetoothSupport.instance, and the on-screen VirtualKeyboard held in
 * screenKeyboard. Two dictionaries translate between key names and KeyCodes, and they are built on
 * the first lookup in either direction. Queries by name try the engine first and fall back to the
 * KeyCode overload for names the engine rejects but the map knows. Mouse and axis queries pass
 * straight through to the engine, except the Tilt axes, which read the accelerometer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// MiniMicro input API, including an on-screen keyboard.

public static class Input {

	// The instance of VirtualKeyboard that is in the scene, if any.
	public static VirtualKeyboard screenKeyboard = null;

	// name-to-code and code-to-name maps

	static Dictionary<string, KeyCode> keyNameToCode;
	/// <summary>
	/// Both maps stay null until InitMaps, which fills them together.
	/// </summary>
	static Dictionary<KeyCode, string> keyCodeToName;
	
	/// <summary>
	/// Later calls overwrite earlier ones, so a code reads back as the last name added for it:
	/// KeyCode.A reads back as "a" and UpArrow as "UIKeyInputUpArrow".
	/// </summary>
	static void Add(string name, KeyCode code) {
		keyNameToCode[name] = code;
		keyCodeToName[code] = name;
	}
	
	static void InitMaps() {
		keyNameToCode = new Dictionary<string, KeyCode>();
		keyCodeToName = new Dictionary<KeyCode, string>();
		foreach (KeyCode kc in System.Enum.GetValues(typeof(KeyCode))) {
			// Alpha1 becomes "1", and Substring(6) drops the "Keypad" prefix, so Keypad5 becomes
			// "[5]" and KeypadPlus "[Plus]" (plus "[plus]" in lower case).
			string name = kc.ToString().Replace("Alpha", "");
			if (name.StartsWith("Keypad")) name = "[" + name.Substring(6) + "]";
			Add(name, kc);
			Add(name.ToLower(), kc);
		}
		// These add symbol names for keypad keys, and KeypadPlus now reads back as "[+]".
		Add("[+]", KeyCode.KeypadPlus);
		Add("[-]", KeyCode.KeypadMinus);
		Add("[*]", KeyCode.KeypadMultiply);
		Add("[/]", KeyCode.KeypadDivide);
		Add("[.]", KeyCode.KeypadPeriod);

		Add("-", KeyCode.Minus);
		Add("=", KeyCode.Equals);
		Add("[", KeyCode.LeftBracket);
		Add("]", KeyCode.RightBracket);
		Add("\\", KeyCode.Backslash);
		Add(";", KeyCode.Semicolon);
		Add("'", KeyCode.Quote);
		Add("\"", KeyCode.DoubleQuote);
		Add("`", KeyCode.BackQuote);
		Add(".", KeyCode.Period);
		Add(",", KeyCode.Comma);
		Add("/", KeyCode.Slash);
		
		// Control characters are registered as names, so a typed character can be looked up as
		// well as a word.
		Add("\b", KeyCode.Backspace);
		Add("backspace", KeyCode.Backspace);
		Add("\r", KeyCode.Return);
		Add("return", KeyCode.Return);
		// "enter" means the keypad Enter key, separate from "return".
		Add("enter", KeyCode.KeypadEnter);
		Add("\t", KeyCode.Tab);
		Add("tab", KeyCode.Tab);
		Add("\u001b", KeyCode.Escape);
		Add("escape", KeyCode.Escape);
		Add("space", KeyCode.Space);
		
		Add("left shift", KeyCode.LeftShift);
		Add("right shift", KeyCode.RightShift);
		Add("left control", KeyCode.LeftControl);
		Add("right control", KeyCode.RightControl);
		Add("left ctrl", KeyCode.LeftControl);
		Add("right ctrl", KeyCode.RightControl);
		Add("left command", KeyCode.LeftCommand);
		Add("right command", KeyCode.RightCommand);
		Add("left cmd", KeyCode.LeftCommand);
		Add("right cmd", KeyCode.RightCommand);
		Add("left alt", KeyCode.LeftAlt);
		Add("right alt", KeyCode.RightAlt);

		Add("up", KeyCode.UpArrow);
		Add("UIKeyInputUpArrow", KeyCode.UpArrow);
		Add("down", KeyCode.DownArrow);
		Add("UIKeyInputDownArrow", KeyCode.DownArrow);
		Add("left", KeyCode.LeftArrow);
		Add("UIKeyInputLeftArrow", KeyCode.LeftArrow);
		Add("right", KeyCode.RightArrow);
		Add("UIKeyInputRightArrow", KeyCode.RightArrow);
		Add("home", KeyCode.Home);
		Add("end", KeyCode.End);
		Add("page up", KeyCode.PageUp);
		Add("page down", KeyCode.PageDown);
		Add("delete", KeyCode.Delete);
		Add("?", KeyCode.Question);
	}
	
	public static KeyCode KeyCodeFromName(string name) {
		// Checking one map is enough, because InitMaps always creates both.
		if (keyNameToCode == null) InitMaps();
		KeyCode code;
		if (keyNameToCode.TryGetValue(name, out code)) return code;
		// Unknown names return KeyCode.None; names containing "joystick" or "mouse" do so without
		// a warning.
		if (!name.Contains("joystick") && !name.Contains("mouse")) Debug.LogWarning("KeyCodeFromName(" + name + "): unknown key name");
		return KeyCode.None;
	}
	
	public static string KeyNameFromCode(KeyCode code) {
		if (keyCodeToName == null) InitMaps();
		string name;
		if (keyCodeToName.TryGetValue(code, out name)) return name;
		Debug.LogWarning(String.Format("KeyNameFromCode({0}): unknown key code", code));
		return "";
	}

	// Keyboard

	public static bool GetKey(KeyCode keyCode) {
		// The on-screen keyboard is matched by name, using the reverse map's name for this code.
		if (UnityEngine.Input.GetKey(keyCode)) return true;
		if (BluetoothSupport.instance != null && BluetoothSupport.instance.GetKey(keyCode)) return true;
		return screenKeyboard != null && screenKeyboard.IsPressedByName(KeyNameFromCode(keyCode));
	}

	/// <summary>
	/// Key-down and key-up events come only from the engine and Bluetooth, not from the on-screen
	/// keyboard.
	/// </summary>
	public static bool GetKeyDown(KeyCode keyCode) {
		return UnityEngine.Input.GetKeyDown(keyCode) || 
			BluetoothSupport.instance != null && BluetoothSupport.instance.GetKeyDown(keyCode);
	}

	public static bool GetKeyUp(KeyCode keyCode) {
		return UnityEngine.Input.GetKeyUp(keyCode) || 
			BluetoothSupport.instance != null && BluetoothSupport.instance.GetKeyUp(keyCode);
	}

	// The engine's key state by name; a name of ours that the engine lacks ("left control",
	// "LeftControl") is looked up by its code.
	static bool EngineKey(string name, Func<string, bool> byName, Func<KeyCode, bool> byCode) {
		// Only when the engine throws ArgumentException and the map knows the name (e.g. "left
		// ctrl" to LeftControl) is the code overload used; otherwise the exception reaches the
		// caller.
		try { return byName(name); }
		catch (ArgumentException) when (KeyCodeFromName(name) != KeyCode.None) { return byCode(KeyCodeFromName(name)); }
	}

	public static bool GetKey(string name) {
		// The same method group is passed twice, and the delegate types select the string and
		// KeyCode overloads.
		if (EngineKey(name, UnityEngine.Input.GetKey, UnityEngine.Input.GetKey)) return true;
		if (screenKeyboard != null && screenKeyboard.IsPressedByName(name)) return true;
		if (BluetoothSupport.instance == null) return false;
		// A name the map lacks becomes KeyCode.None before the Bluetooth query.
		KeyCode code = KeyCodeFromName(name);
		return BluetoothSupport.instance.GetKey(code);
	}

	public static bool GetKeyDown(string name) {
		if (EngineKey(name, UnityEngine.Input.GetKeyDown, UnityEngine.Input.GetKeyDown)) return true;
		if (BluetoothSupport.instance == null) return false;
		KeyCode code = KeyCodeFromName(name);
		return BluetoothSupport.instance.GetKeyDown(code);
	}

	public static bool GetKeyUp(string name) {
		if (EngineKey(name, UnityEngine.Input.GetKeyUp, UnityEngine.Input.GetKeyUp)) return true;
		if (BluetoothSupport.instance == null) return false;
		KeyCode code = KeyCodeFromName(name);
		return BluetoothSupport.instance.GetKeyUp(code);
	}

	public static bool anyKey {
		get {
			// Keys held on the on-screen keyboard do not count here.
			if (UnityEngine.Input.anyKey) return true;
			return BluetoothSupport.instance != null && BluetoothSupport.instance.anyKey;
		}
	}

	// Mouse buttons

	// Returns whether the given mouse button is currently being held down. (0=left, 1=right, 2=middle)
	public static bool GetMouseButton(int button) {
		return UnityEngine.Input.GetMouseButton(button);
	}
	
	// Returns whether the given mouse button was pressed down this frame. (0=left, 1=right, 2=middle)
	public static bool GetMouseButtonDown(int button) {
		return UnityEngine.Input.GetMouseButtonDown(button);
	}

	// Returns whether the given mouse button was released this frame. (0=left, 1=right, 2=middle)
	public static bool GetMouseButtonUp(int button) {
		return UnityEngine.Input.GetMouseButtonUp(button);
	}

	// Returns the mouse position in screen pixel coordinates (x, y)
	public static Vector2 mousePosition {
		// Converting the engine's Vector3 position to Vector2 drops z.
		get { return UnityEngine.Input.mousePosition; }
	}

	// Axes

	public static float GetAxis(string axisName) {
		// Only "Tilt X", "Tilt Y" and "Tilt Z" read the accelerometer; any other name, including
		// other names starting with "Tilt", goes to the engine's axis lookup.
		if (axisName.StartsWith("Tilt")) {
			if (axisName == "Tilt X") return UnityEngine.Input.acceleration.x;
			if (axisName == "Tilt Y") return UnityEngine.Input.acceleration.y;
			if (axisName == "Tilt Z") return UnityEngine.Input.acceleration.z;
		}
		return UnityEngine.Input.GetAxis(axisName);
	}

	public static float GetAxisRaw(string axisName) {
		// Tilt axes have no separate raw reading, so they return the same accelerometer values.
		if (axisName.StartsWith("Tilt")) return GetAxis(axisName);
		return UnityEngine.Input.GetAxisRaw(axisName);
	}

}
