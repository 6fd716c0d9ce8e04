using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Miniscript;
using GRFON;

/// <summary>
/// Conversions between script values and C# types, and typed reads of map entries. Every getter
/// answers its default when the map is null or the key is missing or null (entries are looked up
/// through __isa, so class defaults count).
/// </summary>
public static class MiniscriptUtils {
	static Value Get(ValMap map, string key) {
		return map == null ? null : map.Lookup(new ValString(key));
	}

	/// <summary>The map stored at key; if there is none and createIfMissing, a new empty one stored there.</summary>
	public static ValMap GetMap(this ValMap map, string key, bool createIfMissing) {
		var result = Get(map, key) as ValMap;
		if (result == null && createIfMissing && map != null) map[key] = result = new ValMap();
		return result;
	}

	public static float GetFloat(this ValMap map, string key, float defaultValue = 0) {
		var v = Get(map, key);
		return v == null ? defaultValue : v.FloatValue();
	}

	public static double GetDouble(this ValMap map, string key, double defaultValue = 0) {
		var v = Get(map, key);
		return v == null ? defaultValue : v.DoubleValue();
	}

	public static int GetInt(this ValMap map, string key, int defaultValue = 0) {
		var v = Get(map, key);
		return v == null ? defaultValue : v.IntValue();
	}

	/// <summary>A number is true when nonzero; a string when it is not "", "0" or "false".</summary>
	public static bool GetBool(this ValMap map, string key, bool defaultValue = false) {
		var v = Get(map, key);
		if (v == null) return defaultValue;
		if (v is ValNumber) return ((ValNumber)v).value != 0;
		if (v is ValString) {
			var s = v.ToString().Trim();
			return s != "" && s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase);
		}
		return v.BoolValue();
	}

	public static string GetString(this ValMap map, string key, string defaultValue = null) {
		var v = Get(map, key);
		return v == null ? defaultValue : v.ToString();
	}

	public static Vector2d GetVector2(this ValMap map, string key, Vector2d defaultValue) {
		var v = Get(map, key);
		return v == null ? defaultValue : ToVector2(v);
	}

	/// <summary>
	/// Parses GRFON text: a collection becomes a map (its bare entries under keys 0, 1, ...), or a
	/// list when it holds only bare entries; a value that reads as a number becomes a number, else a
	/// string. Malformed text logs an error and gives null.
	/// </summary>
	public static Value GrfonToValue(string grfon) {
		try {
			return ToValue(new GrfonDeserializer(new GrfonStringInput(grfon)).Parse());
		} catch (FormatException e) {
			Debug.LogError(e.Message);
			return null;
		}
	}

	static Value ToValue(GrfonNode node) {
		var c = node as GrfonCollection;
		if (c == null) {
			string s = node.ToString();
			double d;
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new ValNumber(d);
			return new ValString(s);
		}
		var items = c.list.Select(ToValue).ToList();
		if (c.map.Count == 0 && items.Count > 0) return new ValList(items);
		var result = new ValMap();
		foreach (var kv in c.map) result[kv.Key] = ToValue(kv.Value);
		for (int i = 0; i < items.Count; i++) result.SetElem(new ValNumber(i), items[i]);
		return result;
	}

	/// <summary>A list's elements joined by delimiter; any other value as its string.</summary>
	public static string JoinToString(Value v, string delimiter) {
		return v is ValList ? string.Join(delimiter, ToStrings(v)) : v.ToString();
	}

	/// <summary>A list's elements as strings (null as ""); any other value as a one-string list.</summary>
	public static List<string> ToStrings(Value v) {
		var list = v as ValList;
		if (list == null) return new List<string> { v == null ? "" : v.ToString() };
		return list.values.Select(x => x == null ? "" : x.ToString()).ToList();
	}

	/// <summary>An [x, y] list or a map with x and y; anything else is zero.</summary>
	public static Vector2d ToVector2(Value v) {
		var list = v as ValList;
		if (list != null) return new Vector2d(Num(list, 0), Num(list, 1));
		var map = v as ValMap;
		if (map != null) return new Vector2d(map.GetDouble("x"), map.GetDouble("y"));
		return Vector2d.zero;
	}

	static double Num(ValList list, int i) {
		return i < list.values.Count && list.values[i] != null ? list.values[i].DoubleValue() : 0;
	}

	public static List<Vector2d> ToVector2List(this ValList list) {
		return list.values.Select(ToVector2).ToList();
	}

	public static List<Vector2> ToVector2fList(this ValList list) {
		return list.values.Select(v => (Vector2)ToVector2(v)).ToList();
	}

	public static List<int> ToIntList(this ValList list) {
		return list.values.Select(v => v == null ? 0 : v.IntValue()).ToList();
	}

	public static List<float> ToFloatList(this ValList list) {
		return list.values.Select(v => v == null ? 0 : v.FloatValue()).ToList();
	}

	/// <summary>[x, y]</summary>
	public static Value ToValue(Vector2 v) {
		return new ValList(new List<Value> { new ValNumber(v.x), new ValNumber(v.y) });
	}

	/// <summary>[x, y]</summary>
	public static Value ToValue(Vector2d v) {
		return new ValList(new List<Value> { new ValNumber(v.x), new ValNumber(v.y) });
	}

	public static Value ToValue(this List<string> list) {
		if (list == null) return null;
		return new ValList(list.Select(s => (Value)new ValString(s)).ToList());
	}

	public static Value ToValue(this List<float> list) {
		return new ValList(list.Select(f => (Value)new ValNumber(f)).ToList());
	}

	/// <summary>A list of [x, y] lists.</summary>
	public static Value ToValue(this List<Vector2> list) {
		return new ValList(list.Select(ToValue).ToList());
	}

	/// <summary>A list of [x, y] lists.</summary>
	public static Value ToValue(this List<Vector2d> list) {
		return new ValList(list.Select(ToValue).ToList());
	}
}
