// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public abstract class Disk : UnityEngine.MonoBehaviour {
	public string ReadText(string path) { throw new System.NotImplementedException(); }
	public List<string> ReadLines(string path) { throw new System.NotImplementedException(); }
	public byte[] ReadBinary(string path) { throw new System.NotImplementedException(); }
	public void WriteText(string path, string text) { throw new System.NotImplementedException(); }
	public void WriteLines(string path, List<string> lines) { throw new System.NotImplementedException(); }
	public void WriteBinary(string path, byte[] data) { throw new System.NotImplementedException(); }
	public bool IsWriteable() { throw new System.NotImplementedException(); }
	public bool Delete(string path, out string errMsg) { throw new System.NotImplementedException(); }
	public bool MakeDir(string path, out string errMsg) { throw new System.NotImplementedException(); }
	public void Close() { throw new System.NotImplementedException(); }
}
