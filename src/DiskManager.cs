// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class DiskManager : UnityEngine.MonoBehaviour {
	public void Mount(Disk disk, int slot) { throw new System.NotImplementedException(); }
}
