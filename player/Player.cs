using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Miniscript;

/// <summary>
/// The start: builds the scene in code (what the engine would load from the main scene), runs
/// the frame loop, types standard input into the console and prints the text display to
/// standard output.  The tests boot the program through Boot, Run, Frames and Screen.
/// </summary>
public static class Player {
	static string pending = "";		// input not yet typed
	static bool inputEnded;			// no more input will come
	static bool typed;				// something was typed since the screen was last printed
	static double lastTypeTime;
	static Dictionary<KeyCode, double> held = new Dictionary<KeyCode, double>();	// typed keys: until when each reads as held
	static Stopwatch clock = Stopwatch.StartNew();

	static StringBuilder incoming = new StringBuilder();	// from the standard input reader
	static bool incomingEnded;

	public static void Main(string[] args) {
		var reader = new Thread(() => {
			string line;	// a line at a time: Enter ends a line in a terminal, as '\n' and "\r\n" do piped
			while ((line = System.Console.In.ReadLine()) != null) {
				lock (incoming) incoming.Append(line).Append('\n');
			}
			lock (incoming) incomingEnded = true;
		});
		reader.IsBackground = true;
		reader.Start();
		System.Console.CancelKeyPress += (sender, e) => {	// the terminal's control-C is the control-C key
			e.Cancel = true;
			lock (incoming) incoming.Append('\x03');
		};
		Boot(args);
		string shown = null, last = null;	// the screen last printed, and as last seen
		double changed = 0;					// when the screen last changed
		while (true) {
			lock (incoming) {
				pending += incoming.ToString();
				incoming.Clear();
				inputEnded = incomingEnded;
			}
			TypeNext();
			StepPaced();
			string screen = Screen();
			if (screen != last) { last = screen; changed = clock.Elapsed.TotalSeconds; }
			bool waiting = WaitingForCommand(), done = inputEnded && pending.Length == 0;
			// At the prompt, the screen shows once the typed lines are done; while a program runs,
			// once it asks for input or stays unchanged for a moment.
			bool show = waiting ? (typed && pending.Length == 0) || done
				: pending.Length == 0 && (console.InputInProgress() || clock.Elapsed.TotalSeconds - changed > 0.5);
			if (show && screen != shown) {
				System.Console.WriteLine(screen);
				shown = screen;
				typed = false;
			}
			if (waiting && done) break;
		}
	}

