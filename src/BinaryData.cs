// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class BinaryData {
	public byte[] bytes;
	public bool littleEndian;
	public BinaryData(int length, bool littleEndian) { }
	public BinaryData(byte[] bytes, bool littleEndian) { }
	public byte GetUInt8(int offset) { throw new System.NotImplementedException(); }
	public void SetUInt8(int offset, byte value) { throw new System.NotImplementedException(); }
	public sbyte GetInt8(int offset) { throw new System.NotImplementedException(); }
	public void SetInt8(int offset, sbyte value) { throw new System.NotImplementedException(); }
	public ushort GetUInt16(int offset) { throw new System.NotImplementedException(); }
	public void SetUInt16(int offset, ushort value) { throw new System.NotImplementedException(); }
	public short GetInt16(int offset) { throw new System.NotImplementedException(); }
	public void SetInt16(int offset, short value) { throw new System.NotImplementedException(); }
	public uint GetUInt32(int offset) { throw new System.NotImplementedException(); }
	public void SetUInt32(int offset, uint value) { throw new System.NotImplementedException(); }
	public int GetInt32(int offset) { throw new System.NotImplementedException(); }
	public void SetInt32(int offset, int value) { throw new System.NotImplementedException(); }
	public float GetSingle(int offset) { throw new System.NotImplementedException(); }
	public void SetSingle(int offset, float value) { throw new System.NotImplementedException(); }
	public double GetDouble(int offset) { throw new System.NotImplementedException(); }
	public void SetDouble(int offset, double value) { throw new System.NotImplementedException(); }
	public string GetUTF8(int offset, int byteCount) { throw new System.NotImplementedException(); }
	public int SetUTF8(int offset, string value) { throw new System.NotImplementedException(); }
}
