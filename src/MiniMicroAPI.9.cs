// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections.Generic;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {
	public static MathUtils.BoundingBox BoundingBoxFromMap(ValMap map) { throw new System.NotImplementedException(); }
}
