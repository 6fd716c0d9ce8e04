// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class StringUtils {
	public static string Right(string s, int count) { throw new System.NotImplementedException(); }
}
