/*
 * Wraps the Crosstales file browser's asynchronous open-file, open-folder and save-file dialogs
 * behind one callback shape, where onDone receives a cancelled flag and the chosen path. Each
 * wrapper turns the browser's result, either a path array or a single path, into that pair.
 * Results arrive only through onDone, never as return values, and any exception onDone throws is
 * logged instead of passed on.
 */
using UnityEngine;
using System;
using Crosstales.FB;

public static class FileDialogs
{
	public static void OpenFilePanel(string title, string startingDirectory, string[] extensionArray, string buttonName, Action<bool, string> onDone)
	{
		// The filter label is fixed; only its extension list varies with the caller's input.
		ExtensionFilter filter = new ExtensionFilter("Mini Micro Files");
		// Only a null extensionArray falls back to the default list; an empty array is used as
		// given.
		if (extensionArray != null)
		{
			filter.Extensions = extensionArray;
		} else {
			// Extensions are written without leading dots.
			filter.Extensions = new [] {"ms", "txt", "text", "dat", "csv", "tsv", "md", "jpg", "jpeg", "png", "wav", "ogg", "raw"};
		}

		// An empty path array reaches onDone as cancelled with a null path.
		FileBrowser.Instance.OpenFilesAsync(
            (string[] paths) => {
				// Exceptions thrown by onDone are logged here, so they never reach the file browser's
				// callback.
				try {
					// Multi-select is off, so at most one path is returned.
					onDone(paths.Length == 0, paths.Length > 0 ? paths[0] : null);
				} catch (Exception e) {
					Debug.LogException(e);
				}
            }, 
			title, startingDirectory, "Untitled", false, new ExtensionFilter[] {filter});
	}

	public static void OpenFolderPanel(string title, string startingDirectory, string buttonName, Action<bool, string> onDone)
	{
		FileBrowser.Instance.OpenFoldersAsync(
            (string[] paths) => {
				try {
					// Only the first selected folder is passed on, with the same
					// empty-means-cancelled rule as file opening.
					onDone(paths.Length == 0, paths.Length > 0 ? paths[0] : null);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}, false);
	}

	public static void SaveFilePanel(string title, string message, string startingDirectory, string defaultName, string extension, string buttonName, Action<bool, string> onDone)
	{
		// The single extension is wrapped in an array to serve as the browser's filter list.
		FileBrowser.Instance.SaveFileAsync(
            (string path) => {
				try {
					// A null or empty path counts as cancelled, and the path is passed through
					// unchanged, so a cancelled save hands onDone either null or an empty string.
					onDone(string.IsNullOrEmpty(path), path);
				} catch (Exception e) {
					Debug.LogException(e);
				}
            }, 
			title, startingDirectory, defaultName, new string[] {extension});
	}
}
