// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class MiniscriptUtils {
	public static ValMap GetMap(this ValMap map, string key, bool createIfMissing) { throw new System.NotImplementedException(); }
	public static float GetFloat(this ValMap map, string key, float defaultValue = 0) { throw new System.NotImplementedException(); }
	public static double GetDouble(this ValMap map, string key, double defaultValue = 0) { throw new System.NotImplementedException(); }
	public static int GetInt(this ValMap map, string key, int defaultValue = 0) { throw new System.NotImplementedException(); }
	public static bool GetBool(this ValMap map, string key, bool defaultValue = false) { throw new System.NotImplementedException(); }
	public static string GetString(this ValMap map, string key, string defaultValue = null) { throw new System.NotImplementedException(); }
	public static Vector2d GetVector2(this ValMap map, string key, Vector2d defaultValue) { throw new System.NotImplementedException(); }
	public static Value GrfonToValue(string grfon) { throw new System.NotImplementedException(); }
	public static string JoinToString(Value v, string delimiter) { throw new System.NotImplementedException(); }
	public static List<string> ToStrings(Value v) { throw new System.NotImplementedException(); }
	public static Vector2d ToVector2(Value v) { throw new System.NotImplementedException(); }
	public static List<Vector2d> ToVector2List(this ValList list) { throw new System.NotImplementedException(); }
	public static List<Vector2> ToVector2fList(this ValList list) { throw new System.NotImplementedException(); }
	public static List<int> ToIntList(this ValList list) { throw new System.NotImplementedException(); }
	public static List<float> ToFloatList(this ValList list) { throw new System.NotImplementedException(); }
	public static Value ToValue(Vector2 v) { throw new System.NotImplementedException(); }
	public static Value ToValue(Vector2d v) { throw new System.NotImplementedException(); }
	public static Value ToValue(this List<string> list) { throw new System.NotImplementedException(); }
	public static Value ToValue(this List<float> list) { throw new System.NotImplementedException(); }
	public static Value ToValue(this List<Vector2> list) { throw new System.NotImplementedException(); }
	public static Value ToValue(this List<Vector2d> list) { throw new System.NotImplementedException(); }
}
