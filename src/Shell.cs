using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miniscript;
using System;
using System.IO;
using System.Text;

/// <summary>
/// Shell is the main class representing the MiniMicro operating system shell.
/// 
/// When the game starts, Shell.cs reads the boot options (bootOpts.grfon in StreamingAssets),
/// mounts /sys, and opens (or creates) the /usr disk, plus an optional /usr2 disk.  Then
/// /sys/startup.ms is EXECUTED.  After that, a command given as a "cmd" URL query parameter
/// is run if present (and allowed); otherwise /usr/startup.ms is EXECUTED.
/// </summary>
public class Shell : MonoBehaviour {

	// Public references, configured in the Inspector
	public GameObject codeEditorContainer;
	public Disk sysDisk;
	public Image disk1Light;
	public Image disk2Light;
	public Image logoSticker;
	public Sprite diskLightRead;
	public Sprite diskLightWrite;
	public Image bezel;
	public Sprite flatBezel;
	public Image loadingIndicator;
	public float lastNonidleTime;		// time at which we have done something (used to measure idle time)
	[HideInInspector]
	public Console console;
	public ValMap env;
	public string buildDate;

	// Internal references
	private PixelDisplay pixelDisplay;	// the object that represents the current display state
	private DiskManager diskMgr;		// Disk Manager
	private Interpreter interpreter;	// the MiniScript interpreter
	private static bool intrinsicsAdded;	// flag indicating we've added intrinsics (on any shell, ever)
	private string inputReceived;		// text input received (via the input intrinsic)
	private Miniscript.CodeEditor codeEditor;
	private bool runProgram;
	private StringBuilder startupErrors;
	private Interpreter auxInterpreter;
	private Vector2 mainWindowPos;
	private Autocomplete autocompleter;
	private bool isRunningShell;
	private ValList stackAtLastErr;
	private bool allowControlCBreak = true;// whether to allow control-C (from boot options)
	private bool doLaunchShell = true;

	private static ValString _shell = new ValString("shell");
	private static ValString _stackAtBreak = new ValString("_stackAtBreak");

	//------------------------------------------------------------
	// Identity

	public string curPgmPath {
		get {
			var val = interpreter.GetGlobalValue("_sourceFile");
			return val == null ? null : val.ToString();
		}
		set {
			interpreter.SetGlobalValue("_sourceFile", new ValString(value));
		}
	}

	public static Shell instance { get; private set; }

	private TextDisplay textDisplay {
		get { return DefaultTextDisplay(); }
	}

	//------------------------------------------------------------
	// Set up and maintenance

	/// <summary>
	/// Awake is called when this game object becomes available.
	/// </summary>
	private void Awake() {
		instance = this;
		diskMgr = GetComponent<DiskManager>();
		autocompleter = new Autocomplete();
		startupErrors = new System.Text.StringBuilder();
		// Boot is a coroutine because reading the boot options yields. Update does nothing until
		// Boot has created the interpreter.
		StartCoroutine(Boot());
	}

	protected void OnValidate() {
		buildDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
	}

	private static string GetArg(string name) {
		string[] args = System.Environment.GetCommandLineArgs();
		for (int i=0; i<args.Length; i++) {
			// A flag given as the last argument has no value and yields null.
			if (args[i] == name && args.Length > i+1) return args[i+1];
		}
		return null;
	}

