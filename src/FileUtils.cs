// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class FileUtils {
	public static Dictionary<string, Disk> disks;
	public static string ResolvePath(string curdir, string path, out string error) { throw new System.NotImplementedException(); }
	public static Disk GetDisk(ref string path) { throw new System.NotImplementedException(); }
	public static string GetFileName(string path) { throw new System.NotImplementedException(); }
}
