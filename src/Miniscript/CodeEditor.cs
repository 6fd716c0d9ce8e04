// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace Miniscript {
public class CodeEditor : UnityEngine.MonoBehaviour {
	public string source { get; set; }
	public string[] sourceArray { get; }
	public void MoveCaretToPosition(TextPosition pos) { throw new System.NotImplementedException(); }
	public struct TextPosition {
		public TextPosition(int line, int offset) { this = default; }
	}
}
}
