/*
 * Builds small GameObject hierarchies, sets a component's fields, and checks the results of direct
 * calls or of Engine.Step frames. Each case starts with Engine.Reset so no objects carry over.
 * Objects are often created inactive and switched on only after their fields are set, because
 * activation runs the component's own start-up code.
 */
using System.Collections.Generic;
using Crosstales.FB;
using MiniScript.UnityWorkarounds;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The window's helpers, each in a small test scene on the engine stand-in.</summary>
public class WindowTests {
	/// <summary>
	/// Every object gets a RectTransform, so layout code can cast transform to RectTransform.
	/// SetParent keeps local values rather than world position.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true) {
		var g = new GameObject(name, typeof(RectTransform));
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.SetActive(active);
		return g;
	}
	static Camera MainCamera() {
		// The MainCamera tag lets the camera be found as the main camera. ScreenAdjuster switches
		// its ScreenPanZoom on or off.
		var g = new GameObject("Main Camera") { tag = "MainCamera" };
		g.AddComponent<ScreenPanZoom>();
		return g.AddComponent<Camera>();
	}

	[Fact]
	public void ToolbarMenuSizesItselfAndRunsTheClickedItem() {
		Engine.Reset();
		var menuObj = Obj("Menu", null, false);
		var menu = menuObj.AddComponent<ToolbarMenu>();
		var items = Obj("Items", Obj("Viewport", menuObj));
		var proto = Obj("Item", items);
		((RectTransform)proto.transform).sizeDelta = new Vector2(100, 30);
		proto.AddComponent<Image>();
		proto.AddComponent<Button>();
		Obj("Item Text", proto).AddComponent<TextMeshProUGUI>();
		Obj("Shortcut", proto).AddComponent<TextMeshProUGUI>();
		menu.itemPrototype = (RectTransform)proto.transform;
		menu.bottomCap = (RectTransform)Obj("Cap", items).transform;
		menu.bottomCap.sizeDelta = new Vector2(100, 10);
		menu.background = Obj("Background");
		menuObj.SetActive(true);
		// Activation makes the menu hide itself until Present is called.
		Assert.False(menuObj.activeSelf);

		int ran = 0;
		menu.Present(new List<ToolbarMenu.Item> {
			new ToolbarMenu.Item("Open", () => ran++), new ToolbarMenu.Item("-"), new ToolbarMenu.Item("Three", "T") }, 5);
		// The height is three items at 30 plus the 10-high cap, which is 100. The width works out
		// as 5*36*.6+60 = 168.
		var size = ((RectTransform)menuObj.transform).sizeDelta;
		Assert.Equal(100, size.y);
		Assert.Equal(5 * 36 * .6f + 60, size.x, 3);	// "Three" with a shortcut is the widest
		Assert.True(menuObj.activeSelf && menu.background.activeSelf);
		// The "-" item becomes a separator whose button cannot be clicked.
		Assert.False(items.transform.Find("-").GetComponent<Button>().interactable);

		items.transform.Find("Open").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(1, ran);
		Assert.False(menuObj.activeSelf || menu.background.activeSelf);
		Engine.Step();
		// The item clones are destroyed only at the end of the frame, so the count drops after one
		// Step.
		Assert.Equal(2, items.transform.childCount);	// prototype and cap; the clones are gone
	}

	[Fact]
	public void FileDialogsAnswerWithTheQueuedPathOrCancelled() {
		Engine.Reset();
		var answers = new List<(bool, string)>();
		// Each dialog takes one queued path and answers (false, path). Once the queue is empty,
		// the next dialog answers (true, null).
		FileBrowser.queuedPaths.Enqueue("/tmp/a.ms");
		FileDialogs.OpenFilePanel("Open", "/tmp", null, "Open", (c, p) => answers.Add((c, p)));
		FileDialogs.OpenFilePanel("Open", "/tmp", null, "Open", (c, p) => answers.Add((c, p)));
		FileBrowser.queuedPaths.Enqueue("/tmp");
		FileDialogs.OpenFolderPanel("Folder", "/", "Choose", (c, p) => answers.Add((c, p)));
		FileDialogs.OpenFolderPanel("Folder", "/", "Choose", (c, p) => answers.Add((c, p)));
		FileBrowser.queuedPaths.Enqueue("/tmp/b.ms");
		FileDialogs.SaveFilePanel("Save", "", "/tmp", "b", "ms", "Save", (c, p) => answers.Add((c, p)));
		FileDialogs.SaveFilePanel("Save", "", "/tmp", "b", "ms", "Save", (c, p) => answers.Add((c, p)));
		Assert.Equal(new List<(bool, string)> { (false, "/tmp/a.ms"), (true, null), (false, "/tmp"), (true, null),
			(false, "/tmp/b.ms"), (true, null) }, answers);
	}

	[Fact]
	public void ScreenAdjusterScalesToTheScreen() {
		Engine.Reset();
		var cam = MainCamera();
		var mobileCam = Obj("Mobile Cam", Obj("Mobile Support")).AddComponent<Camera>();
		var shellObj = Obj("Shell", null, false);	// (the shell itself is not started)
		shellObj.AddComponent<Shell>().bezel = Obj("Bezel").AddComponent<Image>();
		var adjuster = shellObj.AddComponent<ScreenAdjuster>();
		adjuster.mobileSupportCam = mobileCam;
		adjuster.canvases = new[] { Obj("Canvas").AddComponent<CanvasScaler>() };

		Screen.SetResolution(2048, 1536, false);
		// 2048x1536 is exactly twice 1024x768, so the scale is 2, the camera fills the screen,
		// pan-zoom is off and the mobile camera is hidden.
		adjuster.UpdateLayout();
		Assert.Equal(2, adjuster.canvases[0].scaleFactor);
		Assert.Equal(new Rect(0, 0, 2048, 1536), cam.pixelRect);
		Assert.False(cam.GetComponent<ScreenPanZoom>().enabled);
		Assert.False(mobileCam.gameObject.activeInHierarchy);

		Screen.SetResolution(1500, 1000, false);
		adjuster.UpdateLayout();
		Assert.Equal(1000f / 768, adjuster.canvases[0].scaleFactor, 4);
		// At 1000 high the scale is 1000/768 ≈ 1.302. That makes the view 1333.3 wide, centred at
		// x = 750 - 666.7 ≈ 83.3.
		Assert.Equal(1500 / 2 - 1024 * 1000f / 768 / 2, cam.pixelRect.x, 2);

		Screen.SetResolution(2048, 1129, false);	// 1.47, just under a half-integer, snaps to it
		adjuster.UpdateLayout();
		// Height limits the scale here: 1129/768 ≈ 1.470, below the width ratio 2048/1024 = 2.
		Assert.Equal(1.5f, adjuster.canvases[0].scaleFactor);

		adjuster.mobileSupportCam = null;	// none assigned: the full view, without it
		Screen.SetResolution(1024, 768, false);
		adjuster.UpdateLayout();
		Assert.Equal(1, adjuster.canvases[0].scaleFactor);
	}

	[Fact]
	public void SpeedManagerSlowsDownWhenIdle() {
		Engine.Reset();
		var shell = Obj("Shell", null, false).AddComponent<Shell>();
		var speed = Obj("Speed").AddComponent<SpeedManager>();
		speed.shell = shell;
		speed.mode = SpeedManager.Mode.autoTFR;
		Engine.Step();
		// After the first frame, autoTFR sets a 60 fps target with vSync off.
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0, QualitySettings.vSyncCount);
		// With the last activity 2.1 s ago, the next frame lowers the target to 15.
		shell.lastNonidleTime = Time.time - 2.1f;	// two seconds without activity
		Engine.Step();
		Assert.Equal(15, Application.targetFrameRate);
	}

	[Fact]
	public void ScrollWheelWorkaroundScalesSmallScrolls() {
		Engine.Reset();
		var obj = Obj("Scroller", null, false);
		var scrollRect = obj.AddComponent<ScrollRectFixed>();
		scrollRect.scrollSensitivity = 2;
		var workaround = obj.AddComponent<ScrollWheelWorkaround>();
		workaround.scrollRectsToAdjust = new[] { scrollRect };
		obj.SetActive(true);
		UnityEngine.Input.SetAxis("Mouse ScrollWheel", 0.1f);
		Engine.Step();
		// A 0.1 wheel step gives a scale factor of 10, and the sensitivity of 2 becomes 20.
		Assert.Equal(10, workaround.scaleFactor, 3);
		Assert.Equal(20, scrollRect.scrollSensitivity, 3);
	}

	[Fact]
	public void ReselectorTakesTheSelectionBack() {
		Engine.Reset();
		var events = Obj("EventSystem").AddComponent<EventSystem>();
		var field = Obj("Field").AddComponent<TMP_InputField>();
		var reselector = Obj("Screen").AddComponent<Reselector>();
		// With no allowed others, any other selection is taken back after one frame.
		reselector.allowedOthers = new Selectable[0];
		events.SetSelectedGameObject(Obj("Other"));
		Engine.Step();
		Assert.Same(reselector.gameObject, events.currentSelectedGameObject);
		field.Select();
		Engine.Step();
		Assert.Same(field.gameObject, events.currentSelectedGameObject);	// input fields keep it
	}

	[Fact]
	public void MousePosTestAndFancySpriteTestRunAFrame() {
		Engine.Reset();
		MainCamera();
		var info = Obj("Info").AddComponent<TextMeshProUGUI>();
		var mouseObj = Obj("Mouse", null, false);
		mouseObj.AddComponent<TextMeshProUGUI>();
		mouseObj.AddComponent<MousePosTest>().otherInfoText = info;
		mouseObj.SetActive(true);

		var quad = Obj("Quad");
		quad.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] {
			new Vector3(-.5f, -.5f, 0), new Vector3(.5f, -.5f, 0), new Vector3(-.5f, .5f, 0), new Vector3(.5f, .5f, 0) } };
		var test = Obj("Test").AddComponent<FancySpriteTest>();
		test.mesh1 = quad.AddComponent<MeshRenderer>();
		test.sprite1 = Obj("Sprite 1").AddComponent<MMSprite>();
		test.mesh2 = Obj("Sprite 2").AddComponent<MMSprite>();

		UnityEngine.Input.mousePosition = new Vector3(12, 34, 0);
		// A single frame updates both components. The mouse text shows the x of 12. The quad's
		// top-right vertex moves from .5 to .25 in y. The sprites end up with sort orders 100 and
		// 101.
		Engine.Step();
		Assert.Contains("Screen width: 1024", info.text);
		Assert.Contains("12", mouseObj.GetComponent<TextMeshProUGUI>().text);
		Assert.Equal(.25f, quad.GetComponent<MeshFilter>().sharedMesh.vertices[3].y);
		Assert.Equal((100, 101), (test.sprite1.sortingOrder, test.mesh2.sortingOrder));
	}
}
