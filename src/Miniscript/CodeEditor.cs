using System;
using System.Collections.Generic;
using UnityEngine;

namespace Miniscript {

/// <summary>
/// The program editor.  While its container is active it takes the keys: typing, Return,
/// Backspace and the arrows edit the program's lines at the caret; Escape or control-C closes
/// it (keeping the changes), control-R closes it and runs the program, and control-Z reverts
/// to the program as it was when the editor opened.
/// </summary>
public class CodeEditor : MonoBehaviour {
	public struct TextPosition {
		public int line;
		public int offset;
		public TextPosition(int line, int offset) {
			this.line = line;
			this.offset = offset;
		}
	}

	/// <summary>Colours by name, as env.editorColors sets them.</summary>
	public Dictionary<string, Color> colors = new Dictionary<string, Color>();

	List<string> lines = new List<string> { "" };
	TextPosition caret;
	Event opener;	// the key event that opened the editor (as the console's command), not for the editor

	/// <summary>The program; setting it keeps the caret where it was, as far as the new text allows.</summary>
	public string source {
		get { return string.Join("\n", lines); }
		set {
			lines = new List<string>((value ?? "").Replace("\r\n", "\n").Split('\n'));
			MoveCaretToPosition(caret);
		}
	}

	public string[] sourceArray { get { return lines.ToArray(); } }

	public TextPosition caretPosition { get { return caret; } }

	public void MoveCaretToPosition(TextPosition pos) {
		caret.line = Math.Max(0, Math.Min(pos.line, lines.Count - 1));
		caret.offset = Math.Max(0, Math.Min(pos.offset, lines[caret.line].Length));
	}

	protected void OnEnable() {
		opener = Event.current;
	}

	protected void OnGUI() {
		Event e = Event.current;
		if (e == null || e == opener || e.type != EventType.KeyDown) return;
		string line = lines[caret.line];
		switch (e.character == '\n' ? KeyCode.Return : e.keyCode) {
		case KeyCode.Escape:
			Close(false);
			return;
		case KeyCode.Return: case KeyCode.KeypadEnter:
			lines[caret.line] = line.Substring(0, caret.offset);
			lines.Insert(caret.line + 1, line.Substring(caret.offset));
			MoveCaretToPosition(new TextPosition(caret.line + 1, 0));
			return;
		case KeyCode.Backspace:
			if (caret.offset > 0) {
				lines[caret.line] = line.Remove(--caret.offset, 1);
			} else if (caret.line > 0) {
				int len = lines[caret.line - 1].Length;
				lines[caret.line - 1] += line;
				lines.RemoveAt(caret.line);
				MoveCaretToPosition(new TextPosition(caret.line - 1, len));
			}
			return;
		case KeyCode.LeftArrow:
			if (caret.offset > 0) caret.offset--;
			else if (caret.line > 0) MoveCaretToPosition(new TextPosition(caret.line - 1, int.MaxValue));
			return;
		case KeyCode.RightArrow:
			if (caret.offset < line.Length) caret.offset++;
			else if (caret.line < lines.Count - 1) MoveCaretToPosition(new TextPosition(caret.line + 1, 0));
			return;
		case KeyCode.UpArrow:
			MoveCaretToPosition(new TextPosition(caret.line - 1, caret.offset));
			return;
		case KeyCode.DownArrow:
			MoveCaretToPosition(new TextPosition(caret.line + 1, caret.offset));
			return;
		}
		// Control keys arrive as a control character, or as a letter with the Control modifier.
		char c = e.character;
		if (e.control && e.keyCode >= KeyCode.A && e.keyCode <= KeyCode.Z) c = (char)(e.keyCode - KeyCode.A + 1);
		if (c == (char)3) Close(false);
		else if (c == (char)18) Close(true);
		else if (c == (char)26) FindObjectOfType<Shell>().Revert();
		else if (c >= ' ' || c == '\t') {
			lines[caret.line] = line.Insert(caret.offset++, c.ToString());
		}
	}

	/// <summary>Keeps the program in _source and closes the editor, then runs the program if asked.</summary>
	void Close(bool andRun) {
		Shell shell = FindObjectOfType<Shell>();
		shell.SaveEditorToMemory();
		shell.CloseEditor();
		if (andRun) shell.Run();
	}
}

}
