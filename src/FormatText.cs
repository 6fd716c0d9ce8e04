using UnityEngine;

/// <summary>
/// Shows a string on the text component beside it.
/// </summary>
public class FormatText : MonoBehaviour {
	public void SetString(string s) {
		GetComponent<TMPro.TMP_Text>().text = s;
	}
}
