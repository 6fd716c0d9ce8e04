/*
 * Checks the GRFON reader and writer, the conversion of GRFON text to script values, the options
 * in bootOpts.grfon, the URL command and the date and color intrinsics. The script-level tests
 * boot the player and match the screen text from Player.Run or Player.Screen, which ends with the
 * ] prompt. xUnit makes a new instance for each test, so the constructor runs before every one.
 */
using System;
using System.IO;
using GRFON;
using Miniscript;
using UnityEngine;
using Xunit;

// Boot options: GRFON, bootOpts.grfon, the URL command and the small intrinsics.
public class BootOptionsTests {
	public BootOptionsTests() {
		Script.Usr("bootopts");
	}

	static string Serialize(GrfonNode node, bool compact = false) {
		var output = new GrfonBufferOutput();
		node.SerializeTo(output, true, compact);
		return output.Text("\n");
	}

	/// <summary>Boots with one text of bootOpts.grfon replaced, restoring the file after.</summary>
	static void BootWithOption(string from, string to) {
		string path = Path.Combine(Application.streamingAssetsPath, "bootOpts.grfon");
		string orig = File.ReadAllText(path);
		// The test fails before any write if the file lacks the text, so a Replace that changes
		// nothing can't pass for the option being set.
		Assert.Contains(from, orig);
		try {
			File.WriteAllText(path, orig.Replace(from, to));
			Player.Boot();
		} finally {
			// This runs even when Boot throws, so later tests read the file unaltered.
			File.WriteAllText(path, orig);
		}
	}

	[Fact]
	public void GrfonSelfTestLogsNoError() {
		var err = new StringWriter();
		var saved = System.Console.Error;
		// The self-test's report is read from standard error, and the saved writer is put back in
		// finally so other tests' output isn't captured.
		System.Console.SetError(err);
		try {
			Engine.Reset();
			new GameObject("grfon").AddComponent<GrfonTests>();
			Engine.Step();
		} finally {
			System.Console.SetError(saved);
		}
		Assert.Contains("GRFON Tests", err.ToString());
		Assert.DoesNotContain("failed", err.ToString());
	}

	[Fact]
	public void GrfonParsesAndWritesCollections() {
		var root = new GrfonDeserializer(new GrfonStringInput(
			"7 // seven\nb: {x; y}\na: 1; c: a\\;b // note\n{p: q}\n  url: a/\\/b:c ")).Parse() as GrfonCollection;
		Assert.Equal(3, root["a"].lineNum);
		Assert.Equal(5, root["url"].lineNum);
		// The writer gives the named entries as a, b, c, url although b came first in the input,
		// then the unnamed 7 and {p: q}, and escapes such as \; and \/ stay escaped.
		Assert.Equal("a: 1\nb: {\n\tx\n\ty\n}\nc: a\\;b\nurl: a/\\/b:c\n7\n{\n\tp: q\n}", Serialize(root));
		Assert.Equal("a: 1; b: {x; y}; c: a\\;b; url: a/\\/b:c; 7; {p: q}", Serialize(root, true));
		Assert.Equal("a;b", root["c"].ToString());
		Assert.Equal("y", ((GrfonCollection)root["b"])[1].ToString());
	}

	[Fact]
	public void MalformedGrfonLineIsReportedWithItsNumber() {
		// Each pair is a malformed text and the line number its error message must name.
		foreach (var (text, line) in new[] { ("a: 1\n\n: 2", 3), ("a: 1\nb }", 2), ("a: {x\ny", 2), ("a: b {c}", 1) }) {
			var e = Assert.Throws<FormatException>(() => new GrfonDeserializer(new GrfonStringInput(text)).Parse());
			Assert.StartsWith("GRFON line " + line + ":", e.Message);
		}
		// Malformed text gives null here instead of an exception.
		Assert.Null(MiniscriptUtils.GrfonToValue("controlC: 0\nhasBezel 0 }"));
	}

	[Fact]
	public void GrfonValuesBecomeScriptValues() {
		var opts = (ValMap)MiniscriptUtils.GrfonToValue("controlC: 0\nqueryCmd: false\nn: 5E1\nl: {a; 2}\nm: {k: v; w}");
		// 5E1 becomes the number 50 but false stays a string, l with only unnamed items becomes a
		// list, and m's unnamed w takes key 0.
		Assert.Equal("{\"controlC\": 0, \"queryCmd\": \"false\", \"n\": 50, \"l\": [\"a\", 2], \"m\": {\"k\": \"v\", 0: \"w\"}}", opts.ToString());
		Assert.False(opts.GetBool("controlC", true));
		Assert.False(opts.GetBool("queryCmd", true));
		Assert.True(opts.GetBool("hasBezel", true));
	}

	[Fact]
	public void ControlCBreaksUnlessBootOptionsSayNo() {
		Player.Boot();
		Assert.Contains("BREAK", Player.Run("while true; end while\n\x03"));
		BootWithOption("controlC: 1", "controlC: 0");
		Assert.DoesNotContain("BREAK", Player.Run("while true; end while\n\x03", 2));
	}

	[Fact]
	public void HasBezelZeroBootsWithoutBezel() {
		BootWithOption("hasBezel: 1", "hasBezel: 0");
		Assert.False(Shell.instance.bezel.enabled);
	}

	[Fact]
	public void EnvShowsBootOptions() {
		Player.Boot();
		var screen = Player.Run("print len(env.bootOpts); print env.bootOpts.bezelImage; print env.bootOpts.controlC\n");
		Assert.EndsWith("11\n3DBezel.png\n1\n]", screen);
	}

	[Fact]
	public void DateIntrinsics() {
		Player.Boot();
		// 86400 seconds is one day and prints as 2000-01-02, so value 0 is 2000-01-01 00:00:00.
		var screen = Player.Run("print _dateStr(86400); print _dateVal(\"2000-01-02\")\n");
		Assert.EndsWith("2000-01-02 00:00:00\n86400\n]", screen);
	}

	[Fact]
	public void ColorIntrinsics() {
		Player.Boot();
		Assert.EndsWith("\n[255, 128, 0, 255]\n#FF0000FF\n#FF000A\n]",
			Player.Run("print _colorToRGBA(\"#FF8000\"); print _HSVAtoColor([0,255,255]); print rgb(255,0,10)\n"));
		// Green's hue is 85, a third of 255; [1,2,3] gains alpha 255; halfway from black to
		// transparent white is 7F in every channel.
		Assert.EndsWith("\n[85, 255, 255, 255]\n#010203FF\n#7F7F7F7F\n]",
			Player.Run("print _colorToHSVA(\"#00FF00\"); print _RGBAtoColor([1,2,3]); print _lerpColor(\"#000000\", \"#FFFFFF00\")\n"));
	}

	[Fact]
	public void UrlCmdRunsAtBoot() {
		// %20 decodes to a space, giving print 6*7; the URL is cleared in finally so later boots
		// see none.
		Application.absoluteURL = "https://host/page?x=1&cmd=print%206*7#top";
		try {
			Player.Boot();
		} finally {
			Application.absoluteURL = "";
		}
		Assert.Contains("]print 6*7\n42", Player.Screen());
	}
}
