using System;
using System.Buffers.Binary;
using System.Text;

/// <summary>
/// A buffer of bytes, read and written as numbers of each width (in the byte order that
/// littleEndian gives) and as UTF-8 text. The callers check the offsets.
/// </summary>
public class BinaryData {
	public byte[] bytes;
	public bool littleEndian;

	public BinaryData(int length, bool littleEndian) : this(new byte[length], littleEndian) { }

	public BinaryData(byte[] bytes, bool littleEndian) {
		this.bytes = bytes;
		this.littleEndian = littleEndian;
	}

	public byte GetUInt8(int offset) { return bytes[offset]; }
	public void SetUInt8(int offset, byte value) { bytes[offset] = value; }
	public sbyte GetInt8(int offset) { return (sbyte)bytes[offset]; }
	public void SetInt8(int offset, sbyte value) { bytes[offset] = (byte)value; }

	public ushort GetUInt16(int offset) { return (ushort)GetInt16(offset); }
	public void SetUInt16(int offset, ushort value) { SetInt16(offset, (short)value); }
	public short GetInt16(int offset) {
		var s = bytes.AsSpan(offset, 2);
		return littleEndian ? BinaryPrimitives.ReadInt16LittleEndian(s) : BinaryPrimitives.ReadInt16BigEndian(s);
	}
	public void SetInt16(int offset, short value) {
		var s = bytes.AsSpan(offset, 2);
		if (littleEndian) BinaryPrimitives.WriteInt16LittleEndian(s, value); else BinaryPrimitives.WriteInt16BigEndian(s, value);
	}

	public uint GetUInt32(int offset) { return (uint)GetInt32(offset); }
	public void SetUInt32(int offset, uint value) { SetInt32(offset, (int)value); }
	public int GetInt32(int offset) {
		var s = bytes.AsSpan(offset, 4);
		return littleEndian ? BinaryPrimitives.ReadInt32LittleEndian(s) : BinaryPrimitives.ReadInt32BigEndian(s);
	}
	public void SetInt32(int offset, int value) {
		var s = bytes.AsSpan(offset, 4);
		if (littleEndian) BinaryPrimitives.WriteInt32LittleEndian(s, value); else BinaryPrimitives.WriteInt32BigEndian(s, value);
	}

	public float GetSingle(int offset) { return BitConverter.Int32BitsToSingle(GetInt32(offset)); }
	public void SetSingle(int offset, float value) { SetInt32(offset, BitConverter.SingleToInt32Bits(value)); }

	public double GetDouble(int offset) {
		var s = bytes.AsSpan(offset, 8);
		return littleEndian ? BinaryPrimitives.ReadDoubleLittleEndian(s) : BinaryPrimitives.ReadDoubleBigEndian(s);
	}
	public void SetDouble(int offset, double value) {
		var s = bytes.AsSpan(offset, 8);
		if (littleEndian) BinaryPrimitives.WriteDoubleLittleEndian(s, value); else BinaryPrimitives.WriteDoubleBigEndian(s, value);
	}

	/// <summary>
	/// Decodes byteCount bytes from offset as UTF-8, or fewer where the buffer ends first.
	/// </summary>
	public string GetUTF8(int offset, int byteCount) {
		return Encoding.UTF8.GetString(bytes, offset, Math.Min(byteCount, bytes.Length - offset));
	}

	/// <summary>
	/// Writes value as UTF-8 at offset, as much as fits; answers the number of bytes written.
	/// </summary>
	public int SetUTF8(int offset, string value) {
		byte[] data = Encoding.UTF8.GetBytes(value);
		int count = Math.Min(data.Length, bytes.Length - offset);
		Array.Copy(data, 0, bytes, offset, count);
		return count;
	}
}