	/// <summary>
	/// Starts the program afresh with the given command-line arguments, and runs frames until
	/// the shell shows its prompt.
	/// </summary>
	public static void Boot(params string[] args) {
		// Shell reads its arguments from Environment.GetCommandLineArgs; give it these.
		var all = new string[args.Length + 1];
		all[0] = Environment.GetCommandLineArgs()[0];
		args.CopyTo(all, 1);
		typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static)
			.SetValue(null, all);
		pending = "";
		typed = false;
		held.Clear();
		Engine.Reset();
		Engine.sceneBuilder = BuildScene;
		BuildScene();
		double end = clock.Elapsed.TotalSeconds + 10;
		while (!WaitingForCommand() && clock.Elapsed.TotalSeconds < end) Engine.Step();
	}

	/// <summary>
	/// Types input as standard input would, and runs frames until it is all typed and the shell
	/// waits for a command again (or maxSeconds pass); returns the screen.
	/// </summary>
	public static string Run(string input, double maxSeconds = 10) {
		pending += input;
		inputEnded = true;
		double end = clock.Elapsed.TotalSeconds + maxSeconds;
		do {
			TypeNext();
			Engine.Step();
		} while (!(pending.Length == 0 && WaitingForCommand()) && clock.Elapsed.TotalSeconds < end);
		return Screen();
	}

	public static void Frames(int n = 1) {
		for (int i = 0; i < n; i++) Engine.Step();
	}

	/// <summary>
	/// The rows of the text display that the console shows, top first, with trailing blanks
	/// (and trailing empty rows) dropped.
	/// </summary>
	public static string Screen() {
		var display = console == null ? null : console.display;
		if (display == null) return "";
		var lines = new List<string>();
		for (int row = display.rows - 1; row >= 0; row--) lines.Add(display.GetRowText(row).TrimEnd());
		while (lines.Count > 0 && lines[lines.Count - 1] == "") lines.RemoveAt(lines.Count - 1);
		return string.Join("\n", lines);
	}

	static Console console {
		get { return Shell.instance == null ? null : Shell.instance.console; }
	}

	// The shell waits for a command when the console takes a line for the command line (for
	// input() the shell clears autocompCallback).
	static bool WaitingForCommand() {
		var c = console;
		return c != null && c.InputInProgress() && c.autocompCallback != null;
	}

	/// <summary>
	/// Types the next line of pending input (with its newline) if the console asks for input,
	/// or if a program has run on without asking since a short pause; a control-C goes at once.
	/// A typed key reads as held for a moment.
	/// </summary>
	static void TypeNext() {
		double now = clock.Elapsed.TotalSeconds;
		foreach (var k in new List<KeyCode>(held.Keys)) {
			if (held[k] < now) { held.Remove(k); UnityEngine.Input.SetKey(k, false); }
		}
		if (pending.Length == 0) return;
		string unit;
		if (pending[0] == '\x03') {
			unit = "\x03";
		} else {
			bool asked = console != null && console.InputInProgress();
			if (!asked && now - lastTypeTime < 0.5) return;
			int end = pending.IndexOfAny(new[] { '\n', '\x03' });
			if (end < 0) end = pending.Length;
			else if (pending[end] == '\n') end++;
			unit = pending.Substring(0, end);
		}
		pending = pending.Substring(unit.Length);
		foreach (char c in unit) {
			KeyCode k = c == '\n' ? KeyCode.Return : c == '\x03' ? (KeyCode)'c'
				: c < 128 ? (KeyCode)char.ToLowerInvariant(c) : KeyCode.None;
			Engine.QueueEvent(new Event { type = EventType.KeyDown, keyCode = k, character = c });
			if (k != KeyCode.None) { UnityEngine.Input.SetKey(k, true); held[k] = now + 0.2; }
		}
		lastTypeTime = now;
		typed = true;
	}

	/// <summary>
	/// Runs one frame, then waits out the rest of the frame time that SpeedManager asks for.
	/// </summary>
	static void StepPaced() {
		double start = clock.Elapsed.TotalSeconds;
		Engine.Step();
		double frame = Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate
			: QualitySettings.vSyncCount / 60.0;
		double rest = frame - (clock.Elapsed.TotalSeconds - start);
		if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
	}

	//------------------------------------------------------------
	// The scene

	static GameObject Child(string name, Transform parent, bool rect = false) {
		var obj = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		obj.transform.SetParent(parent);
		return obj;
	}

	static ScreenFont Font(GameObject holder, int charWidth, int charHeight) {
		var font = holder.AddComponent<ScreenFont>();
		font.fontTexture = new Texture2D(charWidth * 16, charHeight * 16);	// (blank placeholder art)
		return font;
	}

	/// <summary>
	/// Builds the main scene under an inactive root, wires it, then activates it.
	/// </summary>
	static void BuildScene() {
		var root = new GameObject("Main Scene");
		root.SetActive(false);
		var top = root.transform;

		// Cameras: the main one, and the mobile support camera (inactive on the desktop).
		var cam = Child("Main Camera", top);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<ScreenPanZoom>();
		var mobile = Child("Mobile Support", top);
		mobile.SetActive(false);
		var mobileCam = Child("Mobile Camera", mobile.transform).AddComponent<Camera>();

		// The computer: shell, API, console, disks, sound and screen/speed managers.
		var computer = Child("Computer", top);
		var shell = computer.AddComponent<Shell>();
		var api = computer.AddComponent<MiniMicroAPI>();
		var console = computer.AddComponent<Console>();
		computer.AddComponent<DiskManager>();
		var sound = computer.AddComponent<SoundSupport>();
		var adjuster = computer.AddComponent<ScreenAdjuster>();
		var speed = computer.AddComponent<SpeedManager>();
		var sysDisk = computer.AddComponent<RealFileDisk>();

		// Displays: the layer prototype at the screen's lower-left corner (inside the bezel),
		// and one display prototype per mode, kept under an inactive holder.
		var displays = Child("Displays", computer.transform);
		var dm = displays.AddComponent<DisplayManager>();
		dm.layerPrototype = Child("Layer", displays.transform).transform;
		dm.layerPrototype.localPosition = new Vector3(0.32f, 0.64f, 0);
		var protos = Child("Prototypes", displays.transform).transform;
		protos.gameObject.SetActive(false);
		dm.prototypes = new DisplayBase[6];
		var obj = Child("Solid Color Display", protos);
		obj.AddComponent<SpriteRenderer>().color = Color.black;	// (SolidColorDisplay's class default)
		dm.prototypes[(int)DisplayManager.Mode.SolidColor] = obj.AddComponent<SolidColorDisplay>();
		dm.prototypes[(int)DisplayManager.Mode.Text] = Child("Text Display", protos).AddComponent<TextDisplay>();
		obj = Child("Pixel Display", protos);
		obj.AddComponent<PixSurf.PixelSurface>();
		var pixel = obj.AddComponent<PixelDisplay>();
		var fonts = Child("Fonts", top);
		pixel.smallFont = Font(fonts, 8, 8);
		pixel.mediumFont = Font(fonts, 10, 14);
		pixel.normalFont = Font(fonts, 14, 20);
		pixel.largeFont = Font(fonts, 20, 28);
		dm.prototypes[(int)DisplayManager.Mode.Pixel] = pixel;
		obj = Child("Tile Display", protos);
		obj.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Sprites/Default"));
		obj.AddComponent<MeshFilter>();
		dm.prototypes[(int)DisplayManager.Mode.Tile] = obj.AddComponent<TileDisplay>();
		var spriteProto = Child("Sprite", protos);
		spriteProto.AddComponent<SpriteRenderer>();
		spriteProto.AddComponent<MMSprite>();
		var sprites = Child("Sprite Display", protos).AddComponent<SpriteDisplay>();
		sprites.spritePrototype = spriteProto;
		dm.prototypes[(int)DisplayManager.Mode.Sprite] = sprites;

		// The bezel and its lights, logo and loading indicator, and the code editor.
		var canvas = Child("Canvas", top, true);
		canvas.AddComponent<Canvas>();
		adjuster.canvases = new[] { canvas.AddComponent<CanvasScaler>() };
		shell.bezel = Child("Bezel", canvas.transform, true).AddComponent<Image>();
		shell.logoSticker = Child("Logo", canvas.transform, true).AddComponent<Image>();
		shell.disk1Light = Child("Disk 1 Light", canvas.transform, true).AddComponent<Image>();
		shell.disk2Light = Child("Disk 2 Light", canvas.transform, true).AddComponent<Image>();
		shell.loadingIndicator = Child("Loading Indicator", canvas.transform, true).AddComponent<Image>();
		shell.codeEditorContainer = Child("Code Editor", canvas.transform, true);
		shell.codeEditorContainer.SetActive(false);
		var editor = Child("Editor", shell.codeEditorContainer.transform, true);
		editor.AddComponent<CodeEditor>();
		editor.AddComponent<EditorCustomColorizer>();

		// References that the scene would hold.
		shell.sysDisk = sysDisk;
		api.shell = shell;
		api.console = console;
		api.displayManager = dm;
		api.soundSupport = sound;
		api.startupChime = AudioClip.Create("Startup Chime", 1, 1, 44100, false, data => {});
		adjuster.mobileSupportCam = mobileCam;
		speed.shell = shell;

		root.SetActive(true);
		sysDisk.Open(System.IO.Path.Combine(Application.streamingAssetsPath, "sys"));
	}
}
