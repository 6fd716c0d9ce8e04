using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours as scripts write them: "#RRGGBB" or "#RRGGBBAA" in hexadecimal.
/// </summary>
public static class ColorUtils {
	public static string ToHexString(Color32 c) {
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
	}

	/// <summary>
	/// Parses a colour string; a missing part is 0 (alpha 255), an unreadable one 0.
	/// </summary>
	public static Color32 ToColor32(string s) {
		if (s == null) s = "";
		if (s.StartsWith("#")) s = s.Substring(1);
		byte[] parts = { 0, 0, 0, 255 };
		for (int i = 0; i < 4 && i * 2 + 2 <= s.Length; i++) {
			byte.TryParse(s.Substring(i * 2, 2), NumberStyles.HexNumber, null, out parts[i]);
		}
		return new Color32(parts[0], parts[1], parts[2], parts[3]);
	}

	public static Color ToColor(string s) {
		return ToColor32(s);
	}
}
