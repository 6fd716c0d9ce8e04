using System;
using UnityEngine;

/// <summary>
/// A 2D vector in doubles, for the geometry functions (script coordinates are doubles).
/// </summary>
public struct Vector2d {
	public double x;
	public double y;

	public Vector2d(double x, double y) { this.x = x; this.y = y; }

	public static Vector2d zero { get { return new Vector2d(0, 0); } }

	public static double Distance(Vector2d a, Vector2d b) {
		return Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
	}

	public static double Dot(Vector2d a, Vector2d b) { return a.x * b.x + a.y * b.y; }

	/// <summary>Z of the cross product: positive when b turns left from a.</summary>
	public static double Cross(Vector2d a, Vector2d b) { return a.x * b.y - a.y * b.x; }

	/// <summary>This vector turned by the given angle (radians, counter-clockwise).</summary>
	public Vector2d Rotated(double radians) {
		double c = Math.Cos(radians), s = Math.Sin(radians);
		return new Vector2d(x * c - y * s, x * s + y * c);
	}

	public static Vector2d operator +(Vector2d a, Vector2d b) { return new Vector2d(a.x + b.x, a.y + b.y); }
	public static Vector2d operator -(Vector2d a, Vector2d b) { return new Vector2d(a.x - b.x, a.y - b.y); }
	public static Vector2d operator *(Vector2d a, double d) { return new Vector2d(a.x * d, a.y * d); }

	public static implicit operator Vector2d(Vector2 v) { return new Vector2d(v.x, v.y); }
	public static explicit operator Vector2(Vector2d v) { return new Vector2((float)v.x, (float)v.y); }
}
