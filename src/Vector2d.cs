// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public struct Vector2d {
	public double x;
	public double y;
	public Vector2d(double x, double y) { this = default; }
	public static Vector2d zero { get; }
	public static double Distance(Vector2d a, Vector2d b) { throw new System.NotImplementedException(); }
	public static implicit operator Vector2d(Vector2 v) { throw new System.NotImplementedException(); }
	public static explicit operator Vector2(Vector2d v) { throw new System.NotImplementedException(); }
}
