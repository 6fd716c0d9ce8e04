// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace Crosstales.FB {
[System.SerializableAttribute] public struct ExtensionFilter {
	public string[] Extensions;
	public ExtensionFilter(string filterName, params string[] filterExtensions) { this = default; }
}
public class FileBrowser : UnityEngine.MonoBehaviour {
	public static FileBrowser Instance { get; }
	public void OpenFilesAsync(Action<string[]> cb, string title, string directory, string defaultName, bool multiselect, params ExtensionFilter[] extensions) { throw new System.NotImplementedException(); }
	public void OpenFoldersAsync(Action<string[]> cb, bool multiselect) { throw new System.NotImplementedException(); }
	public void SaveFileAsync(Action<string> cb, string title, string directory, string defaultName, params string[] extensions) { throw new System.NotImplementedException(); }
}
}
