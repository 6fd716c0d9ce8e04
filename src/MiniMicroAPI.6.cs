// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : UnityEngine.MonoBehaviour {
	public static ValMap KeyModule() { throw new System.NotImplementedException(); }
	public static ValMap MouseModule() { throw new System.NotImplementedException(); }
	public static ValMap DisplayClass() { throw new System.NotImplementedException(); }
	public static ValMap SolidColorDisplayClass() { throw new System.NotImplementedException(); }
	public static ValMap TextDisplayClass() { throw new System.NotImplementedException(); }
	public static ValMap FileModule() { throw new System.NotImplementedException(); }
	public static ValMap FileHandleClass() { throw new System.NotImplementedException(); }
	public ValMap GetOrCreateDisplay(int n) { throw new System.NotImplementedException(); }
	public static bool DisallowAllAssignment(Value key, Value value) { throw new System.NotImplementedException(); }
	public static MathUtils.BoundingBox BoundingBoxFromMap(ValMap map) { throw new System.NotImplementedException(); }
}
