using Miniscript;

/// <summary>
/// Tab completion at the command line: completes the identifier at the end of the partial input
/// from the global variables of the machine and the names of the intrinsics.
/// </summary>
public class Autocomplete {
	public TAC.Machine machine;

	/// <summary>
	/// Returns the text to add to partialInput (the part that every match shares), or null.
	/// </summary>
	public string GetSuggestion(string partialInput) {
		int start = partialInput.Length;
		while (start > 0 && IsIdentChar(partialInput[start - 1])) start--;
		string partial = partialInput.Substring(start);
		if (partial.Length == 0 || char.IsDigit(partial[0])) return null;
		if (start > 0 && partialInput[start - 1] == '.') return null;	// (a member, not in reach)
		string best = null;
		foreach (string name in Names()) {
			if (name.Length <= partial.Length || !name.StartsWith(partial)) continue;
			if (best == null) best = name;
			else {
				int n = 0;
				while (n < best.Length && n < name.Length && best[n] == name[n]) n++;
				best = best.Substring(0, n);
			}
		}
		return best == null ? null : best.Substring(partial.Length);
	}

	System.Collections.Generic.IEnumerable<string> Names() {
		if (machine != null) {
			foreach (Value key in machine.globalContext.variables.map.Keys) {
				if (key is ValString) yield return key.ToString();
			}
		}
		foreach (string name in Intrinsic.Names()) yield return name;
	}

	static bool IsIdentChar(char c) {
		return c == '_' || char.IsLetterOrDigit(c) || c > 127;
	}
}
