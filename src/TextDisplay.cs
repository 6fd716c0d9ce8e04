// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class TextDisplay : DisplayBase {
	public string delimiter;
	public int rows;
	public void Clear() { throw new System.NotImplementedException(); }
	public void Print(string s) { throw new System.NotImplementedException(); }
	public void NextLine() { throw new System.NotImplementedException(); }
	public void SetCursor(int row, int col) { throw new System.NotImplementedException(); }
	public RowCol GetCursor() { throw new System.NotImplementedException(); }
}
