using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {
	static int boundsChanges;

	/// <summary>
	/// Reads a Bounds map (x, y, width, height, and rotation in degrees) into the BoundingBox kept
	/// under the map's own _handle, made on first use. The first read, and any that finds other
	/// values than the last, stamps the box's changeCount with the next number of a count of all
	/// such changes, so no two boxes share a stamp. Null if the map lacks a position or size.
	/// </summary>
	public static MathUtils.BoundingBox BoundingBoxFromMap(ValMap map) {
		Value x = map.Lookup(_x), y = map.Lookup(_y), w = map.Lookup(_width), h = map.Lookup(_height);
		if (x == null || y == null || w == null || h == null) return null;
		Value rot = map.Lookup(_rotation);
		map.map.TryGetValue(_handle, out Value handle);
		var bb = (handle as ValWrapper)?.content as MathUtils.BoundingBox;
		if (bb == null) {
			bb = new MathUtils.BoundingBox();
			map.map[_handle] = new ValWrapper(bb);
		}
		var center = new Vector2d(x.DoubleValue(), y.DoubleValue());
		var halfSize = new Vector2d(w.DoubleValue() / 2, h.DoubleValue() / 2);
		double rotation = (rot == null ? 0 : rot.DoubleValue()) * Mathf.Deg2Rad;
		if (bb.changeCount == 0 || bb.center.x != center.x || bb.center.y != center.y || bb.halfSize.x != halfSize.x
				|| bb.halfSize.y != halfSize.y || bb.rotation != rotation) {
			bb.center = center;
			bb.halfSize = halfSize;
			bb.rotation = rotation;
			bb.changeCount = ++boundsChanges;
		}
		return bb;
	}
}
