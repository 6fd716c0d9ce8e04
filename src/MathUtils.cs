using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Polygon, line and box geometry for the pixel display, sprites, Bounds and the _poly/_line
/// intrinsics. Angles are in radians.
/// </summary>
public static class MathUtils {

	public static List<Vector2> InsetPolygon(List<Vector2> polygon, float delta) {
		var result = InsetPolygon(polygon.ConvertAll(p => (Vector2d)p), delta);
		return result.ConvertAll(p => (Vector2)p);
	}

	/// <summary>
	/// Moves every edge of the polygon inward by delta (outward for a negative delta), whichever
	/// way it winds; each corner goes to where its two moved edges meet.
	/// </summary>
	public static List<Vector2d> InsetPolygon(List<Vector2d> polygon, double delta) {
		int n = polygon.Count;
		// The interior lies left of each edge on a counter-clockwise polygon.
		if (SignedArea(polygon) < 0) delta = -delta;
		var result = new List<Vector2d>(n);
		for (int i = 0; i < n; i++) {
			Vector2d prev = polygon[(i + n - 1) % n], pt = polygon[i], next = polygon[(i + 1) % n];
			Vector2d n1 = LeftNormal(pt - prev), n2 = LeftNormal(next - pt);
			double d = 1 + Vector2d.Dot(n1, n2);
			// A corner that turns right back on itself has no meeting point; use the first edge.
			result.Add(d < 1e-9 ? pt + n1 * delta : pt + (n1 + n2) * (delta / d));
		}
		return result;
	}

	static Vector2d LeftNormal(Vector2d v) {
		double len = Math.Sqrt(Vector2d.Dot(v, v));
		return len == 0 ? Vector2d.zero : new Vector2d(-v.y / len, v.x / len);
	}

