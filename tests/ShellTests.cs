/*
 * Tests the shell's console and commands on the booted player and compares the screen text Run
 * returns, where "]" is the prompt. The usr field initializer runs before the constructor body, so
 * each test's boot uses the "shell" temporary folder as /usr.
 */
using System.IO;
using Miniscript;
using UnityEngine;
using Xunit;

/// <summary>The shell's commands and console, through the booted program.</summary>
public class ShellTests {
	readonly string usr = Script.Usr("shell");

	public ShellTests() {
		Player.Boot();
	}

	[Fact]
	public void CommandFillingARowIsFollowedByItsOutput() {
		string cmd = "print \"" + new string('c', 59) + "\"";	// 67 characters after the prompt: a full row
		var screen = Player.Run(cmd + "\n");
		Assert.EndsWith("]" + cmd + "\n" + new string('c', 59) + "\n]", screen);
	}

	[Fact]
	public void LoadPutsTheEditorCaretAtTheTop() {
		File.WriteAllText(Path.Combine(usr, "three.ms"), "a = 1\nb = 2\nc = 3");
		Player.Run("load \"three\"\nedit\n");
		var editor = Shell.instance.codeEditorContainer.GetComponentInChildren<CodeEditor>(true);
		editor.MoveCaretToPosition(new CodeEditor.TextPosition(2, 3));
		Engine.QueueEvent(new Event { type = EventType.KeyDown, keyCode = KeyCode.Escape });
		Player.Frames(2);
		Player.Run("load \"three\"\n");
		Assert.Equal((0, 0), (editor.caretPosition.line, editor.caretPosition.offset));
	}

	[Fact]
	public void OutputDuringLineInputGoesBelowTheInput() {
		// Without a newline, "print 1" stays as open line input. A line printed from C# meanwhile
		// must appear above it, and "+2\n" finishes the input as "print 1+2".
		Player.Run("print 1");
		Shell.instance.PrintLine("Warning: from C#");
		Assert.Equal("]print 1\nWarning: from C#\n]print 1+2\n3\n]", Player.Run("+2\n"));
	}

	[Fact]
	public void ControlCAtAnIdlePromptNamesNoLine() {
		// "\x03" is control-C. At an idle prompt it prints BREAK with no line number.
		Assert.Equal("]BREAK\n]x = 1\n]BREAK\n]", Player.Run("\x03x = 1\n\x03"));
	}

	[Fact]
	public void RefusedControlCAtThePromptIsDropped() {
		Player.Run("env.bootOpts = {\"controlC\": 0}\n\x03");
		Assert.Empty(Shell.instance.console.keyBuffer);		// (queued, the next prompt looped on it)
		Assert.EndsWith("]print 5\n5\n]", Player.Run("print 5\n"));
	}

	[Fact]
	public void InputAfterAPromptFillingTheBottomRowStartsBelowIt() {
		// 68 characters of prompt fill the bottom row, so the typed "abc" is expected on the row
		// below.
		var screen = Player.Run("text.row = 0; x = input(\"p\" * 68)\nabc\nprint x\n");
		Assert.EndsWith(new string('p', 68) + "\nabc\n]print x\nabc\n]", screen);
	}
}
