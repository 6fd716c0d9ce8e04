using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours as scripts write them: "#RRGGBB" or "#RRGGBBAA" (hex, any case, '#' optional).
/// </summary>
public static class ColorUtils {
	/// <summary>Always "#RRGGBBAA", upper case.</summary>
	public static string ToHexString(Color32 c) {
		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
	}

	/// <summary>Missing or unreadable components are 0, except a missing alpha, which is 255.</summary>
	public static Color32 ToColor32(string s) {
		s = (s ?? "").Trim().TrimStart('#');
		return new Color32(Hex(s, 0, 0), Hex(s, 2, 0), Hex(s, 4, 0), Hex(s, 6, 255));
	}

	public static Color ToColor(string s) {
		return ToColor32(s);
	}

	static byte Hex(string s, int i, byte defaultValue) {
		byte b;
		if (i + 2 > s.Length) return defaultValue;
		return byte.TryParse(s.Substring(i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b) ? b : (byte)0;
	}
}
