/// <summary>
/// Small string helpers.
/// </summary>
public static class StringUtils {
	/// <summary>The last count characters of s (all of s if it is shorter).</summary>
	public static string Right(string s, int count) {
		return count >= s.Length ? s : s.Substring(s.Length - count);
	}
}
