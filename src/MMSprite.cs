using UnityEngine;
using Miniscript;

/// <summary>
/// The renderer of one script sprite: its Sprite, tint and draw order, the corners of the quad
/// it is drawn on, and the cached world bounds map that MiniMicroAPI keeps here.
/// </summary>
public class MMSprite : MonoBehaviour {
	public int sortingOrder { get; set; }
	public int sortingLayerID { get; set; }
	public Sprite sprite { get; set; }
	public Color color { get; set; }

	// World bounds cache: the map, whether the sprite moved since, and the localBounds
	// changeCount that it was made from.
	public bool boundsMapDirty;
	public ValMap boundsMap;
	public int localChangeCounter;

	Vector2[] localCorners;		// set by SetLocalCorners; null = the sprite's own rectangle

	public bool UsesTexture(Texture2D tex) {
		return sprite != null && sprite.texture == tex;
	}

	/// <summary>The quad's corners in local space: bottom-left, bottom-right, top-right, top-left.</summary>
	public Vector2[] GetLocalCorners() {
		if (localCorners != null || sprite == null) return GetLocalCornersForSize(0, 0);
		float left = -sprite.pivot.x, bottom = -sprite.pivot.y;
		float right = left + sprite.rect.width, top = bottom + sprite.rect.height;
		return new[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(right, top), new Vector2(left, top) };
	}

	/// <summary>The corners for an image of the given size, centred (or as set).</summary>
	public Vector2[] GetLocalCornersForSize(float width, float height) {
		if (localCorners != null) return (Vector2[])localCorners.Clone();
		float w = width / 2, h = height / 2;
		return new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) };
	}

	public void SetLocalCorners(Vector2[] corners) {
		localCorners = (Vector2[])corners.Clone();
	}
}
