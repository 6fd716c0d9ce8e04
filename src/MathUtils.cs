// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public static class MathUtils {
	public static List<Vector2> InsetPolygon(List<Vector2> polygon, float delta) { throw new System.NotImplementedException(); }
	public static List<Vector2d> InsetPolygon(List<Vector2d> polygon, double delta) { throw new System.NotImplementedException(); }
	public static bool PointInPoly(Vector2d point, List<Vector2d> polygon) { throw new System.NotImplementedException(); }
	public static bool AnyPointInPoly(List<Vector2d> points, List<Vector2d> polygon) { throw new System.NotImplementedException(); }
	public static double PolyArea(List<Vector2d> polygon) { throw new System.NotImplementedException(); }
	public static double ProportionAlongLine(Vector2d endA, Vector2d endB, Vector2d p) { throw new System.NotImplementedException(); }
	public static Vector2d NearestPointOnLine(Vector2d endA, Vector2d endB, Vector2d p) { throw new System.NotImplementedException(); }
	public static Vector2d NearestPointOnLineSegment(Vector2d endA, Vector2d endB, Vector2d p) { throw new System.NotImplementedException(); }
	public static double LineSegIntersectFraction(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2) { throw new System.NotImplementedException(); }
	public static bool LineSegmentsIntersect(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2) { throw new System.NotImplementedException(); }
	public static bool LineLineIntersection(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2, out Vector2d intersection) { throw new System.NotImplementedException(); }
	public class BoundingBox {
		public Vector2d center;
		public Vector2d halfSize;
		public double rotation;
		public int changeCount;
		public Vector2d[] Corners() { throw new System.NotImplementedException(); }
		public bool Contains(Vector2d point) { throw new System.NotImplementedException(); }
		public bool Intersects(BoundingBox other) { throw new System.NotImplementedException(); }
	}
	public class Transform2D {
		public Vector2d center;
		public Vector2d scale;
		public double rotation;
		public Vector2d TransformPoint(Vector2d p) { throw new System.NotImplementedException(); }
		public Vector2d InverseTransformPoint(Vector2d p) { throw new System.NotImplementedException(); }
		public void TransformBounds(BoundingBox inBounds, BoundingBox outBounds) { throw new System.NotImplementedException(); }
	}
}
