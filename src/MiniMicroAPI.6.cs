// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections.Generic;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {
	public static ValMap DisplayClass() { throw new System.NotImplementedException(); }
	public static ValMap SolidColorDisplayClass() { throw new System.NotImplementedException(); }
	public static ValMap TextDisplayClass() { throw new System.NotImplementedException(); }
	public ValMap GetOrCreateDisplay(int n) { throw new System.NotImplementedException(); }
	public static bool DisallowAllAssignment(Value key, Value value) { throw new System.NotImplementedException(); }
}
