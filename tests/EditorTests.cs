/*
 * Drives the booted player's code editor by queuing key events, then checks its lines, caret and
 * colors or runs the edited program. Each test starts from its own boot with prog.ms holding print
 * 1.
 */
using System.IO;
using Miniscript;
using UnityEngine;
using Xunit;

/// <summary>The code editor, through the booted program: keys go to it as the player types them.</summary>
public class EditorTests {
	public EditorTests() {
		File.WriteAllText(Path.Combine(Script.Usr("editor"), "prog.ms"), "print 1");
		Player.Boot();
	}

	static CodeEditor Editor => Shell.instance.codeEditorContainer.GetComponentInChildren<CodeEditor>(true);

	static void Keys(string s, KeyCode key = KeyCode.None) {
		// A named key is queued before the characters, and '\n' goes as Return carrying its
		// character.
		if (key != KeyCode.None) Engine.QueueEvent(new Event { type = EventType.KeyDown, keyCode = key });
		foreach (char c in s) Engine.QueueEvent(new Event { type = EventType.KeyDown,
			keyCode = c == '\n' ? KeyCode.Return : KeyCode.None, character = c });
		Player.Frames(2);
	}

	[Fact]
	public void EditAddsTypedLinesThenRunRunsThem() {
		Player.Run("load \"prog.ms\"\nedit\n");
		Assert.Equal(new[] { "print 1" }, Editor.sourceArray);
		Keys("print 0\n");
		// After print 0 and Return the caret starts the line holding print 1, and LeftArrow moves
		// it to the end of print 0, so the new line lands between them and run prints 0, 2, 1.
		Keys("\nprint 2", KeyCode.LeftArrow);	// (to the end of the line above)
		Keys("\x03");
		Assert.False(Editor.isActiveAndEnabled);
		Assert.EndsWith("\nprint 2\n]", Player.Run("print _source[1]\n"));
		Assert.EndsWith("\n0\n2\n1\n]", Player.Run("run\n"));
	}

	[Fact]
	public void ResetEditorScrollPosPutsTheCaretAtTheTop() {
		Player.Run("edit\n");
		Keys("a\nb");
		Keys("", KeyCode.Escape);
		Player.Run("edit\n");
		Assert.Equal((1, 1), (Editor.caretPosition.line, Editor.caretPosition.offset));	// kept
		Keys("", KeyCode.Escape);
		Player.Run("_resetEditorScrollPos\n");
		Assert.Equal((0, 0), (Editor.caretPosition.line, Editor.caretPosition.offset));
	}

	[Fact]
	public void ANeverSavedProgramHasNoFileToSaveTo() {
		Player.Run("edit\n");
		Keys("", KeyCode.Escape);
		Assert.False(Shell.instance.SaveEditorContents(true));
	}

	[Fact]
	public void EditorColorsAreApplied() {
		Player.Run("env.editorColors = {\"text\": \"#FF0000\"}\nedit\n");
		Assert.Equal(Color.red, Editor.colors["text"]);
	}

	[Fact]
	public void ControlZRevertsBackspaceJoinsControlRRuns() {
		Player.Run("load \"prog.ms\"\nedit\n");
		Keys("x\n");
		Keys("\x1a");
		Assert.Equal(new[] { "print 1" }, Editor.sourceArray);
		Keys("print 3\nx");
		Keys("", KeyCode.Backspace);
		// The first Backspace removes x, and the second, at the start of the line, joins it to
		// print 3 above.
		Keys("", KeyCode.Backspace);
		Assert.Equal(new[] { "print 3print 1" }, Editor.sourceArray);
		Keys("\n\x12");
		Assert.EndsWith("\n3\n1\n]", Player.Run(""));
	}
}
