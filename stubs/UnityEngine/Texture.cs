// Stand-in for the game engine's textures, sprites, materials, meshes, renderers and colliders.
using System;
using StbImageSharp;

namespace UnityEngine {

public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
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
	public TextureFormat format { get; private set; }
	public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
	public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
		format = textureFormat;
		Reinitialize(width, height);
	}
	public bool Reinitialize(int width, int height) {
		this.width = width; this.height = height;
		pix = new Color32[width * height];
		return true;
	}
	public bool Resize(int width, int height) => Reinitialize(width, height);

	int Index(int x, int y) {
		if (wrapMode == TextureWrapMode.Repeat) { x = Mod(x, width); y = Mod(y, height); }
		else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
		return y * width + x;
	}
	static int Mod(int a, int n) => ((a % n) + n) % n;

	public Color GetPixel(int x, int y) => pix[Index(x, y)];
	public void SetPixel(int x, int y, Color color) {
		if (x >= 0 && y >= 0 && x < width && y < height) pix[y * width + x] = color;
	}
	public Color[] GetPixels() => GetPixels(0, 0, width, height);
	public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
		var r = new Color[blockWidth * blockHeight];
		for (int j = 0; j < blockHeight; j++)
			for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = pix[(y + j) * width + x + i];
		return r;
	}
	public Color32[] GetPixels32() => (Color32[])pix.Clone();
	public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
	public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
		for (int j = 0; j < blockHeight; j++)
			for (int i = 0; i < blockWidth; i++) pix[(y + j) * width + x + i] = colors[j * blockWidth + i];
	}
	public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
	public void SetPixels32(Color32[] colors, int miplevel) => Array.Copy(colors, pix, Math.Min(colors.Length, pix.Length));
	public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) {
		for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, pix, (y + j) * width + x, blockWidth);
	}
	public void Apply() { }
	public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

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
	public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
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
	public float pixelsPerUnit { get; private set; }
	public Vector4 border { get; private set; }
	/// <summary>Local bounds in world units, around the pivot.</summary>
	public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
		new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

	/// <summary>pivot is normalized (0-1) within rect.</summary>
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
		Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) =>
		new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border };
}

public class Shader : Object {
	public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object {
	public Shader shader { get; set; }
	public Texture mainTexture { get; set; }
	public Color color { get; set; } = Color.white;
	public Material(Shader shader) { this.shader = shader; }
	public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
}

public sealed class MaterialPropertyBlock {
	public readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
	public void SetColor(string name, Color value) { values[name] = value; }
}

public sealed class Mesh : Object {
	public Vector3[] vertices { get; set; }
	public int[] triangles { get; set; }
	public Vector2[] uv { get; set; }
	public Color[] colors { get; set; }
	public Rendering.IndexFormat indexFormat { get; set; }
	public Bounds bounds { get; set; }
	readonly System.Collections.Generic.Dictionary<int, Vector4[]> uvs = new System.Collections.Generic.Dictionary<int, Vector4[]>();
	public void RecalculateBounds() {
		if (vertices == null || vertices.Length == 0) { bounds = default; return; }
		Vector3 lo = vertices[0], hi = vertices[0];
		foreach (var v in vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
		bounds = new Bounds((lo + hi) * .5f, hi - lo);
	}
	public void SetUVs(int channel, Vector4[] uvs) { this.uvs[channel] = uvs; }
}

public sealed class MeshFilter : Component {
	public Mesh sharedMesh { get; set; }
	public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
}

public class Renderer : Component {
	public bool enabled { get; set; } = true;
	public Material material { get; set; }
	public int sortingLayerID { get; set; }
	public int sortingOrder { get; set; }
	public MaterialPropertyBlock propertyBlock;
	public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties; }
}
public sealed class SpriteRenderer : Renderer {
	public Sprite sprite { get; set; }
	public Color color { get; set; } = Color.white;
}
public class MeshRenderer : Renderer { }

public class Collider : Component {
	public bool enabled { get; set; } = true;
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
