/*
 * Feeds keyboard, axis, mouse, external-keyboard and VR finger input to the booted player, and
 * checks what scripts and Input report. The VR tests build keys and push buttons by hand. Finger
 * makes a fingertip and registers it in a GlobalRefs, Areas gives each object hover and push
 * colliders, and Move places the finger and runs one frame so the components update. State then
 * reads their private state field by reflection. LayoutGroupCentresChildren calls LayoutGroup3D's
 * private Adjust directly instead of waiting for a frame.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Miniscript;
using TMPro;
using UnityEngine;
using Xunit;

public class InputTests {
	static void Boot() {
		// Usr must run before Boot, since it sets the "/usr path" preference that the boot reads.
		Script.Usr("input");
		Player.Boot();
	}

	[Fact]
	public void KeyTypedWhileProgramLoops() {
		Boot();
		// The program loops on yield until a key arrives. The "x" after its newline is then typed
		// while it loops. key.clear empties the buffer, so available prints as 0.
		var screen = Player.Run("while not key.available; yield; end while; print \"K\" + key.get; key.clear; print \"C\" + key.available\nx\n");
		Assert.Contains("Kx", screen);
		Assert.Contains("C0", screen);
	}

	[Fact]
	public void TypedKeyReadsAsHeld() {
		Boot();
		// A key typed to the running program ("a") is expected to read as held through
		// key.pressed, which ends the loop.
		Assert.Contains("got a", Player.Run("while not key.pressed(\"a\"); yield; end while; print \"got\" + \" a\"\na\n", 3));
	}

	[Fact]
	public void PressedTakesEveryKeyName() {
		Boot();
		// Every name in key.keyNames must be taken without error, or the print after the loop
		// would not be reached. A name that is not a key gives an "is unknown" error instead.
		Assert.Contains("all taken", Player.Run("for n in key.keyNames; key.pressed n; end for; print \"all\" + \" taken\"\n"));
		Assert.Contains("is unknown", Player.Run("key.pressed \"nosuch\"\n"));
	}

	[Fact]
	public void KeyStateAxisAndMouse() {
		Boot();
		// The state is set on UnityEngine.Input, and two frames run before the script reads it.
		UnityEngine.Input.SetKey(KeyCode.RightShift, true);
		UnityEngine.Input.SetAxis("Horizontal", 0.5f);
		UnityEngine.Input.SetMouseButton(0, true);
		UnityEngine.Input.mousePosition = new Vector3(512, 384, 0);
		Player.Frames(2);
		var screen = Player.Run("print \"P\" + key.pressed(\"right shift\") + key.pressed(\"up\") + (key.keyNames.indexOf(\"left shift\") != null) + \" \" + key.axis(\"Horizontal\") + \" \" + mouse.button + mouse.button(1) + \" \" + mouse.x + \",\" + mouse.y\n");
		// Expected values: right shift held 1, up not held 0, and left shift among the names 1.
		// The axis reads 0.5, mouse button 0 reads 1 and button 1 reads 0, and the mouse at
		// 512,384 is expected to read as 480,320 in the script.
		Assert.Contains("P101 0.5 10 480,320", screen);
	}

	[Fact]
	public void ExternalKeyboardKeysReachInput() {
		Engine.Reset();
		var bt = new GameObject("bt").AddComponent<BluetoothSupport>();
		bt.DidBeginPress(KeyCode.B);
		// A press shows at once as held, as down this frame, under its name, and in anyKey.
		Assert.True(Input.GetKey(KeyCode.B) && Input.GetKeyDown(KeyCode.B) && Input.GetKey("b") && Input.anyKey);
		bt.DidBeginPress(KeyCode.LeftControl);
		Assert.True(Input.GetKey("left control") && Input.GetKey("LeftControl"));	// names of Input's own, not the engine's
		bt.DidCancelPress(KeyCode.LeftControl);
		// After one step the B press is no longer "down" but is still held, and left control was
		// let go before it.
		Engine.Step();
		Assert.False(Input.GetKeyDown(KeyCode.B));
		Assert.True(Input.GetKey(KeyCode.B));
		bt.DidCancelPress(KeyCode.B);
		// Letting go shows as up, and with no key left held anyKey turns false.
		Assert.True(Input.GetKeyUp(KeyCode.B));
		Assert.False(Input.GetKey(KeyCode.B) || Input.anyKey);
	}

	[Fact]
	public void KeyNamesOfKeypadAndUnknownKeys() {
		// Keypad keys go by bracketed names. KeypadEnter shares the name "enter". An unknown name
		// gives KeyCode.None, and an unknown code gives an empty name.
		Assert.Equal(KeyCode.Keypad5, Input.KeyCodeFromName("[5]"));
		Assert.Equal(KeyCode.KeypadPlus, Input.KeyCodeFromName("[+]"));
		Assert.Equal("[+]", Input.KeyNameFromCode(KeyCode.KeypadPlus));
		Assert.Equal("enter", Input.KeyNameFromCode(KeyCode.KeypadEnter));
		Assert.Equal(KeyCode.None, Input.KeyCodeFromName("no such key"));
		Assert.Equal("", Input.KeyNameFromCode((KeyCode)12345));
	}

	// A fingertip (under a VRController) that the keys and buttons follow.
	static Transform Finger() {
		var hand = new GameObject("hand");
		hand.AddComponent<VRController>();
		var tip = new GameObject("tip").transform;
		tip.SetParent(hand.transform);
		// The tip starts at height 10, above every hover area.
		tip.position = new Vector3(0, 10, 0);
		new GameObject("refs").AddComponent<GlobalRefs>().fingerTips = new[] { tip };
		return tip;
	}

	// Gives go a visual and the areas that a finger hovers in (y 0 to 0.2) and pushes in (y 0 to 0.05).
	static (BoxCollider hover, BoxCollider push) Areas(GameObject go) {
		Child(go, "cap").AddComponent<MeshRenderer>();
		var hover = Child(go, "hover").AddComponent<BoxCollider>();
		// The boxes are 0.9 wide in x and z, so a finger at x 2 is outside a key at x 0, and two
		// keys 2 apart never share a finger position.
		hover.center = new Vector3(0, 0.1f, 0); hover.size = new Vector3(0.9f, 0.2f, 0.9f);
		var push = Child(go, "push").AddComponent<BoxCollider>();
		push.center = new Vector3(0, 0.025f, 0); push.size = new Vector3(0.9f, 0.05f, 0.9f);
		return (hover, push);
	}

	static GameObject Child(GameObject parent, string name, float x = 0) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		go.transform.localPosition = new Vector3(x, 0, 0);
		return go;
	}

	static VRKeyboardKey Key(GameObject keyboard, float x, string id, string text, string shifted, string keyName) {
		var go = Child(keyboard, id, x);
		Child(go, "label").AddComponent<TextMeshProUGUI>();
		var (hover, push) = Areas(go);
		var key = go.AddComponent<VRKeyboardKey>();
		key.hoverArea = hover; key.pushArea = push;
		var usage = new VirtualKeyboard.TextAndKey[4];
		// Usages 0 and 2 carry the plain text and usages 1 and 3 the shifted text, all under one
		// keyName, so curUsageIdx 1 is the shifted state.
		for (int i = 0; i < 4; i++) usage[i] = new VirtualKeyboard.TextAndKey { text = i % 2 == 0 ? text : shifted, keyName = keyName };
		key.keyConfig = new VirtualKeyboard.Key { id = id, usage = usage };
		return key;
	}

	static string State(object o) {
		// Reads the private instance field "state" and answers its ToString, the text compared
		// with "Highlighted" or "Pressed".
		return o.GetType().GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o).ToString();
	}

	// Moves the finger to x at height y (0.15 hovers, 0.02 pushes, 10 is away) and runs a frame.
	static void Move(Transform finger, float x, float y) {
		finger.position = new Vector3(x, y, 0);
		Player.Frames(1);
	}

	[Fact]
	public void OnScreenKeyboardTypesShiftsAndTakesLayouts() {
		Boot();
		// Sets VirtualKeyboardKey's private static keyboard field to null, since static fields
		// outlive a test in the same process.
		typeof(VirtualKeyboardKey).GetField("keyboard", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var finger = Finger();
		var root = new GameObject("keyboard");
		// Keeping the root inactive holds back the components' start until all of them are added.
		root.SetActive(false);
		var a = Key(root, 0, "a", "a", "A", "a");
		var shift = Key(root, 2, "shift", "", "", "left shift");
		var kb = root.AddComponent<VirtualKeyboard>();	// (started after its keys, which then know their modifiers)
		root.SetActive(true);
		Player.Frames(1);

		// Hovering highlights the key, and pushing makes it pressed, both on the keyboard and in
		// Input under the key's name.
		Move(finger, 0, 0.15f);
		Assert.Equal("Highlighted", State(a));
		Move(finger, 0, 0.02f);
		Assert.Equal("Pressed", State(a));
		Assert.True(kb.IsPressedByName("a") && Input.GetKey("a"));
		Move(finger, 0, 10);
		Assert.False(kb.IsPressedByName("a"));

		// a tapped shift holds for the next key, then lets go
		Move(finger, 2, 0.15f); Move(finger, 2, 0.02f); Move(finger, 2, 10);
		// The tapped shift only switched the usage to the shifted one. The next key, a, then types
		// "A" and sets the usage back to 0, so the screen ends with "aA" after the earlier plain
		// "a".
		Assert.Equal(1, kb.curUsageIdx);
		Move(finger, 0, 0.15f); Move(finger, 0, 0.02f); Move(finger, 0, 10);
		Assert.Equal(0, kb.curUsageIdx);
		Assert.EndsWith("aA", Player.Screen());

		// a shift held past half a second lets go when the finger leaves
		Move(finger, 2, 0.15f); Move(finger, 2, 0.02f);
		// 600 ms is past the half second, so lifting the finger back to hover height lets shift go
		// and leaves the key highlighted.
		Thread.Sleep(600);
		Move(finger, 2, 0.15f);
		Assert.Equal(0, kb.curUsageIdx);
		Assert.Equal("Highlighted", State(shift));

		var defs = new ValList();
		// Five definitions are one more than a key's four usages. The label "Q" is still applied,
		// and a warning is printed on the screen.
		for (int i = 0; i < 5; i++) defs.values.Add(new ValMap { map = { [new ValString("text")] = new ValString("q"), [new ValString("label")] = new ValString("Q") } });
		var layout = new ValMap();
		layout["a"] = defs;
		kb.ApplyLayout(layout, Object.FindObjectOfType<Shell>());
		Assert.Equal("Q", a.GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.Contains("more than 4 key definitions found for key a", Player.Screen());

		// a layout may leave a key only a label, and may turn the shift key into a plain key
		layout = new ValMap();
		// Here a is given only a label and shift a text of "z". Pressing a still reaches Pressed,
		// but no text appears between "aA" and "z", and shift now types instead of raising
		// curUsageIdx.
		layout["a"] = new ValMap { map = { [new ValString("label")] = new ValString("fn") } };
		layout["shift"] = new ValMap { map = { [new ValString("text")] = new ValString("z") } };
		kb.ApplyLayout(layout, Object.FindObjectOfType<Shell>());
		// The finger leaves shift's area first, where the previous step left it hovering.
		Move(finger, 2, 10);
		Move(finger, 0, 0.15f); Move(finger, 0, 0.02f);
		Assert.Equal("Pressed", State(a));
		Move(finger, 0, 10);
		Move(finger, 2, 0.15f); Move(finger, 2, 0.02f); Move(finger, 2, 10);
		Assert.Equal(0, kb.curUsageIdx);
		Assert.Contains("]aAz", Player.Screen());
	}

	[Fact]
	public void PushButtonFollowsFinger() {
		Boot();
		var finger = Finger();
		var go = new GameObject("button");
		go.SetActive(false);
		var (hover, push) = Areas(go);
		var button = go.AddComponent<VRPushButton>();
		button.hoverArea = hover; button.pushArea = push;
		go.SetActive(true);
		Player.Frames(1);
		Move(finger, 0, 0.15f);
		Assert.Equal("Highlighted", State(button));
		Move(finger, 0, 0.02f);
		Assert.Equal("Pressed", State(button));
		// Pressing moves the visual, the cap's MeshRenderer, down to a local y of -0.01.
		Assert.Equal(-0.01f, go.GetComponentInChildren<MeshRenderer>().transform.localPosition.y, 4);
		finger.GetComponentInParent<VRController>().BuzzHaptics();	// no device: nothing happens
	}

	[Fact]
	public void LayoutGroupCentresChildren() {
		Engine.Reset();
		var group = new GameObject("group");
		var layout = group.AddComponent<LayoutGroup3D>();
		var off = Child(group, "off");	// inactive: no width and no gap
		off.AddComponent<BoxCollider>();
		off.SetActive(false);
		Child(group, "one").AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
		var two = Child(group, "two");
		two.AddComponent<BoxCollider>();
		two.transform.localScale = new Vector3(2, 1, 1);	// 2 wide through its scale
		typeof(LayoutGroup3D).GetMethod("Adjust", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(layout, null);
		// Box sizes are 1 for "one" and 1 × scale 2 for "two", with the inactive child skipped.
		// The centres -1.05 and 0.55 fit a gap of 0.1, a total of 3.1 centred on 0: one spans
		// -1.55 to -0.55, two spans -0.45 to 1.55.
		Assert.Equal(-1.05f, group.transform.GetChild(1).localPosition.x, 4);
		Assert.Equal(0.55f, group.transform.GetChild(2).localPosition.x, 4);
	}
}
