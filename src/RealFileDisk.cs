/*
 * Serves disk reads, writes, deletes and directory creation from a folder of the host file system,
 * resolving every path against the root set by Open.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// RealFileDisk: a disk that is a folder of the host file system.
/// </summary>
public class RealFileDisk : Disk {
	/// <summary>
	/// Unset until Open is called; every host path is built from it.
	/// </summary>
	string root;

	public void Open(string path) {
		root = path;
	}

	string HostPath(string path) {
		// A null path maps to the root itself.
		return Path.Combine(root, path ?? "");
	}

	public override byte[] ReadBinary(string path) {
		string p = HostPath(path);
		// A missing file answers null instead of throwing.
		return File.Exists(p) ? File.ReadAllBytes(p) : null;
	}

	public override void WriteBinary(string path, byte[] data) {
		File.WriteAllBytes(HostPath(path), data);
	}

	public override bool IsWriteable() {
		return true;
	}

	public override bool Delete(string path, out string errMsg) {
		string p = HostPath(path);
		errMsg = null;
		// A file is deleted at once; a directory only when it is empty, otherwise errMsg explains
		// the refusal.
		if (File.Exists(p)) File.Delete(p);
		else if (!Directory.Exists(p)) errMsg = "File not found";
		else if (Directory.EnumerateFileSystemEntries(p).Any()) errMsg = "Directory not empty";
		else Directory.Delete(p);
		return errMsg == null;
	}

	public override bool MakeDir(string path, out string errMsg) {
		string p = HostPath(path);
		errMsg = null;
		if (File.Exists(p) || Directory.Exists(p)) errMsg = "File already exists";
		else Directory.CreateDirectory(p);
		return errMsg == null;
	}
}
