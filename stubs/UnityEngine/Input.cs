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

	public static Vector3 mousePosition { get; set; }
	public static Vector3 acceleration { get; set; }
	public static Vector2 mouseScrollDelta { get; set; }
	public static bool mousePresent => true;
	public static bool touchSupported => false;
	public static int touchCount => 0;
	public static string inputString { get; set; } = "";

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
		mousePosition = acceleration = Vector3.zero; mouseScrollDelta = Vector2.zero; inputString = "";
	}

	public static bool GetKey(KeyCode key) => held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetKeyUp(KeyCode key) => up.Contains(key);
	public static bool GetKey(string name) => GetKey(Code(name));
	public static bool GetKeyDown(string name) => GetKeyDown(Code(name));
	public static bool GetKeyUp(string name) => GetKeyUp(Code(name));
	public static bool anyKey => held.Count > 0;
	public static bool anyKeyDown => down.Count > 0;
	public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
	public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

	/// <summary>A set value, else Horizontal/Vertical from the arrow and WASD keys, else 0.</summary>
	public static float GetAxisRaw(string axisName) {
		if (axes.TryGetValue(axisName, out var v)) return v;
		if (axisName == "Horizontal") return Dir(KeyCode.RightArrow, KeyCode.D) - Dir(KeyCode.LeftArrow, KeyCode.A);
		if (axisName == "Vertical") return Dir(KeyCode.UpArrow, KeyCode.W) - Dir(KeyCode.DownArrow, KeyCode.S);
		if (axisName == "Mouse ScrollWheel") return mouseScrollDelta.y;
		return 0;
	}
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
				else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) names["[" + (v - 256) + "]"] = k;
				else if (k >= KeyCode.F1 && k <= KeyCode.F15) names["f" + (v - 281)] = k;
				else if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) names["mouse " + (v - 323)] = k;
				else if (k >= KeyCode.JoystickButton0 && k <= KeyCode.JoystickButton19) names["joystick button " + (v - 330)] = k;
				else if (k >= KeyCode.Joystick1Button0) names["joystick " + ((v - 330) / 20) + " button " + ((v - 330) % 20)] = k;
			}
			string[] words = { "backspace", "delete", "tab", "clear", "return", "pause", "escape", "space", "[.]", "[/]", "[*]", "[-]", "[+]",
				"enter", "equals", "up", "down", "right", "left", "insert", "home", "end", "page up", "page down", "numlock", "caps lock",
				"scroll lock", "right shift", "left shift", "right ctrl", "left ctrl", "right alt", "left alt", "right cmd", "left cmd",
				"left super", "right super", "alt gr", "help", "print", "sys req", "break", "menu" };
			KeyCode[] codes = { KeyCode.Backspace, KeyCode.Delete, KeyCode.Tab, KeyCode.Clear, KeyCode.Return, KeyCode.Pause, KeyCode.Escape,
				KeyCode.Space, KeyCode.KeypadPeriod, KeyCode.KeypadDivide, KeyCode.KeypadMultiply, KeyCode.KeypadMinus, KeyCode.KeypadPlus,
				KeyCode.KeypadEnter, KeyCode.KeypadEquals, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow,
				KeyCode.Insert, KeyCode.Home, KeyCode.End, KeyCode.PageUp, KeyCode.PageDown, KeyCode.Numlock, KeyCode.CapsLock,
				KeyCode.ScrollLock, KeyCode.RightShift, KeyCode.LeftShift, KeyCode.RightControl, KeyCode.LeftControl, KeyCode.RightAlt,
				KeyCode.LeftAlt, KeyCode.RightCommand, KeyCode.LeftCommand, KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.AltGr,
				KeyCode.Help, KeyCode.Print, KeyCode.SysReq, KeyCode.Break, KeyCode.Menu };
			for (int i = 0; i < words.Length; i++) names[words[i]] = codes[i];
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
	Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
	Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19,
	Joystick3Button0 = 390, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4, Joystick3Button5, Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9, Joystick3Button10, Joystick3Button11, Joystick3Button12, Joystick3Button13, Joystick3Button14, Joystick3Button15, Joystick3Button16, Joystick3Button17, Joystick3Button18, Joystick3Button19,
	Joystick4Button0 = 410, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4, Joystick4Button5, Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9, Joystick4Button10, Joystick4Button11, Joystick4Button12, Joystick4Button13, Joystick4Button14, Joystick4Button15, Joystick4Button16, Joystick4Button17, Joystick4Button18, Joystick4Button19,
	Joystick5Button0 = 430, Joystick5Button1, Joystick5Button2, Joystick5Button3, Joystick5Button4, Joystick5Button5, Joystick5Button6, Joystick5Button7, Joystick5Button8, Joystick5Button9, Joystick5Button10, Joystick5Button11, Joystick5Button12, Joystick5Button13, Joystick5Button14, Joystick5Button15, Joystick5Button16, Joystick5Button17, Joystick5Button18, Joystick5Button19,
	Joystick6Button0 = 450, Joystick6Button1, Joystick6Button2, Joystick6Button3, Joystick6Button4, Joystick6Button5, Joystick6Button6, Joystick6Button7, Joystick6Button8, Joystick6Button9, Joystick6Button10, Joystick6Button11, Joystick6Button12, Joystick6Button13, Joystick6Button14, Joystick6Button15, Joystick6Button16, Joystick6Button17, Joystick6Button18, Joystick6Button19,
	Joystick7Button0 = 470, Joystick7Button1, Joystick7Button2, Joystick7Button3, Joystick7Button4, Joystick7Button5, Joystick7Button6, Joystick7Button7, Joystick7Button8, Joystick7Button9, Joystick7Button10, Joystick7Button11, Joystick7Button12, Joystick7Button13, Joystick7Button14, Joystick7Button15, Joystick7Button16, Joystick7Button17, Joystick7Button18, Joystick7Button19,
	Joystick8Button0 = 490, Joystick8Button1, Joystick8Button2, Joystick8Button3, Joystick8Button4, Joystick8Button5, Joystick8Button6, Joystick8Button7, Joystick8Button8, Joystick8Button9, Joystick8Button10, Joystick8Button11, Joystick8Button12, Joystick8Button13, Joystick8Button14, Joystick8Button15, Joystick8Button16, Joystick8Button17, Joystick8Button18, Joystick8Button19,
}

