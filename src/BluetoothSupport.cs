// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class BluetoothSupport : UnityEngine.MonoBehaviour {
	public static BluetoothSupport instance { get; private set; }
	public bool anyKey { get; }
	public bool GetKey(KeyCode keyCode) { throw new System.NotImplementedException(); }
	public bool GetKeyDown(KeyCode keyCode) { throw new System.NotImplementedException(); }
	public bool GetKeyUp(KeyCode keyCode) { throw new System.NotImplementedException(); }
}
