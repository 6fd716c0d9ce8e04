using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyboard input for the shell.  While a line is being input (StartInput), keys are echoed and
/// edited on the text display; Return hands the line to the shell.  Otherwise keys go to
/// keyBuffer, and StartInput takes what is waiting there as typed-ahead input.  Control-C goes
/// to controlCHandler either way.
/// </summary>
public class Console : MonoBehaviour {
	public TextDisplay display;
	public Queue<char> keyBuffer = new Queue<char>();
	public Func<bool> controlCHandler;
	public Func<string, string> autocompCallback;

	bool inputInProgress;
	string input = "";
	int caret;			// index in input of the insertion point
	int startPos;		// screen position (see LinearPos) where the input begins
	string prompt = "";	// what stood before the input on its row

	protected void OnGUI() {
		var e = Event.current;
		if (e != null && e.type == EventType.KeyDown) HandleKey(e);
	}

	/// <summary>
	/// Handles one key event (from OnGUI or FakeKeyEventDispatcher).
	/// </summary>
	public void HandleKey(Event e) {
		if (!enabled) return;
		char c = e.character;
		KeyCode k = e.keyCode;
		if (k == KeyCode.Return || k == KeyCode.KeypadEnter || c == '\r') c = '\n';
		else if (c == 0) {
			switch (k) {
			case KeyCode.Backspace: c = (char)8; break;
			case KeyCode.Tab: c = (char)9; break;
			case KeyCode.Escape: c = (char)27; break;
			case KeyCode.Delete: c = (char)127; break;
			case KeyCode.LeftArrow: c = (char)17; break;
			case KeyCode.RightArrow: c = (char)18; break;
			case KeyCode.UpArrow: c = (char)19; break;
			case KeyCode.DownArrow: c = (char)20; break;
			case KeyCode.Home: c = (char)1; break;
			case KeyCode.End: c = (char)5; break;
			default: return;	// (a modifier or other key with no character)
			}
		}
		if (Shell.instance != null) Shell.instance.Poke();
		HandleChar(c);
	}

	void HandleChar(char c) {
		if (c == (char)3) {
			if ((controlCHandler == null || !controlCHandler()) && !inputInProgress) keyBuffer.Enqueue(c);
			return;
		}
		if (!inputInProgress) {
			keyBuffer.Enqueue(c);
			return;
		}
		switch (c) {
		case '\n':
			SetCaretPos(input.Length);
			if (input.Length == 0 || (startPos + input.Length) % display.cols != 0) display.NextLine();	// (a full row has wrapped already)
			inputInProgress = false;
			Shell.instance.HandleCommand(input);
			return;
		case (char)8:
			if (caret == 0) return;
			input = input.Remove(caret - 1, 1);
			caret--;
			break;
		case (char)127:
			if (caret >= input.Length) return;
			input = input.Remove(caret, 1);
			break;
		case (char)17: if (caret > 0) caret--; break;
		case (char)18: if (caret < input.Length) caret++; break;
		case (char)1: caret = 0; break;
		case (char)5: caret = input.Length; break;
		case (char)9:
			string suggestion = autocompCallback == null ? null : autocompCallback(input.Substring(0, caret));
			if (string.IsNullOrEmpty(suggestion)) return;
			Insert(suggestion);
			break;
		default:
			if (c < ' ') return;
			Insert(c.ToString());
			break;
		}
		Redraw();
	}

	void Insert(string s) {
		input = input.Insert(caret, s);
		caret += s.Length;
	}

	// Cells count from the top-left cell, row by row, so the input's cells run on in order.
	int LinearPos(RowCol rc) {
		return (display.rows - 1 - rc.row) * display.cols + rc.col;
	}

	void SetCaretPos(int index) {
		int pos = startPos + index;
		display.SetCursor(display.rows - 1 - pos / display.cols, pos % display.cols);
	}

	/// <summary>
	/// Reprints the input line (and a blank after it, to erase a deleted character), then puts
	/// the cursor at the caret.  If printing scrolled the display, the start moves up with it.
	/// </summary>
	void Redraw() {
		SetCaretPos(0);
		display.Print(input + " ");
		startPos = LinearPos(display.GetCursor()) - input.Length - 1;
		SetCaretPos(caret);
	}

	/// <summary>
	/// Begins taking a line of input at the cursor, starting with any typed-ahead keys.
	/// </summary>
	public void StartInput() {
		inputInProgress = true;
		input = "";
		caret = 0;
		if (display.GetCursor().col >= display.cols) display.NextLine();	// (a full row: start below it)
		var cursor = display.GetCursor();
		prompt = display.GetRowText(cursor.row).Substring(0, cursor.col);
		startPos = LinearPos(cursor);
		while (inputInProgress && keyBuffer.Count > 0) HandleChar(keyBuffer.Dequeue());
	}

	/// <summary>
	/// Drops the line being input, leaving the cursor after it.
	/// </summary>
	public void AbortInput() {
		if (inputInProgress) SetCaretPos(input.Length);
		inputInProgress = false;
		input = "";
	}

	/// <summary>
	/// Prints other output while a line is being input: below the input, which then starts
	/// again (after its prompt) on the row after the output.
	/// </summary>
	public void PrintBelowInput(string s) {
		SetCaretPos(input.Length);
		if (display.GetCursor().col != 0) display.NextLine();
		display.Print(s);
		if (display.GetCursor().col != 0) display.NextLine();
		display.Print(prompt);
		startPos = LinearPos(display.GetCursor());
		Redraw();
	}

	public bool InputInProgress() {
		return inputInProgress;
	}

	/// <summary>
	/// Types the given text as if from the keyboard.
	/// </summary>
	public void TypeInput(string s) {
		foreach (char c in s) HandleChar(c);
	}
}
