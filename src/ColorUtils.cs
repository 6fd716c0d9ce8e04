// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class ColorUtils {
	public static string ToHexString(Color32 c) { throw new System.NotImplementedException(); }
	public static Color32 ToColor32(string s) { throw new System.NotImplementedException(); }
	public static Color ToColor(string s) { throw new System.NotImplementedException(); }
}
