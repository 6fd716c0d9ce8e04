using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Ionic.Zip;

/// <summary>
/// ZipDiskBase: a disk kept in a zip archive (.minidisk).  Entry names are the
/// disk paths; directories are entries ending in '/'.  Each change is saved at once.
/// </summary>
public abstract class ZipDiskBase : Disk {
	protected ZipFile zip;

	/// <summary>Write the archive out after a change.</summary>
	protected virtual void Save() {
		zip.Save();
	}

	public override byte[] ReadBinary(string path) {
		ZipEntry e = zip[path];
		if (e == null || e.IsDirectory) return null;
		using (var stream = new MemoryStream()) {
			e.Extract(stream);
			return stream.ToArray();
		}
	}

	public override void WriteBinary(string path, byte[] data) {
		zip.UpdateEntry(path, data);
		Save();
	}

	public override bool IsWriteable() {
		return true;
	}

	public override bool Delete(string path, out string errMsg) {
		errMsg = null;
		ZipEntry e = zip[path] ?? zip[path + "/"];
		if (e == null) errMsg = "File not found";
		else if (e.IsDirectory && zip.EntryFileNames.Count(n => n.StartsWith(e.FileName)) > 1) errMsg = "Directory not empty";
		else {
			zip.RemoveEntry(e);
			Save();
		}
		return errMsg == null;
	}

	public override bool MakeDir(string path, out string errMsg) {
		errMsg = null;
		if (zip[path] != null || zip[path + "/"] != null) errMsg = "File already exists";
		else {
			zip.AddDirectoryByName(path);
			Save();
		}
		return errMsg == null;
	}

	public override void Close() {
		if (zip != null) zip.Dispose();
		zip = null;
	}
}
