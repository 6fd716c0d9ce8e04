using System.IO;
using System.Reflection;
using Miniscript;
using TMPro;
using UnityEngine;
using Xunit;

public class ReviewMediaTests {
	static void Boot() {
		var usr = Path.Combine(Path.GetTempPath(), "review-media-usr");
		Directory.CreateDirectory(usr);
		PlayerPrefs.SetString("/usr path", usr);
		Player.Boot();
	}

	static string State(object o) {
		return o.GetType().GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o).ToString();
	}

	// A finger-driven key at x whose hover area is y 0 to 0.2 and push area y 0 to 0.05.
	static VRKeyboardKey Key(GameObject keyboard, float x, string text, string keyName) {
		var go = new GameObject(keyName);
		go.transform.SetParent(keyboard.transform);
		go.transform.localPosition = new Vector3(x, 0, 0);
		foreach (var part in new[] { "label", "cap" }) new GameObject(part).transform.SetParent(go.transform, false);
		go.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();
		go.transform.GetChild(1).gameObject.AddComponent<MeshRenderer>();
		var key = go.AddComponent<VRKeyboardKey>();
		key.hoverArea = go.AddComponent<BoxCollider>();
		key.hoverArea.center = new Vector3(0, 0.1f, 0); key.hoverArea.size = new Vector3(0.9f, 0.2f, 0.9f);
		key.pushArea = go.AddComponent<BoxCollider>();
		key.pushArea.center = new Vector3(0, 0.025f, 0); key.pushArea.size = new Vector3(0.9f, 0.05f, 0.9f);
		var usage = new VirtualKeyboard.TextAndKey[4];
		for (int i = 0; i < 4; i++) usage[i] = new VirtualKeyboard.TextAndKey { text = text, keyName = keyName };
		key.keyConfig = new VirtualKeyboard.Key { id = keyName, usage = usage };
		return key;
	}

	static void Tap(Transform finger, float x) {
		foreach (var y in new[] { 0.15f, 0.02f, 10f }) { finger.position = new Vector3(x, y, 0); Player.Frames(1); }
	}

	[Fact]
	public void LayoutKeysWithoutNameAndFormerModifierType() {
		// A layout may give a key only a label, and may turn the shift key into a plain key.
		Boot();
		typeof(VirtualKeyboardKey).GetField("keyboard", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var finger = new GameObject("tip").transform;
		new GameObject("refs").AddComponent<GlobalRefs>().fingerTips = new[] { finger };
		var root = new GameObject("keyboard");
		root.SetActive(false);
		var blank = Key(root, 0, "a", "a");
		var shift = Key(root, 2, "", "left shift");
		var kb = root.AddComponent<VirtualKeyboard>();
		root.SetActive(true);
		Player.Frames(1);
		var layout = new ValMap();
		layout["a"] = new ValMap { map = { [new ValString("label")] = new ValString("fn") } };
		layout["left shift"] = new ValMap { map = { [new ValString("text")] = new ValString("z") } };
		kb.ApplyLayout(layout, Object.FindObjectOfType<Shell>());

		finger.position = new Vector3(0, 0.15f, 0); Player.Frames(1);
		finger.position = new Vector3(0, 0.02f, 0); Player.Frames(1);
		Assert.Equal("Pressed", State(blank));		// (stayed Highlighted: Apply threw on the null key name)
		finger.position = new Vector3(0, 10, 0); Player.Frames(1);

		Tap(finger, 2);
		Assert.Equal("Idle", State(shift));				Assert.Equal(0, kb.curUsageIdx);
		Assert.EndsWith("z", Player.Screen());	// (typed nothing: still a modifier, whose check threw)
	}
}
