// Stand-in for the game engine's textures, sprites, materials, meshes, renderers and colliders.
using System;
using StbImageSharp;

namespace UnityEngine {

public enum FilterMode { Point = 0, Bilinear = 1 }
public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
public enum TextureFormat { ARGB32 = 5 }
public enum SpriteMeshType { FullRect = 0, Tight = 1 }

public class Texture : Object {
	public virtual int width { get; set; }
	public virtual int height { get; set; }
	public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	public TextureWrapMode wrapMode { get; set; }
	public int anisoLevel { get; set; } = 1;
}

/// <summary>Real pixels, bottom row first.</summary>
public sealed class Texture2D : Texture {
	internal Color32[] pix;
	public Texture2D(int width, int height) { Reinitialize(width, height); }
	/// <summary>
	/// textureFormat and mipChain are ignored here, while in Unity they set the pixel format and
	/// build mipmaps.
	/// </summary>
	public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
	public bool Reinitialize(int width, int height) {
		this.width = width; this.height = height;
		pix = new Color32[width * height];
		return true;
	}

	int Index(int x, int y) {
		if (wrapMode == TextureWrapMode.Repeat) { x = Mod(x, width); y = Mod(y, height); }
		else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
		return y * width + x;
	}
	static int Mod(int a, int n) => ((a % n) + n) % n;

	public Color GetPixel(int x, int y) => pix[Index(x, y)];
	/// <summary>
	/// Coordinates outside the texture are dropped in this stub, unlike Unity, which clamps or
	/// repeats them by wrapMode.
	/// </summary>
	public void SetPixel(int x, int y, Color color) {
		if (x >= 0 && y >= 0 && x < width && y < height) pix[y * width + x] = color;
	}
	public Color32[] GetPixels32() => (Color32[])pix.Clone();
	public void SetPixels32(Color32[] colors, int miplevel) => Array.Copy(colors, pix, Math.Min(colors.Length, pix.Length));
	/// <summary>
	/// Apply does nothing here, while in Unity it uploads pixel changes to the GPU.
	/// </summary>
	public void Apply() { }

	/// <summary>Copies from the active render target: nothing is rendered, so the pixels become blank.</summary>
	public void ReadPixels(Rect source, int destX, int destY) {
		for (int j = 0; j < (int)source.height; j++)
			for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
	}

	/// <summary>Decodes PNG/JPG/etc. and resizes to the image.</summary>
	public bool LoadImage(byte[] data) {
		ImageResult img;
		try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { return false; }
		Reinitialize(img.Width, img.Height);
		for (int y = 0; y < height; y++) {
			int src = (height - 1 - y) * width * 4;
			for (int x = 0; x < width; x++, src += 4)
				pix[y * width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
		}
		return true;
	}
}

public class RenderTexture : Texture {
	public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	public static RenderTexture active { get; set; }
}

public sealed class Sprite : Object {
	public Texture2D texture { get; private set; }
	public Rect rect { get; private set; }
	/// <summary>Pivot in pixels from the rect's corner.</summary>
	public Vector2 pivot { get; private set; }

	/// <summary>pivot is normalized (0-1) within rect.</summary>
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0,
		SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default) =>
		new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
}

public class Shader : Object {
	/// <summary>
	/// Find never returns null in this stub, while Unity gives null for a shader name it doesn't
	/// know.
	/// </summary>
	public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object {
	public Texture mainTexture { get; set; }
	public Material(Shader shader) { }
}

/// <summary>Nothing is drawn, so the values set are dropped.</summary>
public sealed class MaterialPropertyBlock {
	public void SetColor(string name, Color value) { }
}

public sealed class Mesh : Object {
	public Vector3[] vertices { get; set; }
	public int[] triangles { get; set; }
	public Vector2[] uv { get; set; }
	public Color[] colors { get; set; }
	public Rendering.IndexFormat indexFormat { get; set; }
	public void RecalculateBounds() { }
	/// <summary>
	/// SetUVs drops the coordinates here, unlike Unity, which stores them in the given channel.
	/// </summary>
	public void SetUVs(int channel, Vector4[] uvs) { }
}

public sealed class MeshFilter : Component {
	public Mesh sharedMesh { get; set; }
	public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
}

public class Renderer : Component {
	public Material material { get; set; }
	public int sortingLayerID { get; set; }
	public int sortingOrder { get; set; }
	public void SetPropertyBlock(MaterialPropertyBlock properties) { }
}
public sealed class SpriteRenderer : Renderer {
	public Sprite sprite { get; set; }
	public Color color { get; set; } = Color.white;
}
public class MeshRenderer : Renderer { }

public class Collider : Component {
	public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	/// <summary>The point of the collider nearest to position (position itself when inside).</summary>
	public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
}
/// <summary>An axis-aligned box (rotation is ignored).</summary>
public class BoxCollider : Collider {
	public Vector3 center { get; set; }
	public Vector3 size { get; set; } = Vector3.one;
	public override Bounds bounds {
		get {
			var s = transform.lossyScale;
			var size3 = Vector3.Scale(size, s);
			return new Bounds(transform.position + Vector3.Scale(center, s),
				new Vector3(Math.Abs(size3.x), Math.Abs(size3.y), Math.Abs(size3.z)));
		}
	}
}
}
