using System;
using System.Collections.Generic;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {

	/// <summary>An open file: its text, read and written at a position, saved on close.</summary>
	class FileHandle {
		public Disk disk;
		public string path;
		public string text;
		public int pos;
		public bool dirty;
	}

	static FileHandle GetFileHandle(TAC.Context context) {
		var self = context.GetVar("self") as ValMap;
		Value w = null;
		if (self != null) self.map.TryGetValue(_handle, out w);
		var handle = w is ValWrapper ? ((ValWrapper)w).content as FileHandle : null;
		if (handle == null) throw new RuntimeException("FileHandle: file not open");
		return handle;
	}

	static Intrinsic.Result FileWrite(TAC.Context context, string suffix) {
		var h = GetFileHandle(context);
		Value s = context.GetVar("s");
		string str = (s == null ? "" : s.ToString()) + suffix;
		int end = h.pos + str.Length;
		h.text = h.text.Substring(0, h.pos) + str + (end < h.text.Length ? h.text.Substring(end) : "");
		h.pos = end;
		h.dirty = true;
		return Intrinsic.Result.Null;
	}

	/// <summary>
	/// The file module: open, import and export.
	/// </summary>
	public static ValMap FileModule() {
		if (fileModule != null) return fileModule;
		fileModule = new ValMap();
		fileModule.assignOverride = DisallowAllAssignment;

		// file.open(path, mode): mode "r" (read), "r+" (read and write), "w" (new file), "a" (append)
		Intrinsic f = Intrinsic.Create("");
		f.AddParam("path");
		f.AddParam("mode", "r");
		f.code = (context, partialResult) => {
			var shell = context.interpreter.hostData as Shell;
			string error;
			string path = shell.ResolvePath(context.GetLocalString("path", ""), out error);
			if (path == null) return new Intrinsic.Result(error);
			Disk disk = FileUtils.GetDisk(ref path);
			if (disk == null) return Intrinsic.Result.Null;
			string mode = context.GetLocalString("mode", "r");
			string text = mode.StartsWith("w") ? "" : disk.ReadText(path);
			if (text == null) {
				if (mode.StartsWith("r")) return Intrinsic.Result.Null;
				text = "";
			}
			var handle = new FileHandle { disk = disk, path = path, text = text, pos = mode.StartsWith("a") ? text.Length : 0 };
			var map = new ValMap();
			map.SetElem(ValString.magicIsA, FileHandleClass());
			map.map[_handle] = new ValWrapper(handle);
			return new Intrinsic.Result(map);
		};
		fileModule["open"] = f.GetFunc();

		// file.import(path): copy a file of the working folder onto the disk
		f = Intrinsic.Create("");
		f.AddParam("path");
		f.code = (context, partialResult) => {
			ImportFile(context.interpreter.hostData as Shell, context.GetLocalString("path", ""));
			return Intrinsic.Result.Null;
		};
		fileModule["import"] = f.GetFunc();

		// file.export(path): copy a disk file into the working folder
		f = Intrinsic.Create("");
		f.AddParam("path");
		f.code = (context, partialResult) => {
			ExportFile(context.interpreter.hostData as Shell, context.GetLocalString("path", ""));
			return Intrinsic.Result.Null;
		};
		fileModule["export"] = f.GetFunc();
		return fileModule;
	}

	/// <summary>
	/// The FileHandle class that file.open returns.
	/// </summary>
	public static ValMap FileHandleClass() {
		if (fileHandleClass != null) return fileHandleClass;
		fileHandleClass = new ValMap();

		Intrinsic f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("s");
		f.code = (context, partialResult) => FileWrite(context, "");
		fileHandleClass["write"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("s");
		f.code = (context, partialResult) => FileWrite(context, "\n");
		fileHandleClass["writeLine"] = f.GetFunc();

		// read(codePointCount): that many characters, or (by default) the rest of the file
		f = Intrinsic.Create("");
		f.AddParam("self");
		f.AddParam("codePointCount", -1);
		f.code = (context, partialResult) => {
			var h = GetFileHandle(context);
			int n = context.GetLocalInt("codePointCount", -1);
			if (n < 0 || h.pos + n > h.text.Length) n = h.text.Length - h.pos;
			string s = h.text.Substring(h.pos, n);
			h.pos += n;
			return new Intrinsic.Result(s);
		};
		fileHandleClass["read"] = f.GetFunc();

		// readLine: the next line without its line break, or null at the end
		f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			var h = GetFileHandle(context);
			if (h.pos >= h.text.Length) return Intrinsic.Result.Null;
			int eol = h.text.IndexOf('\n', h.pos);
			if (eol < 0) eol = h.text.Length;
			string line = h.text.Substring(h.pos, eol - h.pos).TrimEnd('\r');
			h.pos = eol + 1;
			return new Intrinsic.Result(line);
		};
		fileHandleClass["readLine"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			var h = GetFileHandle(context);
			return h.pos >= h.text.Length ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		fileHandleClass["atEnd"] = f.GetFunc();

		// close: save what was written, and let go of the file
		f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			var h = GetFileHandle(context);
			if (h.dirty) h.disk.WriteText(h.path, h.text);
			(context.GetVar("self") as ValMap).map.Remove(_handle);
			return Intrinsic.Result.Null;
		};
		fileHandleClass["close"] = f.GetFunc();
		return fileHandleClass;
	}
}
