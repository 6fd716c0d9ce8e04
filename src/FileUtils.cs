using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FileUtils: the mounted disks by name, and the paths that lead to them.
/// </summary>
public static class FileUtils {
	public static Dictionary<string, Disk> disks = new Dictionary<string, Disk>();

	/// <summary>
	/// Make an absolute path ("/disk/dir/file") from the given one, relative to curdir,
	/// applying "." and "..".  Returns null, with an error, if it climbs above "/".
	/// </summary>
	public static string ResolvePath(string curdir, string path, out string error) {
		error = null;
		if (!path.StartsWith("/")) path = curdir.TrimEnd('/') + "/" + path;
		var parts = new List<string>();
		foreach (string part in path.Split('/')) {
			if (part == "" || part == ".") continue;
			if (part != "..") parts.Add(part);
			else if (parts.Count > 0) parts.RemoveAt(parts.Count - 1);
			else {
				error = "Invalid path: " + path;
				return null;
			}
		}
		return "/" + string.Join("/", parts);
	}

	/// <summary>
	/// Find the disk named by the first part of an absolute path, and take that part
	/// off the path (leaving it relative to the disk).  Returns null if there is none.
	/// </summary>
	public static Disk GetDisk(ref string path) {
		string p = path.TrimStart('/');
		int slash = p.IndexOf('/');
		string name = slash < 0 ? p : p.Substring(0, slash);
		Disk disk;
		if (!disks.TryGetValue(name, out disk) || disk == null) return null;
		path = slash < 0 ? "" : p.Substring(slash + 1);
		return disk;
	}

	/// <summary>The last part of a path (or URL).</summary>
	public static string GetFileName(string path) {
		return path.Substring(path.LastIndexOf('/') + 1);
	}
}
