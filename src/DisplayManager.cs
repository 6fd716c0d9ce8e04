// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class DisplayManager : UnityEngine.MonoBehaviour {
	public static DisplayManager instance { get; private set; }
	public Transform layerPrototype;
	public DisplayBase Display(int layerNum, Mode mode) { throw new System.NotImplementedException(); }
	public void SetDisplayMode(int layerNum, Mode mode) { throw new System.NotImplementedException(); }
	public DisplayBase CreateDisplay(Mode mode) { throw new System.NotImplementedException(); }
	public enum Mode {
		Off = 0,
		SolidColor = 1,
		Text = 2,
		Pixel = 3,
		Tile = 4,
		Sprite = 5,
	}
}
