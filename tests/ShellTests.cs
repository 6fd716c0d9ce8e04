using System.IO;
using Miniscript;
using UnityEngine;
using Xunit;

/// <summary>The shell's commands and console, through the booted program.</summary>
public class ShellTests {
	readonly string usr = Path.Combine(Path.GetTempPath(), "shell-tests-usr");

	public ShellTests() {
		Directory.CreateDirectory(usr);
		PlayerPrefs.SetString("/usr path", usr);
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
}
