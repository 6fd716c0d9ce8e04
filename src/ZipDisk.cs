using System;
using System.IO;
using UnityEngine;
using Ionic.Zip;

/// <summary>
/// ZipDisk: a zip disk kept in a host file, which is created if it does not exist.
/// </summary>
public class ZipDisk : ZipDiskBase {
	public void Open(string path) {
		if (File.Exists(path)) {
			zip = ZipFile.Read(path);
		} else {
			zip = new ZipFile(path);
			zip.Save();
		}
		Shell.instance.DiskReady(this);
	}
}
