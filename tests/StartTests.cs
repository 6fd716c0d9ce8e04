/*
 * Drives the booted program through Player, which types the given characters (control codes
 * included) and returns the screen as text. xUnit builds a new StartTests for each fact, so the
 * constructor reboots before every case. Assertions usually compare only the screen's tail,
 * because earlier output stays on it. Parallel runs are turned off for the assembly, since cases
 * share static state such as Shell.instance.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The start: each job through the booted program, typing lines and reading the screen.
public class StartTests {
	/// <summary>
	/// Runs before each fact. The script setup comes first, then Boot, so each case starts from the
	/// prompt of a fresh program.
	/// </summary>
	public StartTests() {
		Script.Usr("start");
		Player.Boot();
	}

	/// <summary>
	/// Keeps the last n lines. For "a\nb\nc\n]" and n=3, the four pieces start at index 1, giving
	/// "b\nc\n]". If n exceeds the line count, the start clamps to 0 and the count to the whole
	/// array.
	/// </summary>
	static string LastLines(string screen, int n) {
		var lines = screen.Split('\n');
		return string.Join("\n", lines, System.Math.Max(0, lines.Length - n), System.Math.Min(n, lines.Length));
	}

	[Fact]
	public void BootShowsThePrompt() {
		Assert.Equal("]", Player.Screen());
		Assert.EndsWith("\n" + UnityEngine.Application.platform + "\n]", Player.Run("print env.device.platform\n"));
	}

	[Fact]
	public void PrintAndExpressions() {
		// The last three lines are the echoed command, its result and the new prompt.
		Assert.Equal("]print 6*7\n42\n]", LastLines(Player.Run("print 6*7\n"), 3));
		// A bare expression prints its value just as print does.
		Assert.Equal("]6*7\n42\n]", LastLines(Player.Run("6*7\n"), 3));
	}

	[Fact]
	public void EmptyCommandLineGivesAnotherPrompt() {
		Assert.Equal("]\n]", Player.Run("\n"));
	}

	[Fact]
	public void ForBlockAsksForMoreThenRuns() {
		// While the block is open the prompt turns to "...]". Only "end for" runs the loop, and
		// range(1,3) includes both ends, giving 10, 20 and 30.
		Assert.EndsWith("...]", Player.Run("for i in range(1,3)\n"));
		Assert.Equal("10\n20\n30\n]", LastLines(Player.Run("print i*10\nend for\n"), 4));
	}

	[Fact]
	public void ErrorShowsMessageAndLine() {
		var screen = Player.Run("print 1\nprint nosuchvar\n");
		Assert.Contains("nosuchvar", screen);
		Assert.Contains("line 1", screen);
	}

	[Fact]
	public void PromptFunctionSetsThePrompt() {
		var screen = Player.Run("env.prompt = function\nreturn \"$ \"\nend function\n");
		// The function's return value becomes the prompt. The screen text ends in "$" without the
		// space, so trailing spaces don't appear in it (compare "     X" below).
		Assert.EndsWith("\n$", screen);
	}

	[Fact]
	public void InputTakesTheNextLine() {
		// The line after the input call answers it, and that answer is echoed right after the
		// question text.
		var screen = Player.Run("x = input(\"Name? \")\nBob\nprint \"Hi \" + x\n");
		Assert.Contains("Name? Bob\n", screen);
		Assert.Contains("\nHi Bob\n", screen);
	}

	[Fact]
	public void ControlCBreaksALoop() {
		// Control-C arrives while the endless loop runs. The break names the line, and control
		// returns to the prompt.
		var screen = Player.Run("while true; end while\n\x03");
		Assert.Contains("BREAK at line 1", screen);
		Assert.EndsWith("\n]", screen);
	}

	[Fact]
	public void KeyTypedWhileRunningGoesToGetKey() {
		// During the wait the program is still running, so the typed "q" is read by _getKey and
		// not by the command line.
		Assert.Contains("\ngot q\n", Player.Run("wait 1; print \"got \" + _getKey\nq"));
	}

	[Fact]
	public void WriteAndWriteLine() {
		// Write adds no line break, so its pieces join until writeLine ends the line.
		var screen = Player.Run("write \"ab\"; write \"cd\"; writeLine \"ef\"; print \"gh\"\n");
		Assert.Contains("\nabcdef\ngh\n", screen);
	}

	[Fact]
	public void TextClearRowColumnAndColor() {
		var screen = Player.Run("text.clear; text.row = 10; text.column = 5; print \"X\"\n");
		var rows = screen.Split('\n');
		// Rows count up from the bottom, with row 25 at the top of the screen. Row 10 therefore
		// lands at split index 15, and column 5 gives five leading spaces.
		Assert.Equal("     X", rows[25 - 10]);
		screen = Player.Run("text.color = \"#FF0000\"; print text.color; print text.row\n");
		Assert.Contains("\n#FF0000\n", screen);
	}

	[Fact]
	public void OutputMovesToAnotherTextDisplay() {
		var screen = Player.Run("display(2).mode = displayMode.text; text = display(2)\nprint \"moved\"\n");
		// Once text points at display 2, the returned screen is that layer's, holding only the
		// print and its output.
		Assert.Equal("]print \"moved\"\nmoved\n]", screen);
		Assert.Equal(2, Shell.instance.console.display.layerNum);
	}

	[Fact]
	public void SolidColorDisplay() {
		var screen = Player.Run("display(7).mode = displayMode.solidColor; display(7).color = \"#FF0000\"\n" +
			"print display(7).color; print display(7).mode; print display(0).mode\n");
		Assert.Equal("#FF0000\n1\n0\n]", LastLines(screen, 4));
		// A freshly switched solidColor layer reports the 8-digit color #000000FF.
		Assert.EndsWith("\n#000000FF\n]", Player.Run("display(6).mode = displayMode.solidColor; print display(6).color\n"));
		Assert.EndsWith("\n5\n]", Player.Run("display(6).foo = 5; print display(6).foo\n"));	// a key of the script's own is kept
		// The global:: prefix is needed because this method's own name hides the class name.
		Assert.IsType<global::SolidColorDisplay>(DisplayManager.instance.GetDisplay(7));
	}

	[Fact]
	public void LayersKeepTheirDisplaysAcrossModeSwitches() {
		// gfx and the console's text work again after their layers switch mode and back
		var screen = Player.Run("display(5).mode = displayMode.sprite; display(5).mode = displayMode.tile; " +
			"display(5).mode = displayMode.off; display(5).mode = displayMode.pixel\n" +
			"gfx.setPixel 2,2,\"#FF0000\"; print display(5).pixel(2,2)\n" +
			"display(3).mode = displayMode.pixel; display(3).mode = displayMode.text\nprint \"back\"\n");
		// The read-back color carries an alpha byte, FF. This shows that gfx follows layer 5
		// through all the switches.
		Assert.Contains("\n#FF0000FF\n", screen);
		Assert.EndsWith("\nback\n]", screen);
	}

	[Fact]
	public void DisplayModeNamesAndDebugInfo() {
		Assert.Contains("\npixel\n", Player.Run("print displayMode.str(3)\n"));
		Assert.Contains("\nDebug Info:\n", Player.Run("_debugInfo\n"));
	}

	[Fact]
	public void ClassMapsRefuseAssignment() {
		Assert.Contains("protected", Player.Run("TextDisplay.foo = 1\n"));
	}

	[Fact]
	public void RebootRebuildsTheScene() {
		var before = Shell.instance;
		// After a reboot the screen holds only the prompt, and a new Shell object replaces the old
		// one.
		Assert.Equal("]", Player.Run("reboot\n"));
		Assert.NotSame(before, Shell.instance);
	}

	[Fact]
	public void LineEditingAndTabCompletion() {
		// backspace (8), left arrow (17), then Tab (9) completing a global's name
		Assert.Contains("]print 1+2\n3\n", Player.Run("print 12\x11+\n"));
		// The backspace removes the X, and 2 is typed in its place.
		Assert.Contains("]print 1+2\n3\n", Player.Run("print 1+X\b2\n"));
		// Tab expands "abc" to the only matching global, abcdef.
		Assert.Contains("]print abcdef\n5\n", Player.Run("abcdef = 5\nprint abc\t\n"));
	}

	[Fact]
	public void LongOutputWrapsAndScrolls() {
		// Lines wrap at 68 columns, so 70 x's become 68 on one row and 2 on the next.
		Assert.EndsWith("\n" + new string('x', 68) + "\nxx\n]", Player.Run("print \"x\" * 70\n"));
		var screen = Player.Run("for i in range(1,30); print i; end for\n");
		Assert.EndsWith("\n29\n30\n]", screen);
		// Numbers 1 to 30 plus the prompt overflow the screen, so it scrolls. Only the 26 visible
		// rows come back.
		Assert.Equal(26, screen.Split('\n').Length);
	}
}
