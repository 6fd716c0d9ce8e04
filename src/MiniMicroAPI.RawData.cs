/*
 * Builds the RawData class that scripts use, plus two display helpers. The RawData class is a map
 * built once and cached, whose intrinsics read and write typed values in a byte buffer. Each
 * instance keeps its buffer as a BinaryData inside a ValWrapper under the handle key. len and
 * resize reach that wrapper directly. Every typed getter and setter goes through GetBinaryData,
 * which copies the instance's littleEndian flag onto the buffer before the access and returns its
 * size for bounds checks. A second cached module maps display mode names to numbers and back.
 */
using System;
using System.IO;
using Miniscript;
using UnityEngine;
using UnityEngine.Networking;

public partial class MiniMicroAPI : MonoBehaviour {

	#region RawData

	/// <summary>
	/// Later calls return the cached map. The first call builds it, and the map is shared by every
	/// caller.
	/// </summary>
	public static ValMap RawDataClass() {
		if (rawDataClass != null) return rawDataClass;

		rawDataClass = new ValMap();
		// The handle key starts as null, so an instance with no buffer of its own finds null here.
		// len then answers false, and the typed accessors see a size of 0.
		rawDataClass.map[_handle] = null;
		// The class defaults to little-endian. An instance or subclass can override this flag,
		// because GetBinaryData reads it from self on every access.
		rawDataClass["littleEndian"] = ValNumber.one;

		Intrinsic f;
		f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("RawData required for self parameter");
			var handleWrapper = self.Lookup(_handle) as ValWrapper;
			// With no buffer, len returns false rather than 0, so scripts can tell "never sized"
			// apart from a real length.
			if (handleWrapper == null) return Intrinsic.Result.False;

			var data = handleWrapper.content as BinaryData;
			if (data == null || data.bytes == null) return Intrinsic.Result.False;

			return new Intrinsic.Result(data.bytes.Length);
		};
		rawDataClass["len"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		// Calling resize with no count gives a 32-byte buffer.
		f.AddParam("bytes", 32);
		f.code = (context, partialResult) =>
		{
			var self = context.GetVar("self") as ValMap;
			if (self == null) throw new RuntimeException("RawData required for self parameter");
			var bytes = MiniscriptUtils.GetInt(context.variables, "bytes", 32);
			if (bytes < 0) throw new RuntimeException("bytes parameter must be >= 0");

			BinaryData data = null;
			int curSize = 0;
			var handleWrapper = self.Lookup(_handle) as ValWrapper;
			if (handleWrapper != null) data = handleWrapper.content as BinaryData;

			if (data != null) curSize = data.bytes.Length;
			// Asking for the current size returns at once and keeps the existing buffer object and
			// its contents untouched.
			if (curSize == bytes) return Intrinsic.Result.Null;	// already the right size

			BinaryData newData = null;	// represents no BinaryData
			if (bytes > 0) {
				// A fresh buffer is always allocated, and old bytes are copied up to the smaller
				// of the two sizes. Growing 4 to 10 copies 4 bytes and leaves the last 6 as new;
				// shrinking 10 to 4 keeps only the first 4.
				newData = new BinaryData(bytes, true);
				if (data != null) {
					Array.Copy(data.bytes, newData.bytes,
						bytes < curSize ? bytes : curSize);
				}
			}

			// Resizing to 0 removes the buffer entirely, so len afterwards returns false instead
			// of 0.
			if (newData == null) self.map[_handle] = null;	// no BinaryData
			else self.map[_handle] = new ValWrapper(newData);

			return Intrinsic.Result.Null;
		};
		rawDataClass["resize"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			// A negative offset counts back from the end: with size 10, offset -1 becomes 9 and
			// -10 becomes 0.
			if (offset < 0) offset += size;
			// When there is no buffer, size is 0, so every offset throws here before the null data
			// is ever used.
			if (offset < 0 || offset >= size) throw new IndexException();
			return new Intrinsic.Result((int)data.GetUInt8(offset));
		};
		rawDataClass["byte"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetInt(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset >= size) throw new IndexException();
			// Only the low 8 bits of value are stored, so 300 is written as 44.
			data.SetUInt8(offset, (byte)value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setByte"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset >= size) throw new IndexException();
			return new Intrinsic.Result((int)data.GetInt8(offset));
		};
		rawDataClass["sbyte"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetInt(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset >= size) throw new IndexException();
			// Like setByte, this keeps the low 8 bits, read back as signed by sbyte; 200 reads
			// back as -56.
			data.SetInt8(offset, (sbyte)value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setSbyte"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			// Two-byte values need offset+2 within the buffer: with size 10, offset 8 is allowed
			// and offset 9 throws. A negative offset maps the same way, so -2 reads the last two
			// bytes and -1 throws.
			if (offset < 0 || offset+2 > size) throw new IndexException();
			return new Intrinsic.Result((int)data.GetUInt16(offset));
		};
		rawDataClass["ushort"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetInt(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+2 > size) throw new IndexException();
			// Only the low 16 bits are kept, so 70000 is stored as 4464.
			data.SetUInt16(offset, (ushort)value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setUshort"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+2 > size) throw new IndexException();
			return new Intrinsic.Result((int)data.GetInt16(offset));
		};
		rawDataClass["short"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetInt(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+2 > size) throw new IndexException();
			data.SetInt16(offset, (short)value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setShort"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			// Four-byte reads need offset+4 within size; with size 10 the last valid offset is 6,
			// or -4 from the end.
			if (offset < 0 || offset+4 > size) throw new IndexException();
			// The unsigned 32-bit value is returned as a double, since values above 2147483647 do
			// not fit the int result the 8- and 16-bit getters use.
			return new Intrinsic.Result((double)data.GetUInt32(offset));
		};
		rawDataClass["uint"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			// The value is read as a double rather than an int, so unsigned values above the int
			// range reach the uint cast.
			var value = MiniscriptUtils.GetDouble(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+4 > size) throw new IndexException();
			Debug.Log(string.Format("setUint: value={0}, cast to uint is {1}", value, (uint)value));
			data.SetUInt32(offset, (uint)value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setUint"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+4 > size) throw new IndexException();
			// A signed 32-bit value always fits an int, so no widening is needed, unlike uint.
			return new Intrinsic.Result(data.GetInt32(offset));
		};
		rawDataClass["int"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetInt(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+4 > size) throw new IndexException();
			data.SetInt32(offset, value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setInt"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+4 > size) throw new IndexException();
			return new Intrinsic.Result((double)data.GetSingle(offset));
		};
		rawDataClass["float"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			// The value is taken as a float, so a script number is rounded to single precision
			// before it is stored in the 4 bytes.
			var value = MiniscriptUtils.GetFloat(context.variables, "value", 0f);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+4 > size) throw new IndexException();
			data.SetSingle(offset, value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setFloat"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			// Eight bytes are needed: with size 10, only offsets 0, 1 and 2 (or -10 to -8) are
			// valid.
			if (offset < 0 || offset+8 > size) throw new IndexException();
			return new Intrinsic.Result(data.GetDouble(offset));
		};
		rawDataClass["double"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", ValNumber.zero);
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetDouble(context.variables, "value", 0);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			if (offset < 0 || offset+8 > size) throw new IndexException();
			data.SetDouble(offset, value);
			return Intrinsic.Result.Null;
		};
		rawDataClass["setDouble"] = f.GetFunc();


		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("bytes", new ValNumber(-1));
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var bytes = MiniscriptUtils.GetInt(context.variables, "bytes", -1);
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			// A negative byte count means "to the end". With size 10 and offset 4, 6 bytes are
			// decoded; a count past the end is cut to it.
			if (bytes < 0) bytes = size - offset;
			// The range check comes after the byte count is filled in. An offset equal to size,
			// including any offset on an empty buffer, throws rather than giving an empty string.
			if (offset < 0 || offset >= size || bytes < 0) throw new IndexException();
			return new Intrinsic.Result(data.GetUTF8(offset, bytes));
		};
		rawDataClass["utf8"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("offset", ValNumber.zero);
		f.AddParam("value", "");
		f.code = (context, partialResult) => {
			var offset = MiniscriptUtils.GetInt(context.variables, "offset", 0);
			var value = MiniscriptUtils.GetString(context.variables, "value", null);
			// A missing or empty string returns false before the buffer is looked at, so no index
			// check happens in that case.
			if (string.IsNullOrEmpty(value)) return Intrinsic.Result.False;
			BinaryData data;
			var size = GetBinaryData(context, out data);
			if (offset < 0) offset += size;
			// Only the start offset is checked here; the string's length is not compared with the
			// room left.
			if (offset < 0 || offset >= size) throw new IndexException();
			return new Intrinsic.Result(data.SetUTF8(offset, value));
		};
		rawDataClass["setUtf8"] = f.GetFunc();

		// The override is installed only after every member above is added, so those setup
		// assignments happen first.
		rawDataClass.assignOverride = DisallowAllAssignment;
		return rawDataClass;
	}

	/// <summary>
	/// Returns the buffer size and hands out the BinaryData; both are 0 and null when self has no
	/// wrapped buffer. Callers rely on the size being 0 so that their offset checks throw before
	/// data is used. A self that is not a map throws at once.
	/// </summary>
	private static int GetBinaryData(TAC.Context context, out BinaryData data) {
		var self = context.GetVar("self") as ValMap;
		if (self == null) throw new RuntimeException("RawData required for self parameter");
		data = null;
		var handleWrapper = self.Lookup(_handle) as ValWrapper;
		if (handleWrapper != null) data = handleWrapper.content as BinaryData;
		if (data == null) return 0;
		// The flag is copied onto the shared buffer on every access, so a change to littleEndian
		// on the instance affects the next read or write.
		data.littleEndian = self.Lookup(_littleEndian).BoolValue();
		return data.bytes.Length;
	}

	#endregion

	#region DisplayManager

	/// <summary>
	/// Returns false only when self is not a map. Otherwise it reuses the TileDisplay already
	/// wrapped under the handle, or creates a new one.
	/// </summary>
	private static bool GetTileDisplay(TAC.Context context, out TileDisplay display) {
		display = null;
		var self = context.GetVar("self") as ValMap;
		if (self == null) return false;
		var handleWrapper = self.Lookup(_handle) as ValWrapper;
		if (handleWrapper != null && handleWrapper.content is TileDisplay) {
			display = handleWrapper.content as TileDisplay;
		} else {
			// A new tile display is stored on self under the handle and given self through SetMap.
			// Later calls with the same map then find and reuse it instead of creating another.
			display = DisplayManager.instance.CreateDisplay(DisplayManager.Mode.Tile) as TileDisplay;
			self.SetElem(_handle, new ValWrapper(display));
			display.SetMap(self);
		}
		return display != null;
	}

	/// <summary>
	/// Built once and cached like the RawData class. The numbers must match the DisplayManager.Mode
	/// values, because str below turns a number back into a name by casting those enum members.
	/// </summary>
	private static ValMap DisplayModeModule() {
		if (displayModeModule != null) return displayModeModule;
		displayModeModule = new ValMap();
		displayModeModule.assignOverride = DisallowAllAssignment;

		// Entries are not in numeric order: text is 2 and pixel is 3.
		displayModeModule["off"] = new ValNumber(0); // DisplayManager.Mode.Off
		displayModeModule["solidColor"] = new ValNumber(1); // DisplayManager.Mode.SolidColor
		displayModeModule["pixel"] = new ValNumber(3); // DisplayManager.Mode.Pixel
		displayModeModule["text"] = new ValNumber(2); // DisplayManager.Mode.Text
		displayModeModule["tile"] = new ValNumber(4); // DisplayManager.Mode.Tile
		displayModeModule["sprite"] = new ValNumber(5); // DisplayManager.Mode.Sprite

		var str = Intrinsic.Create("");
		str.AddParam("mode");
		str.code = (TAC.Context context, Intrinsic.Result partialResult) => {
			// The mode is read as an int, and the switch compares it with each Mode cast to int.
			var mode = context.GetLocalInt("mode");
			// A number that matches no mode, such as 7, yields "?".
			string modeName = "?";
			switch (mode) {
				case (int)DisplayManager.Mode.Off: modeName = "off"; break;
				case (int)DisplayManager.Mode.SolidColor: modeName = "solidColor"; break;
				case (int)DisplayManager.Mode.Text: modeName = "text"; break;
				case (int)DisplayManager.Mode.Pixel: modeName = "pixel"; break;
				case (int)DisplayManager.Mode.Tile: modeName = "tile"; break;
				case (int)DisplayManager.Mode.Sprite: modeName = "sprite"; break;
			}
			return new Intrinsic.Result(new ValString(modeName), true);	// (temporary string)
		};
		displayModeModule["str"] = str.GetFunc();

		return displayModeModule;
	}

	#endregion
}
