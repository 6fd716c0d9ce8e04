// Stand-in for the game engine's input: key and mouse state set by the host, KeyCode, Event, Cursor.
using System;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>Key, mouse, axis and tilt state. The host sets it; Down/Up edges show for the frame after a change.</summary>
public class Input {
	static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pendDown = new HashSet<KeyCode>(), pendUp = new HashSet<KeyCode>();
	static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
	static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
	static Dictionary<string, KeyCode> names;
	const string Words = "backspace:8,delete:127,tab:9,clear:12,return:13,pause:19,escape:27,space:32,[.]:266,[/]:267,[*]:268,[-]:269,"
		+ "[+]:270,enter:271,equals:272,up:273,down:274,right:275,left:276,insert:277,home:278,end:279,page up:280,page down:281,"
		+ "numlock:300,caps lock:301,scroll lock:302,right shift:303,left shift:304,right ctrl:305,left ctrl:306,right alt:307,"
		+ "left alt:308,right cmd:309,left cmd:310,left super:311,right super:312,alt gr:313,help:315,print:316,sys req:317,break:318,menu:319";

	public static Vector3 mousePosition { get; set; }
	public static Vector3 acceleration { get; set; }

	public static void SetKey(KeyCode k, bool isDown) {
		if (isDown == held.Contains(k)) return;
		if (isDown) { held.Add(k); pendDown.Add(k); } else { held.Remove(k); pendUp.Add(k); }
	}
	public static void SetMouseButton(int button, bool isDown) => SetKey(KeyCode.Mouse0 + button, isDown);
	public static void SetAxis(string name, float value) { axes[name] = value; }

	internal static void NextFrame() {
		down = new HashSet<KeyCode>(pendDown); up = new HashSet<KeyCode>(pendUp);
		pendDown.Clear(); pendUp.Clear();
	}
	internal static void Reset() {
		held.Clear(); pendDown.Clear(); pendUp.Clear(); down.Clear(); up.Clear(); axes.Clear();
		mousePosition = acceleration = Vector3.zero;
	}

	public static bool GetKey(KeyCode key) => held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);
	public static bool GetKey(string name) => GetKey(Code(name));
	public static bool GetKeyDown(string name) => GetKeyDown(Code(name));
	public static bool GetKeyUp(string name) => GetKeyUp(Code(name));
	public static bool anyKey => held.Count > 0;
	public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

	/// <summary>A set value, else Horizontal/Vertical from the arrow and WASD keys, else 0.</summary>
	public static float GetAxisRaw(string axisName) {
		if (axes.TryGetValue(axisName, out var v)) return v;
		if (axisName == "Horizontal") return Dir(KeyCode.RightArrow, KeyCode.D) - Dir(KeyCode.LeftArrow, KeyCode.A);
		if (axisName == "Vertical") return Dir(KeyCode.UpArrow, KeyCode.W) - Dir(KeyCode.DownArrow, KeyCode.S);
		return 0;
	}
	/// <summary>
	/// Returns the raw value with no smoothing. The engine's GetAxis eases keyboard-driven axes
	/// toward their target over several frames, so here a held key reads the full 1 or -1 on the
	/// first frame.
	/// </summary>
	public static float GetAxis(string axisName) => GetAxisRaw(axisName);
	static float Dir(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

	/// <summary>The engine's key names ("a", "1", "[1]", "left shift", "up", "f1", "[+]", ";" ...).
	/// An unknown name throws ArgumentException, as the engine does.</summary>
	static KeyCode Code(string name) {
		if (names == null) {
			names = new Dictionary<string, KeyCode>();
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) {
				int v = (int)k;
				if (v > 32 && v < 127) names[((char)v).ToString()] = k;
				else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) names["[" + (k - KeyCode.Keypad0) + "]"] = k;
				else if (k >= KeyCode.F1 && k <= KeyCode.F15) names["f" + (k - KeyCode.F1 + 1)] = k;
				else if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) names["mouse " + (k - KeyCode.Mouse0)] = k;
				else if (k >= KeyCode.JoystickButton0) names["joystick button " + (k - KeyCode.JoystickButton0)] = k;
			}
			foreach (var w in Words.Split(',')) names[w.Substring(0, w.IndexOf(':'))] = (KeyCode)int.Parse(w.Substring(w.IndexOf(':') + 1));
		}
		if (name != null && names.TryGetValue(name, out var code)) return code;
		throw new ArgumentException("Input Key named: " + name + " is unknown");
	}
}

public enum KeyCode {
	None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
	Exclaim = 33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
	Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
	Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
	LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
	A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
	LeftCurlyBracket = 123, Pipe, RightCurlyBracket, Tilde, Delete,
	Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
	UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
	F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
	Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr,
	Help = 315, Print, SysReq, Break, Menu,
	Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
}

public enum EventType { KeyDown = 4 }

public enum EventModifiers { None = 0, Control = 2 }

/// <summary>A GUI event; Event.current is set while OnGUI handles it.</summary>
public sealed class Event {
	public static Event current { get; set; }
	public EventType type { get; set; }
	public KeyCode keyCode { get; set; }
	public char character { get; set; }
	public EventModifiers modifiers { get; set; }
	public Vector2 mousePosition { get; set; }
	public bool control => (modifiers & EventModifiers.Control) != 0;
}

public enum CursorLockMode { None = 0 }

public class Cursor {
	public static bool visible { get; set; } = true;
	public static CursorLockMode lockState { get; set; }
}
}
