// Stand-in for the Crosstales file browser (the system's file dialog): it answers at once with the
// paths that a test has queued, or with none (cancelled).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crosstales.FB {

[Serializable]
public struct ExtensionFilter {
	public string Name;
	public string[] Extensions;
	public ExtensionFilter(string filterName, params string[] filterExtensions) {
		Name = filterName;
		Extensions = filterExtensions;
	}
}

public class FileBrowser : MonoBehaviour {
	/// <summary>Paths that the next dialogs answer with, one per dialog; empty means cancelled.</summary>
	public static Queue<string> queuedPaths = new Queue<string>();

	static FileBrowser instance;
	public static FileBrowser Instance {
		get {
			if (instance == null) instance = new GameObject("FileBrowser").AddComponent<FileBrowser>();
			return instance;
		}
	}

	static string[] Next() {
		return queuedPaths.Count > 0 ? new string[] { queuedPaths.Dequeue() } : new string[0];
	}

	public void OpenFilesAsync(Action<string[]> cb, string title, string directory, string defaultName, bool multiselect, params ExtensionFilter[] extensions) {
		cb(Next());
	}

	public void OpenFoldersAsync(Action<string[]> cb, bool multiselect) {
		cb(Next());
	}

	public void SaveFileAsync(Action<string> cb, string title, string directory, string defaultName, params string[] extensions) {
		var paths = Next();
		cb(paths.Length > 0 ? paths[0] : null);
	}
}

}