public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

[Flags]
public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

/// <summary>A GUI event; Event.current is set while OnGUI handles it.</summary>
public sealed class Event {
	public static Event current { get; set; }
	public EventType type { get; set; }
	public KeyCode keyCode { get; set; }
	public char character { get; set; }
	public EventModifiers modifiers { get; set; }
	public Vector2 mousePosition { get; set; }
	public bool shift { get => Has(EventModifiers.Shift); set => Set(EventModifiers.Shift, value); }
	public bool control { get => Has(EventModifiers.Control); set => Set(EventModifiers.Control, value); }
	public bool alt { get => Has(EventModifiers.Alt); set => Set(EventModifiers.Alt, value); }
	public bool command { get => Has(EventModifiers.Command); set => Set(EventModifiers.Command, value); }
	public bool functionKey => Has(EventModifiers.FunctionKey);
	public bool numeric => Has(EventModifiers.Numeric);
	public bool capsLock => Has(EventModifiers.CapsLock);
	public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
	public bool isMouse => type <= EventType.MouseDrag;
	bool Has(EventModifiers m) => (modifiers & m) != 0;
	void Set(EventModifiers m, bool on) { modifiers = on ? modifiers | m : modifiers & ~m; }
	public void Use() { type = EventType.Used; }
	public override string ToString() => "Event:" + type + " Character:" + (int)character + " Modifiers:" + modifiers + " KeyCode:" + keyCode;
}

public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

public class Cursor {
	public static bool visible { get; set; } = true;
	public static CursorLockMode lockState { get; set; }
}
}
