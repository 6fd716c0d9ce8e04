using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disk: a mountable file store (/sys, /usr, /usr2).  Paths given to a disk are
/// relative to its root, with '/' separators (as FileUtils.GetDisk leaves them).
/// A file that does not exist reads as null.
/// </summary>
public abstract class Disk : MonoBehaviour {
	public abstract byte[] ReadBinary(string path);
	public abstract void WriteBinary(string path, byte[] data);
	public abstract bool IsWriteable();
	public abstract bool Delete(string path, out string errMsg);
	public abstract bool MakeDir(string path, out string errMsg);
	public virtual void Close() {}

	public string ReadText(string path) {
		byte[] data = ReadBinary(path);
		return data == null ? null : new System.IO.StreamReader(new System.IO.MemoryStream(data), System.Text.Encoding.UTF8).ReadToEnd();
	}

	public List<string> ReadLines(string path) {
		string text = ReadText(path);
		if (text == null) return null;
		var lines = new List<string>(text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
		if (lines.Count > 1 && lines[lines.Count - 1] == "") lines.RemoveAt(lines.Count - 1);	// a final newline ends the last line
		return lines;
	}

	public void WriteText(string path, string text) {
		WriteBinary(path, System.Text.Encoding.UTF8.GetBytes(text ?? ""));
	}

	public void WriteLines(string path, List<string> lines) {
		WriteText(path, string.Join("\n", lines));
	}
}
