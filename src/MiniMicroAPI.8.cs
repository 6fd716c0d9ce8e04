// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections.Generic;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {
	public static ValMap KeyModule() { throw new System.NotImplementedException(); }
	public static ValMap MouseModule() { throw new System.NotImplementedException(); }
}
