/*
 * Runs only from the context-menu Adjust command, in two passes over active children: the first
 * totals widths and gaps, the second places each child's center.
 */
using UnityEngine;

// Center a group of objects horizontally along the X axis, with a fixed gap between neighbors.

public class LayoutGroup3D : MonoBehaviour
{
	public float gap = 0.1f;
	public bool invertX;
	
	[ContextMenu("Adjust")]
	void Adjust() {
		float scale = transform.lossyScale.x;
		float width = 0;
		int count = 0;
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (!child.gameObject.active) continue;
			var childCollider = child.GetComponentInChildren<Collider>();
			// The collider's world width divided by the parent's X scale gives local units; each
			// active child needs a collider somewhere in its hierarchy.
			float w = childCollider.bounds.extents.x * 2 / scale;
			width += w;
			if (count++ > 0) width += gap;
		}
		float runningX = -width / 2;
		for (int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if (!child.gameObject.active) continue;
			var childCollider = child.GetComponentInChildren<Collider>();
			float w = childCollider.bounds.extents.x * 2 / scale;
			Debug.Log($"{child.name} has width {w}; placing at {runningX} + {w / 2}");
			// With widths 1 and 2 and gap 0.1, the total is 3.1 and the centers land at -1.05 and
			// 0.55; Y and Z are always reset to 0, and invertX mirrors X.
			child.localPosition = new Vector3(runningX + w / 2, 0, 0) * (invertX ? -1 : 1);
			runningX += w + gap;
		}
	}
}
