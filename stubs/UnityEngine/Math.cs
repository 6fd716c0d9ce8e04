// Stand-in for the game engine's math types: vectors, Color, Color32, Rect, Bounds, Mathf.
using System;
using System.Globalization;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public float magnitude => (float)Math.Sqrt(x * x + y * y);
	public float sqrMagnitude => x * x + y * y;
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public override string ToString() => Mathf.Join("F2", x, y);
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
	public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public override string ToString() => ToString("F2");
	public string ToString(string format) => Mathf.Join(format, x, y, z);
}

public struct Vector4 {
	public float x, y, z, w;
	public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Vector4 zero => new Vector4(0, 0, 0, 0);
	public override string ToString() => ToString("F2");
	public string ToString(string format) => Mathf.Join(format, x, y, z, w);
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b) : this(r, g, b, 1) { }
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new Color(1, 1, 1);
	public static Color black => new Color(0, 0, 0);
	public static Color gray => new Color(.5f, .5f, .5f);
	public static Color red => new Color(1, 0, 0);
	public static Color blue => new Color(0, 0, 1);
	public static Color clear => new Color(0, 0, 0, 0);
	public static Color Lerp(Color a, Color b, float t) { t = Mathf.Clamp01(t); return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }
	public static bool operator ==(Color x, Color y) => Math.Abs(x.r - y.r) < 1e-5f && Math.Abs(x.g - y.g) < 1e-5f && Math.Abs(x.b - y.b) < 1e-5f && Math.Abs(x.a - y.a) < 1e-5f;
	public static bool operator !=(Color x, Color y) => !(x == y);
	public override string ToString() => "RGBA" + Mathf.Join("F3", r, g, b, a);

	/// <summary>Hue, saturation and value, each 0-1.</summary>
	public static void RGBToHSV(Color c, out float H, out float S, out float V) {
		float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
		V = max;
		S = max > 0 ? d / max : 0;
		if (d <= 0) { H = 0; return; }
		if (max == c.r) H = (c.g - c.b) / d;
		else if (max == c.g) H = 2 + (c.b - c.r) / d;
		else H = 4 + (c.r - c.g) / d;
		H /= 6;
		if (H < 0) H += 1;
	}
	public static Color HSVToRGB(float H, float S, float V) {
		float h = (H - (float)Math.Floor(H)) * 6;
		int i = (int)Math.Floor(h) % 6;
		float f = h - (float)Math.Floor(h), p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
		switch (i) {
			case 0: return new Color(V, t, p);
			case 1: return new Color(q, V, p);
			case 2: return new Color(p, V, t);
			case 3: return new Color(p, q, V);
			case 4: return new Color(t, p, V);
			default: return new Color(V, p, q);
		}
	}
}

public struct Color32 {
	public byte r, g, b, a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color32 Lerp(Color32 a, Color32 b, float t) { t = Mathf.Clamp01(t); return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t)); }
	static byte B(float f) => (byte)Math.Round(Math.Clamp(f, 0, 1) * 255);
	public static implicit operator Color32(Color c) => new Color32(B(c.r), B(c.g), B(c.b), B(c.a));
	public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
}

public struct Rect {
	public float x { get; set; }
	public float y { get; set; }
	public float width { get; set; }
	public float height { get; set; }
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	/// <summary>
	/// These edge values are read-only here and always come from x, y, width and height. The
	/// engine's xMin, yMin, xMax and yMax can also be set, which moves one edge and keeps the
	/// opposite edge fixed.
	/// </summary>
	public float xMin => x;
	public float yMin => y;
	public float xMax => x + width;
	public float yMax => y + height;
	public float left => x;
	public float top => y;
	public Vector2 min => new Vector2(x, y);
	public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
}

public struct Bounds {
	public Vector3 center { get; set; }
	public Vector3 extents { get; set; }
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * .5f; }
	public Vector3 min => center - extents;
	public Vector3 max => center + extents;
	public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
}

public struct Mathf {
	public const float PI = 3.14159274F;
	public const float Deg2Rad = PI * 2F / 360F;
	public const float Rad2Deg = 1F / Deg2Rad;
	public static float Abs(float f) => Math.Abs(f);
	public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	public static float Clamp01(float value) => Clamp(value, 0, 1);
	/// <summary>Rounds halves to even, as the engine does.</summary>
	public static float Round(float f) => (float)Math.Round(f);
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static float Min(float a, float b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static float Floor(float f) => (float)Math.Floor(f);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	internal static string Join(string format, params float[] v) => "(" + string.Join(", ", Array.ConvertAll(v, f => f.ToString(format, CultureInfo.InvariantCulture))) + ")";
}

public struct LayerMask {
	/// <summary>
	/// Only these fixed built-in names map to a layer index. Any layer name defined in a project's
	/// settings gets no index here, so GetMask leaves its bit out. The engine would resolve such a
	/// name from the project.
	/// </summary>
	static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
	static int NameToLayer(string name) => Array.IndexOf(layers, name);
	public static int GetMask(params string[] layerNames) {
		int m = 0;
		foreach (var n in layerNames) { int i = NameToLayer(n); if (i >= 0) m |= 1 << i; }
		return m;
	}
}

public struct SortingLayer {
	static readonly System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string> { "Default" };
	/// <summary>A stable id per name (names are registered on first use).</summary>
	public static int NameToID(string name) {
		int i = names.IndexOf(name);
		if (i < 0) { names.Add(name); i = names.Count - 1; }
		return i;
	}
}
}