	private IEnumerator Boot() {
		bool forceFullscreen = (GetArg("-screen-fullscreen") == "1");
		if (forceFullscreen) Screen.fullScreen = true;

		// determine window size
		float scale = 1;
		// TryParse fails on a missing -scale, which gives the largest whole 1024x768 multiple that
		// fits. For example, 3840x2160 gives floor(3840/1024)=3 and floor(2130/768)=2, so the
		// scale is 2. At 1920x1080 both are 1.
		if (!float.TryParse(GetArg("-scale"), out scale)) {
			float maxScaleW = Mathf.Floor((float)Screen.currentResolution.width / 1024);
			float maxScaleH = Mathf.Floor((float)(Screen.currentResolution.height - 30) / 768);
			scale = Mathf.Min(maxScaleW, maxScaleH);		// biggest 4:3 screen possible on this monitor
			if (scale < 1) scale = 1;
		}

		// retrieve boot preferences (from bootOpts.grfon in StreamingAssets)
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, "bootOpts.grfon");
		if (!path.Contains("://")) path = "file://" + path;
		Value bootOpts = null;
		ValMap opts = null;
		bool allowQueryCmd = true;
		using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(path)) {
			yield return webRequest.SendWebRequest();
			// On failure opts stays null and every boot option below keeps its default.
			if (webRequest.isNetworkError || webRequest.responseCode > 400) {
				Debug.LogError(path + " error: " + webRequest.error + " [" + webRequest.responseCode + "]");
			} else {
				var bytes = webRequest.downloadHandler.data;
				var str = Encoding.UTF8.GetString(bytes);
				bootOpts = MiniscriptUtils.GrfonToValue(str);
				opts = bootOpts as ValMap;
			}
		}
		if (opts != null) {
			logoSticker.gameObject.SetActive( MiniscriptUtils.GetBool(opts, "logoSticker", true) );
			var diskSlots = MiniscriptUtils.GetBool(opts, "diskSlots", true);
			if (!MiniscriptUtils.GetBool(opts, "hasBezel", true)) {
				// no bezel: using TV shaped monitor, sideways, as the display
				if (!forceFullscreen) Screen.SetResolution(Mathf.RoundToInt(960*scale), Mathf.RoundToInt(640*scale), false, 60);
				bezel.enabled = false;
				Camera.main.orthographicSize = 3.2f;
				Vector3 lp = Camera.main.transform.position;
				lp.y = 4.14f;
				Camera.main.rect = new Rect(0,0,1,1);
				Camera.main.transform.position = lp;
				diskSlots = false;
				logoSticker.gameObject.SetActive(false);
				var rt = codeEditorContainer.transform as RectTransform;
				rt.anchoredPosition = Vector2.zero;
				rt.sizeDelta = Vector2.zero;
			} else {
				if (!forceFullscreen) Screen.SetResolution(Mathf.RoundToInt(1024*scale), Mathf.RoundToInt(768*scale), false, 60);
				var bezelImage = MiniscriptUtils.GetString(opts, "bezelImage", "3DBezel.png");
				// The built-in flat sprite is used first. LoadBezel replaces it only if the file
				// loads as an image.
				if (bezelImage == "FlatBezel.png") bezel.sprite = flatBezel;
				if (!string.IsNullOrEmpty(bezelImage)) StartCoroutine(LoadBezel(bezelImage));
				var bezelTintString = MiniscriptUtils.GetString(opts, "bezelTint", null);
				if (!string.IsNullOrEmpty(bezelTintString)) {
					Color bezelTint = ColorUtils.ToColor(bezelTintString);
					bezelTint.a = 1;
					bezel.color = bezelTint;
				}
			}
			var loadingTintString = MiniscriptUtils.GetString(opts, "loadingTint", null);
			if (!string.IsNullOrEmpty(loadingTintString)) {
				loadingIndicator.color = ColorUtils.ToColor(loadingTintString);
			}
			
			disk1Light.gameObject.SetActive(diskSlots);
			disk2Light.gameObject.SetActive(diskSlots);

			allowControlCBreak = MiniscriptUtils.GetBool(opts, "controlC", true);
			allowQueryCmd = MiniscriptUtils.GetBool(opts, "queryCmd", true);
			
			if (!MiniscriptUtils.GetBool(opts, "onscreenKeyboard", true)) {
				// disable touch support
				GetComponent<ScreenAdjuster>().enableMobileSupport = false;
			}
		}
		var adjuster = GetComponent<ScreenAdjuster>();
		if (adjuster != null) adjuster.UpdateLayout();
		// /sys is registered before the user disks are mounted.
		FileUtils.disks["sys"] = sysDisk;
		
		// create and open /usr disk
		FileAttributes attr = 0;
		// Path precedence from lowest to highest: user.minidisk in the working directory, then the
		// one in StreamingAssets, then the saved PlayerPrefs path (unless ignorePrefs is nonzero),
		// then the -usr argument.
		path = "user.minidisk";
		if (!File.Exists(path) && !Directory.Exists(path)) {
			path = System.IO.Path.Combine(Application.streamingAssetsPath, "user.minidisk");
		}
		if (opts == null || MiniscriptUtils.GetInt(opts, "ignorePrefs", 0) == 0) {
			path = PlayerPrefs.GetString("/usr path", path);
		}
		string arg = GetArg("-usr");
		if (!string.IsNullOrEmpty(arg)) path = arg;
		bool usrExists = false;
		// GetAttributes throws when nothing exists at the path. The disk is then opened as a zip,
		// which is expected to create it.
		try {
			attr = File.GetAttributes(path);
			usrExists = true;
		} catch {}
		Disk hostDisk = null;
		// A directory is mounted as a real-file disk. Anything else is treated as a zip disk.
		if (usrExists && (attr & FileAttributes.Directory) > 0) {
			UnityEngine.Debug.Log("Opening real file /usr disk at " + path);
			hostDisk = gameObject.AddComponent<RealFileDisk>();
			(hostDisk as RealFileDisk).Open(path);
		} else {
			UnityEngine.Debug.Log("User disk not found; attempting to create one");
			hostDisk = gameObject.AddComponent<ZipDisk>();
			try {
				(hostDisk as ZipDisk).Open(path);
			} catch (Exception) {
				startupErrors.Append("Error preparing disk at " + path);
				hostDisk = null;
			}
		}
		if (hostDisk != null) diskMgr.Mount(hostDisk, 0);

		// create and open /usr2 disk, if provided
		string usr2path = PlayerPrefs.GetString("/usr2 path", null);
		arg = GetArg("-usr2");
		if (!string.IsNullOrEmpty(arg)) usr2path = arg;
		// usr2appDataFolder takes priority over both PlayerPrefs and -usr2. The folder is created,
		// so it always exists and mounts as a directory.
		if (opts != null && !string.IsNullOrEmpty(MiniscriptUtils.GetString(opts, "usr2appDataFolder", null))) {
			usr2path = Path.Combine(Application.persistentDataPath, 
				MiniscriptUtils.GetString(opts, "usr2appDataFolder", null));
			Directory.CreateDirectory(usr2path);
		}
		UnityEngine.Debug.Log("Attempting to mount /usr2 at " + usr2path);
		bool usr2Exists = false;
		try {
			if (!string.IsNullOrEmpty(usr2path)) {
				// attr is reused from the /usr check. It is only read for /usr2 when usr2Exists
				// was set here.
				attr = File.GetAttributes(usr2path);
				usr2Exists = true;
			}
		} catch {}
		if (usr2Exists) {
			Disk usr2disk = null;
			if ((attr & FileAttributes.Directory) > 0) {
				usr2disk = gameObject.AddComponent<RealFileDisk>();
				(usr2disk as RealFileDisk).Open(usr2path);
			} else {
				usr2disk = gameObject.AddComponent<ZipDisk>();
				try {
					(usr2disk as ZipDisk).Open(usr2path);
				} catch (Exception) {
					startupErrors.Append("Error preparing disk at " + usr2path);
					usr2disk = null;
				}
			}
			if (usr2disk != null) diskMgr.Mount(usr2disk, 1);
		}
		
		// Hide the 'loading' indicator now
		loadingIndicator.gameObject.SetActive(false);

		// add local intrinsics
		env = new ValMap();
		env["bootOpts"] = bootOpts;
		if (FileUtils.disks.ContainsKey("usr") && FileUtils.disks["usr"] != null) {
	       	// Without a /usr disk, the starting directory falls back to /sys/demo.
	       	env["curdir"] = new ValString("/usr/");
		} else {
	       	env["curdir"] = new ValString("/sys/demo");
	    }
		env["home"] = new ValString("/usr/");
        env["prompt"] = new ValString("]");
        env["morePrompt"] = new ValString("...]");
        env["cmdLine"] = new ValString(Environment.CommandLine);
        var cmdLineArgs = new ValList();
        foreach (string a in Environment.GetCommandLineArgs()) cmdLineArgs.values.Add(new ValString(a));
        env["cmdLineArgs"] = cmdLineArgs;
        // An empty shell means LaunchShellProgram does nothing until a startup script sets
        // env.shell.
        env["shell"] = ValString.empty;
        var device = new ValMap();
        device["platform"] = new ValString(Application.platform.ToString());
        var screen = new ValMap();
        screen["resolution"] = MiniscriptUtils.ToValue(
			new Vector2(Screen.currentResolution.width, Screen.currentResolution.height));
        screen["width"] = new ValNumber(Screen.width);
        screen["height"] = new ValNumber(Screen.height);
		var cutouts = new ValList();
		foreach (var rect in Screen.cutouts) {
			var rectVal = new ValList();
			rectVal.values.Add(new ValNumber(rect.left));
			rectVal.values.Add(new ValNumber(rect.top));
			rectVal.values.Add(new ValNumber(rect.width));
			rectVal.values.Add(new ValNumber(rect.height));
			cutouts.values.Add(rectVal);
		}
		screen["cutouts"] = cutouts;
        screen["dpi"] = new ValNumber(Screen.dpi);
		var safeRect = new ValList();
		safeRect.values.Add(new ValNumber(Screen.safeArea.x));
		safeRect.values.Add(new ValNumber(Screen.safeArea.y));
		safeRect.values.Add(new ValNumber(Screen.safeArea.width));
		safeRect.values.Add(new ValNumber(Screen.safeArea.height));
		screen["safeArea"] = safeRect;
        device["screen"] = screen;
        env["device"] = device;
		var importPaths = new List<string> { ".", "/usr/lib", "/sys/lib" };
		env["importPaths"] = MiniscriptUtils.ToValue(importPaths);
		// Intrinsics are static and registered only once per process. A reboot builds a new Shell,
		// so every intrinsic finds its shell through context.interpreter.hostData and never keeps
		// a reference to one.
		AddIntrinsics();
		
		// Set up display and console
		pixelDisplay = GetComponentInChildren<PixelDisplay>();
		console = GetComponentInChildren<Console>();
		// Returns false when control-C is disabled by the boot options.
		console.controlCHandler = () => {
			return Break();
		};

		// set graphics mode to 'text'
		console.display = DisplayManager.instance.Display(3, DisplayManager.Mode.Text) as TextDisplay;
		console.display.Clear();
		GetComponent<MiniMicroAPI>().UpdateMouseOffset();

		// Get MiniScript interpreter ready to go
		interpreter = new Interpreter(null, PrintLine, PrintErrLine);
		interpreter.implicitOutput = PrintLine;
		// Intrinsics recover this Shell from hostData.
		interpreter.hostData = this;
		// This creates the VM, which CreateVersionMap writes into.
		interpreter.REPL("", 60);
		CreateVersionMap();
		lastNonidleTime = Time.time;

		// Load and execute /sys/startup.ms
		try {
			var srcStartup = sysDisk.ReadText("startup.ms");
			if (!string.IsNullOrEmpty(srcStartup)) {
				interpreter.REPL(srcStartup, 60);
			}
		} catch (Exception ex){
			startupErrors.Append("Error: " + ex.ToString());
		}
		var errText = startupErrors.ToString();
		if (!string.IsNullOrEmpty(errText)) {
			Debug.LogError("<color=red>Startup errors:</color>\n" + errText);
			PrintLine(errText);
		}
		// Errors are only collected during boot. Nothing may append to startupErrors after this.
		startupErrors = null;
		
		// Honor any command given as a URL query parameter
		string queryCmd = null;
		var pars = URLParameters.GetSearchParameters();
		if (pars.ContainsKey("cmd") && allowQueryCmd) {
			queryCmd = System.Uri.UnescapeDataString(pars["cmd"]);
		}
		// A query command replaces /usr/startup.ms. The two never both run.
		if (!string.IsNullOrEmpty(queryCmd)) {
			PrintLine("]" + queryCmd);
			interpreter.REPL(queryCmd, 60);
		} else if (FileUtils.disks.ContainsKey("usr") && FileUtils.disks["usr"] != null) {
			var srcStartup = FileUtils.disks["usr"].ReadText("startup.ms");
			if (!string.IsNullOrEmpty(srcStartup)) {
				BeginRun(srcStartup);
			}
		}
	}

	private IEnumerator LoadBezel(string bezelName) {
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, bezelName);
		if (!path.Contains("://")) path = "file://" + path;
		using (UnityEngine.Networking.UnityWebRequest webRequest = UnityEngine.Networking.UnityWebRequest.Get(path)) {
			yield return webRequest.SendWebRequest();
			if (!webRequest.isNetworkError && webRequest.responseCode <= 400) {
				var bytes = webRequest.downloadHandler.data;
				if (bytes.Length > 0) {
					// The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
					Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					if (tex.LoadImage(bytes)) {
						tex.anisoLevel = 1;
						tex.filterMode = FilterMode.Point;
						tex.wrapMode = TextureWrapMode.Clamp;
						Sprite loadedSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
						bezel.sprite = loadedSprite;
					}
				}
			}
		}
	}

	protected void OnDestroy() {
		// Every registered disk is closed, including /sys.
		foreach (var disk in FileUtils.disks.Values) {
			if (disk != null) disk.Close();
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		// Don't do anything until we have an interpreter.
		if (interpreter == null) return;

		// If input is requested, do that now.
		if (interpreter.NeedMoreInput()) {
			GetCommand();
		} else if (interpreter.Running()) {
			interpreter.RunUntilDone(0.03f);
			lastNonidleTime = Time.time;
		} else if (runProgram) {
			runProgram = false;
			// Stop also clears a leftover yield set by _run.
			interpreter.Stop();	// needed to reset yielding status, for continues after hitting Stop
			Value source = interpreter.GetGlobalValue("_source");
			string text = source==null ? null : MiniscriptUtils.JoinToString(source, "\n");
			BeginRun(text);
		} else if (doLaunchShell) {
			LaunchShellProgram();
		} else {
			GetCommand();
			
			// Moving the main window counts as non-idle activity.
			if (Screen.mainWindowPosition != mainWindowPos) {
				lastNonidleTime = Time.time;
				mainWindowPos = Screen.mainWindowPosition;
			}
		}
	}

	/// <summary>
	/// Special callback when a zip disk is ready.
	/// </summary>
	/// <param name="disk">The disk.</param>
	public void DiskReady(ZipDiskBase disk) {
	}

	/// <summary>
	/// Break this instance.  Called when the user hits control-C, or when a program
	/// is (re)started.
	/// </summary>
	public bool Break(bool silent=false) {
		// Honor the control-C break preference.  (But always allow break in silent break
		// mode, since that happens e.g. on "clear" even when break is disallowed otherwise.)
		if (!silent) {
			// controlC is read again from env.bootOpts on every break, so a program that changes
			// env.bootOpts changes whether control-C works. Silent breaks skip this check.
			var bootOpts = MiniscriptUtils.GetMap(env, "bootOpts", false);
			allowControlCBreak = MiniscriptUtils.GetBool(bootOpts, "controlC", true);
			if (!allowControlCBreak) return false;
		}

		// A stack saved by the last error takes priority over the current one, so _stackAtBreak
		// shows where the error happened rather than where the break happened.
		var stackList = stackAtLastErr;
		if (stackList == null) stackList = Intrinsics.StackList(interpreter.vm);

		SourceLoc loc = null;
		// The location is read before Stop is called, and only while a program is running. It uses
		// the first non-null entry of the VM stack.
		if (interpreter.Running()) {
			foreach (var sourceLoc in interpreter.vm.GetStack()) {
				loc = sourceLoc;
				if (loc != null) break;
			}
		}
		interpreter.Stop();
		console.AbortInput();
		console.keyBuffer.Clear();
		if (!silent) {
			string locStr = "BREAK";
			if (loc != null) {
				locStr += " at ";
				if (loc.context != null) locStr += loc.context + " ";
				locStr += "line " + loc.lineNum;
			}
			textDisplay.Print(locStr + "\n");
		}
		var savedVM = interpreter.vm;
		interpreter.Reset("");
		// Reset leaves the interpreter without a VM, and this empty REPL creates a fresh one. The
		// globals and the type maps of the old VM are then carried over, so user variables survive
		// a break.
		interpreter.REPL("");
		CreateVersionMap();
		interpreter.vm.globalContext.variables = savedVM.globalContext.variables;
		interpreter.vm.listType = savedVM.listType;
		interpreter.vm.mapType = savedVM.mapType;
		interpreter.vm.numberType = savedVM.numberType;
		interpreter.vm.stringType = savedVM.stringType;
		interpreter.vm.versionMap = savedVM.versionMap;
		savedVM = null;
		interpreter.vm.globalContext.variables.SetElem(_stackAtBreak, stackList);
		doLaunchShell = false;
		isRunningShell = false;
		runProgram = false;
		return true;
	}
	
	public TextDisplay DefaultTextDisplay() {
		// Default graphics layer is 3 (TextDisplay), but if they've changed it,
		// we honor the change.
		var textParams = interpreter.GetGlobalValue("text") as ValMap;
		if (textParams != null) {
			// If a program moves the text layer through the text global, the console follows it to
			// that layer.
			int layerNumber = textParams["index"].IntValue();
			if (layerNumber != console.display.layerNum) {
				var newDisp = DisplayManager.instance.Display(layerNumber, DisplayManager.Mode.Text) as TextDisplay;
				if (newDisp != null) {
					DisplayManager.instance.SetDisplayMode(layerNumber, DisplayManager.Mode.Text);
					console.display = newDisp;
				}
			}
		}
		return console.display;
	}
	
	public string ResolvePath(string path, out string error) {
		return FileUtils.ResolvePath(GetEnv("curdir").ToString(), path, out error);
	}
	
	public Value GetEnv(string key) {
		Value val = null;
		env.map.TryGetValue(new ValString(key), out val);
		return val;
	}
	public string GetEnvString(string key) {
		Value val = GetEnv(key);
		if (val == null) return null;
		return val.ToString();
	}
	
	/// <summary>
	/// Poke this instance, because the user has done something.  This resets our idle time
	/// counter.
	/// </summary>
	public void Poke() {
		lastNonidleTime = Time.time;
	}
	
	public void HandleCommand(string command) {
		// A running program that is not asking for more source code can only be waiting in the
		// input intrinsic, so the line is handed to that intrinsic and not to the REPL.
		if (interpreter.Running() && !interpreter.NeedMoreInput()) {
			// if the interpreter is running a program, but not waiting for input,
			// send input to meta commands (like 'input') rather than the interpreter
			inputReceived = command;
			return;
		}
		command = command.Trim();
		if (interpreter == null) Debug.LogError("Error: Interpreter null?!?");
		interpreter.REPL(command, 0.1f);
	}

	/// <summary>
	/// Print the given line of text using the Display.Text graphics layer.
	/// </summary>
	/// <param name="line">Line.</param>
	/// <param name="lineBreak">If true, print an end-of-line after the text.</param>
	public void PrintLine(string line, bool lineBreak = true) {
		TextDisplay display = DefaultTextDisplay();
		// While a line is being typed, output goes below the input line so the partial entry is
		// not broken up.
		if (console.InputInProgress()) { console.PrintBelowInput(line + (lineBreak ? display.delimiter : "")); return; }
		display.Print(line);
		if (lineBreak) display.Print(display.delimiter);
	}

	/// <summary>
	/// Your Standard Error Line Printer
	///     much like the PrintLine above, but remembers the state of the stack when /last/ seen
	///
	///     we post to the user, should they wish to inspect where the error was.
	/// </summary>
	public void PrintErrLine(string line, bool lineBreak = true)
	{
		if (interpreter.vm != null) {
			// The stack is saved where a program can read it as _stackAtBreak. Break also reports
			// it instead of the stack at the time of the break.
			stackAtLastErr = Intrinsics.StackList(interpreter.vm);
			interpreter.vm.globalContext.variables.SetElem(_stackAtBreak, stackAtLastErr);

		} else {

			stackAtLastErr = new ValList();
		}

		// The shell program is not relaunched after an error, so the error stays on screen.
		doLaunchShell = false;
		PrintLine(line,lineBreak);
	}

	public void SaveEditorToMemory() {
		SaveEditorContents(false);
	}
	
	// Save editor contents into the interpreter's understanding of _source,
	// and then also into the disk file if andToDisk is true.  Return true if
	// successful, false if not (such as if there is no destination file).
	public bool SaveEditorContents(bool andToDisk) {
		List<string> messy_lines = new List<string>(codeEditor.sourceArray);
		interpreter.SetGlobalValue("_source", MiniscriptUtils.ToValue(messy_lines));
		// _sourceSaved is 0 after any save and becomes 1 only after a disk write succeeds.
		interpreter.SetGlobalValue("_sourceSaved", ValNumber.zero);
		if (andToDisk) {
			string path = curPgmPath;
			// With no current program path there is nowhere to write. The source has still been
			// stored in _source.
			if (path == null) return false;
			string error;
			path = ResolvePath(path, out error);
			if (path == null) {
				Debug.LogError("Error resolving path: " + error);
				return false;
			}
			// GetDisk takes path by ref. The value after the call is what the disk receives.
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return false;
			if (!disk.IsWriteable()) return false;
			Value source = interpreter.GetGlobalValue("_source");
			try {
				if (source is ValList) {
					disk.WriteLines(path, MiniscriptUtils.ToStrings(source));
				} else {
					disk.WriteText(path, source.ToString());
				}
				interpreter.SetGlobalValue("_sourceSaved", ValNumber.one);
			} catch (Exception) {
				return false;
			}
		}
		return true;
	}
	
	public void Revert() {
		Value sourceVal = interpreter.GetGlobalValue("_source");
		string source = "";
		if (sourceVal is ValList) {
			source = string.Join("\n", MiniscriptUtils.ToStrings(sourceVal).ToArray());
		} else if (sourceVal != null) {
			source = sourceVal.ToString();
		}
		codeEditor.source = source;
	}
	
	public void CloseEditor() {
		codeEditorContainer.SetActive(false);
		DisplayManager.instance.gameObject.SetActive(true);
		console.enabled = true;
	}
	
	public void Run() {
		// stop any running program
		Break(true);
		console.keyBuffer.Clear();
		
		// then reset the stack, and run current program (if any)
		console.TypeInput("run\n");
	}
	
	//===========================================================================
	// System and File Intrinsics
	//===========================================================================
	private static void AddIntrinsics() {
		// Don't add them twice!
		if (intrinsicsAdded) return;
		intrinsicsAdded = true;
		
		MiniMicroAPI.Init();
		
		// env
		Intrinsic f = Intrinsic.Create("env");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			return new Intrinsic.Result(shell.env);
		};

		// _fileReadText(path) --> full read contents of a file (abbreviated from file.readText())
		f = Intrinsic.Create("_fileReadText");
		f.AddParam("path");
		f.code = (context, partialResult) => {
			Shell shell = context.interpreter.hostData as Shell;
			string path = context.GetVar("path").ToString();
			string error;
			path = shell.ResolvePath(path, out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			return new Intrinsic.Result(new ValString(disk.ReadText(path)));
		};

		// _fileReadLines(path) --> list of lines from a file, or null if no file exists
		f = Intrinsic.Create("_fileReadLines");
		f.AddParam("path");
		f.code = (context, partialResult) => {
			Shell shell = context.interpreter.hostData as Shell;
			Value pathVal = context.GetVar("path");
			if (pathVal == null) throw new RuntimeException("path unspecified");
			string path = pathVal.ToString();
			string error;
			path = shell.ResolvePath(path, out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			return new Intrinsic.Result(MiniscriptUtils.ToValue(disk.ReadLines(path)));
		};

		// _fileWrite(path, data) --> write data (string or list) to the given file
		f = Intrinsic.Create("_fileWrite");
		f.AddParam("path");
		f.AddParam("data");
		f.code = (context, partialResult) => {
			Shell shell = context.interpreter.hostData as Shell;
			string path = context.GetVar("path").ToString();
			string error;
			path = shell.ResolvePath(path, out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			Value data = context.GetVar("data");
			if (data is ValList) {
				disk.WriteLines(path, MiniscriptUtils.ToStrings(data));
			} else {
				disk.WriteText(path, data.ToString());
			}
			return Intrinsic.Result.Null;
		};
		
		// _getKey --> waits for and returns the next pending key
		f = Intrinsic.Create("_getKey");
		f.code = (context, partialResult) => {
			var shell = context.interpreter.hostData as Shell;
			var con = shell.console;
			// Waiting makes the VM call this again on later steps until a key is queued.
			if (con.keyBuffer.Count == 0) return Intrinsic.Result.Waiting;
			return new Intrinsic.Result(con.keyBuffer.Dequeue().ToString());
		};
		
		// delete(path) --> delete the file or directory at the given path
		f = Intrinsic.Create("delete");
		f.AddParam("path");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			string path = context.GetVar("path").ToString();
			string error;
			path = shell.ResolvePath(path, out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			string result;
			if (disk.Delete(path, out result)) return Intrinsic.Result.Null;	// success!
			return new Intrinsic.Result(new ValString(result));					// error message
		};

		// exit() --> stop the running program
		f = Intrinsic.Create("exit");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			shell.Exit();
			// Keys typed while the program ran are discarded so they do not leak into the command
			// line.
			shell.console.keyBuffer.Clear();
			return Intrinsic.Result.Null;
		};
		
		// _export() --> same as exit
		f = Intrinsic.Create("_export");
		f.code = delegate (TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			shell.Exit();
			shell.console.keyBuffer.Clear();
			return Intrinsic.Result.Null;
		};

		// import(libname)
		f = Intrinsic.Create("import");
		f.AddParam("libname");
		f.code = (context, partialResult) => {
			if (partialResult != null) {
				// Partial result here means the imported module (if any) has
				// finished running.  If it returned a value, then that serves
				// as the namespace for our imported content.  if it did not return
				// a value, then whatever it put into globals is our namespace.
				// Either way, we want to import that namespace into the module
				// that imported us, in the variable with the identifier that
				// evaluated to partialResult.result.
				var importedNamespace = context.GetTemp(0) as ValMap;
				// partialResult.result holds the libName returned on the first pass, so the
				// namespace is bound in the caller under the library's name.
				context.parent.SetVar(partialResult.result.ToString(), importedNamespace);
				return Intrinsic.Result.Null;
			}
			Shell shell = context.interpreter.hostData as Shell;
			Value libVal = context.GetVar("libname");
			string libName = libVal == null ? null : libVal.ToString();
			if (string.IsNullOrEmpty(libName)) throw new RuntimeException("import: libname required");
			
			// search for a matching file
			string[] searchPath = new string[0];
			Value searchPathVal = shell.GetEnv("importPaths");
			if (searchPathVal is ValList) {
				var searchList = searchPathVal as ValList;
				searchPath = new string[searchList.values.Count];
				for (int i=0; i<searchList.values.Count; i++) searchPath[i] = searchList.values[i].ToString();
			} else if (searchPathVal != null) {
				searchPath = searchPathVal.ToString().Split(';');
			}
			List<string> fileContent = null;
			foreach (var searchRoot in searchPath) {
				var dir = searchRoot;
				// A root like "/usr/lib" becomes "/usr/lib/", and "" becomes "/", before "name.ms"
				// is appended.
				if (dir.Length == 0 || dir[dir.Length - 1] != '/') dir += '/';
				dir += libName + ".ms";
				string error;
				dir = shell.ResolvePath(dir, out error);
				var disk = FileUtils.GetDisk(ref dir);
				if (disk == null) continue;
				fileContent = disk.ReadLines(dir);
				if (fileContent != null) break;
			}
			if (fileContent == null) {
				throw new RuntimeException("import: library not found: " + libName);
			}
			
			// and run it
			var parser = new Parser();
			parser.errorContext = libName + ".ms";
			parser.Parse(string.Join("\n", fileContent.ToArray()));
			var imported = parser.CreateImport();

			// Call manually so that we can capture the return value (if any)
			// in a temp variable.
			shell.interpreter.vm.ManuallyPushCall(new ValFunction(imported), new ValTemp(0));
			return new Intrinsic.Result(new ValString(libName), false);
		};

		// input(prompt)
		f = Intrinsic.Create("input");
		f.AddParam("prompt");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			// inputReceived is filled by HandleCommand while this intrinsic is still pending. It
			// is cleared when read, so each line is returned once.
			if (shell.inputReceived != null) {
				string result = shell.inputReceived;
				shell.inputReceived = null;
				return new Intrinsic.Result(result);
			}
			Console con = shell.console;
			// The prompt is printed and input started only on the first call. Later calls keep
			// returning not-done until a line arrives.
			if (partialResult == null) {
				Value prompt = context.GetVar("prompt");
				if (prompt != null) shell.textDisplay.Print(prompt.ToString());
				// Autocompletion is turned off for program input. GetCommand turns it back on for
				// the command prompt.
				con.autocompCallback = null;
				con.StartInput();
			}
			return new Intrinsic.Result(ValNumber.one, false);
		};
		
		// mkdir(path) --> create a directory at the given path
		f = Intrinsic.Create("mkdir");
		f.AddParam("path");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			string path = context.GetVar("path").ToString();
			string error;
			path = shell.ResolvePath(path, out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			string result;
			if (disk.MakeDir(path, out result)) return Intrinsic.Result.Null;	// success!
			return new Intrinsic.Result(new ValString(result));					// error message
		};

		// pwd() --> get the program's current working directory
		f = Intrinsic.Create("pwd");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			// result:
			return new Intrinsic.Result(shell.GetEnv("curdir"));
		};

		// rgb(red, green, blue)
		f = Intrinsic.Create("rgb");
		f.AddParam("red", 0);
		f.AddParam("green", 0);
		f.AddParam("blue", 0);
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			int r = context.GetVar("red").IntValue();
			int g = context.GetVar("green").IntValue();
			int b = context.GetVar("blue").IntValue();
			// result:
			return new Intrinsic.Result(new ValString(string.Format("#{0:X2}{1:X2}{2:X2}", r, g, b)));
		};
		
		// _run()
		f = Intrinsic.Create("_run");
		f.code = delegate (TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			// Break(true) resets the VM without a message. Update sees runProgram and starts the
			// program, and yielding makes the current run loop give control back.
			shell.Break(true);
			shell.runProgram = true;
			context.vm.yielding = true;
			return Intrinsic.Result.Null;
		};

		// _edit()
		Intrinsic.Create("_edit").code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			shell.StartEditing();
			return Intrinsic.Result.Null;
		};

		// _resetEditorScrollPos()
		Intrinsic.Create("_resetEditorScrollPos").code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			shell.ResetEditorScrollPos();
			return Intrinsic.Result.Null;
		};
		
		
		// write(s)
		f = Intrinsic.Create("write");
		f.AddParam("s");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			Value s = context.GetVar("s");
			string text = s == null ? null : s.ToString();
			shell.textDisplay.Print(text);
			return Intrinsic.Result.Null;
		};

		// writeLine(s)
		f = Intrinsic.Create("writeLine");
		f.AddParam("s");
		f.code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			Shell shell = context.interpreter.hostData as Shell;
			Value s = context.GetVar("s");
			string text = s == null ? null : s.ToString();
			shell.textDisplay.Print(text);
			shell.textDisplay.NextLine();
			return Intrinsic.Result.Null;
		};

		// reboot
		Intrinsic.Create("reboot").code = delegate(TAC.Context context, Intrinsic.Result partialResult) {
			// The scene is loaded only on the first call. Returning Waiting forever keeps the
			// program from going on before the scene is replaced.
			if (partialResult == null) {
				UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
			}
			return Intrinsic.Result.Waiting;
		};
		
		// _debugInfo
		Intrinsic.Create("_debugInfo").code = delegate (TAC.Context context, Intrinsic.Result partialResult) {
			var shell = context.interpreter.hostData as Shell;
			shell.PrintLine("Debug Info:");
			shell.PrintLine(string.Format("Screen width: {0}  height: {1}", Screen.width, Screen.height));
			shell.PrintLine(string.Format("Display width: {0}  height: {1}", Display.main.systemWidth, Display.main.systemHeight));
			shell.PrintLine(string.Format("Screen orientation: {0}", Screen.orientation));
			shell.PrintLine(string.Format("Camera rect: {0}", Camera.main.rect));


			return Intrinsic.Result.Null;
		};
		
	}

	private void CreateVersionMap() {
		var map = new ValMap();
		map["miniscript"] = new ValString("1.0");
		map["host"] = new ValNumber(HostInfo.version);
		map["hostName"] = new ValString(HostInfo.name);
		map["hostInfo"] = new ValString(HostInfo.info);
		map["buildDate"] = new ValString(buildDate);
		interpreter.vm.versionMap = map;
	}
	/// <summary>
	/// Begin running the given source code.
	/// </summary>
	private void BeginRun(string source, bool isShell = false) {
		System.GC.Collect();
		if (interpreter.vm == null) {
			interpreter.REPL("", 0);	// ensure VM is initialized
			CreateVersionMap();
		} else {
			interpreter.vm.Reset();
		}
		if (string.IsNullOrEmpty(source)) {
			// An empty source falls back to launching the shell program, except when the empty
			// source is the shell program itself.
			if (!isShell) doLaunchShell = true;
			return;
		}
		var globals = interpreter.vm.globalContext.variables;
		globals.map.Remove(_stackAtBreak);
		Miniscript.TAC.Machine saveVM = interpreter.vm;
		// Cleared here so the check after Compile can tell whether compiling failed: compile
		// errors are reported through PrintErrLine, which sets stackAtLastErr again.
		stackAtLastErr = null;

		// Reset the interpeter with the given source code, and compile it.
		interpreter.Reset(source);
		try {
			interpreter.Compile();
		} catch (MiniscriptException) {
			// (keep going; partial code might compile and run OK)
		}
		// Compile can leave the VM null, for example after a parse failure. An empty REPL makes
		// one so the globals can be restored onto it.
		if (interpreter.vm == null) interpreter.REPL("", 0);
		// Globals and type maps are restored from the VM that existed before Reset, so a run keeps
		// the session's variables.
		interpreter.vm.globalContext.variables = globals;
		interpreter.vm.listType = saveVM.listType;
		interpreter.vm.mapType = saveVM.mapType;
		interpreter.vm.numberType = saveVM.numberType;
		interpreter.vm.stringType = saveVM.stringType;
		interpreter.vm.versionMap = saveVM.versionMap;
		saveVM = null;
		// A non-null stackAtLastErr here means PrintErrLine ran during Compile, so the program is
		// stopped instead of run.
		if (stackAtLastErr == null) {
			// Successfully compiled OK... run it, for a maximum of 1/30 second.
			if (!isShell) doLaunchShell = true;
			// The first slice is 0.03 seconds. Update continues with slices of the same length.
			interpreter.RunUntilDone(0.03f);
		} else {
			// Compile error.  Oops; tell the user.
			interpreter.Stop();
			doLaunchShell = false;
		}
		lastNonidleTime = Time.time;
		// If the source still needs more input after running, such as an unclosed block, the
		// interpreter is reset without a message.
		if (interpreter.NeedMoreInput()) {
			Break(true);
		}		
	}
	
	private void Clear() {
		textDisplay.Clear();
		textDisplay.SetCursor(textDisplay.rows-1, 0);
	}
	
	/// <summary>
	/// Interpreter calls this when the running program exits.
	/// </summary>
	private void Exit() {
		if (interpreter.Running()) {
			interpreter.vm.globalContext.variables.SetElem(_stackAtBreak, Intrinsics.StackList(interpreter.vm));
			interpreter.Stop();
		}
		// When the shell program itself exits, it is not launched again straight away. Any other
		// program's exit launches the shell program.
		doLaunchShell = !isRunningShell;	// (this will have been reset by Stop, above)
	}
	
	/// <summary>
	/// Interprter calls this when the running program exits AND we haven't launched
	/// another program yet since it exited; we then try to launch the shell application,
	/// if there is one.
	/// </summary>
	private void LaunchShellProgram() {
		// The flag is cleared first, so a missing or unreadable shell program is tried only once
		// and not on every frame.
		doLaunchShell = false;		// reset flag that caused this method to be called
		Value val;
		if (env.map.TryGetValue(_shell, out val)) {
			string shellPath = val.ToString();
			if (string.IsNullOrEmpty(shellPath)) return;		// no shell program defined
			string error;
			var absPath = ResolvePath(shellPath, out error);
			if (absPath == null) {
				PrintErrLine("Error loading shell (" + shellPath + "): " + error);
				return;
			}
			// ".ms" is appended when missing, so env.shell may name the program with or without
			// it.
			if (!absPath.EndsWith(".ms")) absPath = absPath + ".ms";
			var disk = FileUtils.GetDisk(ref absPath);
			if (disk == null) return;
			var source = disk.ReadText(absPath);
			if (source == null) {
				PrintErrLine("Invalid env.shell path: " + absPath);
				return;
			}
			// This is set before BeginRun, and isShell is true, so an empty shell source does not
			// set doLaunchShell again and cause a launch loop.
			isRunningShell = true;
			BeginRun(source, true);
		}
	}
	
	/// <summary>
	/// GetCommand is called when we are waiting for a new command to be entered at
	/// the command line.  It outputs a prompt (such as "]") if needed, and then
	/// calls Console.StartInput to accept the user's input.
	/// </summary>
	private void GetCommand() {
		if (console.InputInProgress()) return;			// no need, we must be in the middle of getting input
		// Reaching the command prompt means no shell program is running any more.
		isRunningShell = false;

		// New line if needed before starting input (e.g. we did a BREAK in the middle of a line).
		TextDisplay display = DefaultTextDisplay();
		if (display.GetCursor().col != 0) display.NextLine();
		
		string prompt = "]";
		Value val;
		if (env.map.TryGetValue(new ValString( interpreter.NeedMoreInput() ? "morePrompt" : "prompt" ), out val)) {
			if (val is ValFunction) {
				// Oh, it's a function; now we have to call it to get the prompt.
				if (auxInterpreter == null) {
					// A separate interpreter runs the prompt function, so the main VM's state is
					// left alone. It shares the main globals so the function can see them.
					auxInterpreter = new Interpreter(null, PrintLine, PrintErrLine);
					auxInterpreter.hostData = interpreter.hostData;
					var auxContext = new Miniscript.TAC.Context(new List<Miniscript.TAC.Line>());
					auxContext.variables = interpreter.vm.globalContext.variables;	// so we have access to globals
					auxInterpreter.vm = new Miniscript.TAC.Machine(auxContext, interpreter.vm.standardOutput);
					auxInterpreter.vm.interpreter = new System.WeakReference(auxInterpreter);
				} else {
					// Each prompt call starts from a reset global context, but the shared
					// variables are kept.
					auxInterpreter.vm.globalContext.Reset(false);
				}
				try {
					var tempVar = new ValVar("_promptFuncResult");
					auxInterpreter.vm.ManuallyPushCall(val as ValFunction, tempVar);
					// The prompt function gets at most 0.2 seconds. Any exception leaves a null
					// prompt.
					auxInterpreter.RunUntilDone(0.2);
					val = auxInterpreter.vm.globalContext.ValueInContext(tempVar);
				} catch {
					val = null;
				}
			}
			prompt = val == null ? null : val.ToString();
		}
		display.Print(prompt);
		autocompleter.machine = interpreter.vm;
		console.autocompCallback = autocompleter.GetSuggestion;
		console.StartInput();
	}
	
	/// <summary>
	/// Print lines of the currently loaded source in the console display.
	/// </summary>
	/// <param name="fromLine">first line number to print (zero-based, inclusive)</param>
	/// <param name="toLine">ending line number (inclusive), or -1 for all following</param>
	private void List(int fromLine, int toLine) {
		var source = interpreter.GetGlobalValue("_source") as ValList;
		if (source == null) return;
		var lines = source.values;
		// Negative indices count from the end. With 10 lines, -3 becomes 7 and -1 becomes 9.
		if (fromLine < 0) fromLine += lines.Count;
		if (toLine < 0) toLine += lines.Count;
		// The loop also stops at the end of the list, so a toLine past the end is safe to pass.
		if (fromLine < 0) return;
		for (int i = fromLine; i <= toLine && i < lines.Count; i++) {
			PrintLine(lines[i].ToString());
		}
	}

	/// <summary>
	/// Opens up the editor
	/// </summary>
	private void StartEditing() {

		// Display the prior source, which is conveniently store at _source
		codeEditor = codeEditorContainer.GetComponentInChildren<Miniscript.CodeEditor>();


		//   Apply the custom color mappings from env.editorColors when they are present
		var colorConfig = this.env.Lookup( new ValString("editorColors"));
		// Colors are applied only when env.editorColors is a map. Otherwise the editor keeps its
		// current colors.
		if (colorConfig is ValMap)
		{
			EditorCustomColorizer ecc = codeEditor.GetComponent<EditorCustomColorizer>();
			ecc.map = (ValMap)colorConfig;
			ecc.Apply();
		}


		codeEditorContainer.SetActive(true);
		Value source = interpreter.GetGlobalValue("_source");
		string text = "";
		if (source is ValList) {
			text = string.Join("\n", MiniscriptUtils.ToStrings(source).ToArray());
		} else if (source != null) {
			text = source.ToString();
		}
		codeEditor.source = text;
		// The display is hidden and the console disabled so keystrokes reach the editor.
		// CloseEditor undoes both.
		DisplayManager.instance.gameObject.SetActive(false);
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		console.enabled = false;
	}

	private void ResetEditorScrollPos() {
		// The editor is looked up again because this may be called before StartEditing has set
		// codeEditor.
		codeEditor = codeEditorContainer.GetComponentInChildren<Miniscript.CodeEditor>(); 
		codeEditor.MoveCaretToPosition(new Miniscript.CodeEditor.TextPosition(0, 0));
	}
}
