using UnityEngine;
using Miniscript;

/// <summary>
/// Applies a map of colours (env.editorColors: name to colour string) to the code editor beside it.
/// </summary>
public class EditorCustomColorizer : MonoBehaviour {
	public ValMap map;

	public void Apply() {
		var editor = GetComponent<CodeEditor>();
		foreach (var kv in map.map) {
			editor.colors[kv.Key.ToString()] = ColorUtils.ToColor(kv.Value.ToString());
		}
	}
}