	static double SignedArea(List<Vector2d> polygon) {
		double sum = 0;
		for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++) sum += Vector2d.Cross(polygon[j], polygon[i]);
		return sum / 2;
	}

	/// <summary>True if the point is inside the polygon (even-odd) or on its outline.</summary>
	public static bool PointInPoly(Vector2d point, List<Vector2d> polygon) {
		bool inside = false;
		for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++) {
			Vector2d a = polygon[j], b = polygon[i];
			if (Vector2d.Distance(NearestPointOnLineSegment(a, b, point), point) < 1e-9) return true;
			if ((a.y > point.y) != (b.y > point.y)
				&& point.x < a.x + (point.y - a.y) * (b.x - a.x) / (b.y - a.y)) inside = !inside;
		}
		return inside;
	}

	public static bool AnyPointInPoly(List<Vector2d> points, List<Vector2d> polygon) {
		return points.Exists(p => PointInPoly(p, polygon));
	}

	/// <summary>The area enclosed, whichever way the polygon winds.</summary>
	public static double PolyArea(List<Vector2d> polygon) {
		return Math.Abs(SignedArea(polygon));
	}

	/// <summary>How far p's projection lies along endA to endB: 0 at endA, 1 at endB.</summary>
	public static double ProportionAlongLine(Vector2d endA, Vector2d endB, Vector2d p) {
		Vector2d ab = endB - endA;
		return Vector2d.Dot(p - endA, ab) / Vector2d.Dot(ab, ab);
	}

	public static Vector2d NearestPointOnLine(Vector2d endA, Vector2d endB, Vector2d p) {
		return endA + (endB - endA) * ProportionAlongLine(endA, endB, p);
	}

	public static Vector2d NearestPointOnLineSegment(Vector2d endA, Vector2d endB, Vector2d p) {
		double t = ProportionAlongLine(endA, endB, p);
		if (double.IsNaN(t)) return endA;	// (a segment of no length)
		return endA + (endB - endA) * Math.Clamp(t, 0, 1);
	}

	/// <summary>
	/// Where the line through endA1 and endB1 meets the line through endA2 and endB2, as a
	/// proportion of the way from endA1 to endB1; NaN if the lines are parallel.
	/// </summary>
	public static double LineSegIntersectFraction(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2) {
		Vector2d d1 = endB1 - endA1, d2 = endB2 - endA2;
		double denom = Vector2d.Cross(d1, d2);
		if (denom == 0) return double.NaN;
		return Vector2d.Cross(endA2 - endA1, d2) / denom;
	}

	/// <summary>True if the two segments cross or touch.</summary>
	public static bool LineSegmentsIntersect(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2) {
		double o1 = Vector2d.Cross(endB1 - endA1, endA2 - endA1), o2 = Vector2d.Cross(endB1 - endA1, endB2 - endA1);
		double o3 = Vector2d.Cross(endB2 - endA2, endA1 - endA2), o4 = Vector2d.Cross(endB2 - endA2, endB1 - endA2);
		if (((o1 > 0 && o2 < 0) || (o1 < 0 && o2 > 0)) && ((o3 > 0 && o4 < 0) || (o3 < 0 && o4 > 0))) return true;
		// Otherwise they meet only where an end lies on the other segment.
		return OnSegment(endA2, endA1, endB1) || OnSegment(endB2, endA1, endB1)
			|| OnSegment(endA1, endA2, endB2) || OnSegment(endB1, endA2, endB2);
	}

	static bool OnSegment(Vector2d p, Vector2d a, Vector2d b) {
		return Vector2d.Distance(NearestPointOnLineSegment(a, b, p), p) < 1e-9;
	}

	/// <summary>Where the two (endless) lines meet; false if they are parallel.</summary>
	public static bool LineLineIntersection(Vector2d endA1, Vector2d endB1, Vector2d endA2, Vector2d endB2, out Vector2d intersection) {
		double t = LineSegIntersectFraction(endA1, endB1, endA2, endB2);
		intersection = double.IsNaN(t) ? Vector2d.zero : endA1 + (endB1 - endA1) * t;
		return !double.IsNaN(t);
	}

	/// <summary>
	/// A box of the given half size, turned by rotation about its center. Whoever changes it
	/// stamps changeCount anew, so results cached from it can be checked.
	/// </summary>
	public class BoundingBox {
		public Vector2d center;
		public Vector2d halfSize;
		public double rotation;
		public int changeCount;

		/// <summary>Bottom-left, bottom-right, top-right, top-left (before rotation).</summary>
		public Vector2d[] Corners() {
			var h = halfSize;
			return Array.ConvertAll(new[] { new Vector2d(-h.x, -h.y), new Vector2d(h.x, -h.y), h, new Vector2d(-h.x, h.y) },
				c => center + c.Rotated(rotation));
		}

		public bool Contains(Vector2d point) {
			var local = (point - center).Rotated(-rotation);
			return Math.Abs(local.x) <= halfSize.x && Math.Abs(local.y) <= halfSize.y;
		}

		/// <summary>Separating-axis test: the boxes overlap unless one of their four edge
		/// directions separates them.</summary>
		public bool Intersects(BoundingBox other) {
			var d = other.center - center;
			foreach (var axis in new[] { Axis(rotation), Axis(rotation + Math.PI / 2),
					Axis(other.rotation), Axis(other.rotation + Math.PI / 2) }) {
				if (Math.Abs(Vector2d.Dot(d, axis)) > Reach(axis) + other.Reach(axis)) return false;
			}
			return true;
		}

		static Vector2d Axis(double angle) { return new Vector2d(Math.Cos(angle), Math.Sin(angle)); }

		// Half the box's extent along the axis.
		double Reach(Vector2d axis) {
			return halfSize.x * Math.Abs(Vector2d.Dot(Axis(rotation), axis))
				+ halfSize.y * Math.Abs(Vector2d.Dot(Axis(rotation + Math.PI / 2), axis));
		}
	}

	/// <summary>Scale, then rotation, then moving to center: local to world.</summary>
	public class Transform2D {
		public Vector2d center;
		public Vector2d scale;
		public double rotation;

		public Vector2d TransformPoint(Vector2d p) {
			return center + new Vector2d(p.x * scale.x, p.y * scale.y).Rotated(rotation);
		}

		public Vector2d InverseTransformPoint(Vector2d p) {
			var r = (p - center).Rotated(-rotation);
			return new Vector2d(r.x / scale.x, r.y / scale.y);
		}

		/// <summary>Sets outBounds to inBounds carried into world space.</summary>
		public void TransformBounds(BoundingBox inBounds, BoundingBox outBounds) {
			outBounds.center = TransformPoint(inBounds.center);
			outBounds.halfSize = new Vector2d(inBounds.halfSize.x * Math.Abs(scale.x), inBounds.halfSize.y * Math.Abs(scale.y));
			outBounds.rotation = inBounds.rotation + rotation;
		}
	}
}
