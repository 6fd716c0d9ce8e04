/*
 * Reads typed numbers from a string-to-string dictionary, returning the caller's default when the
 * key is missing or its text doesn't parse.
 */
using System.Collections.Generic;
using System.Globalization;

public static class DictionaryStringStringExt
{
	public static double GetDouble(this Dictionary<string,string> aDict,string aKey, double aDefault)
	{
		string val;
		if (!aDict.TryGetValue(aKey, out val))
			return aDefault;

		double result;
		// Invariant culture makes "1.5" parse the same under any system locale, and Float accepts
		// exponents such as "2e3".
		if (!double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			return aDefault;

		return result;
	 }

	public static int GetInt(this Dictionary<string,string> aDict, string aKey, int aDefault)
	{
		string val;
		if (!aDict.TryGetValue(aKey, out val))
			return aDefault;

		int result;
		if (!int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return aDefault;

		return result;
	}
}
