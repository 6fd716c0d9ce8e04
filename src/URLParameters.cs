using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The query parameters of the page address the program was started from (none on the desktop).
/// </summary>
public static class URLParameters {
	/// <summary>Each name=value pair after '?' (up to any '#'), values still URL-escaped; empty if there is no query.</summary>
	public static Dictionary<string, string> GetSearchParameters() {
		var result = new Dictionary<string, string>();
		string url = Application.absoluteURL ?? "";
		int q = url.IndexOf('?');
		if (q < 0) return result;
		string query = url.Substring(q + 1);
		int hash = query.IndexOf('#');
		if (hash >= 0) query = query.Substring(0, hash);
		foreach (string pair in query.Split('&')) {
			if (pair == "") continue;
			int eq = pair.IndexOf('=');
			if (eq < 0) result[pair] = "";
			else result[pair.Substring(0, eq)] = pair.Substring(eq + 1);
		}
		return result;
	}
}
