// Stand-in for the game engine's screen, display and camera: sizes and rect arithmetic; nothing is drawn.

namespace UnityEngine {

public struct Resolution {
	public int width { get; set; }
	public int height { get; set; }
}
public struct RefreshRate {
	public double value;
}
public struct DisplayInfo {
	public RefreshRate refreshRate;
}
public enum ScreenOrientation { LandscapeLeft = 3 }

/// <summary>A 1024x768 window (until SetResolution) on a 1920x1080 desktop.</summary>
public sealed class Screen {
	const int DesktopW = 1920, DesktopH = 1080;
	public static int width { get; private set; } = 1024;
	public static int height { get; private set; } = 768;
	/// <summary>
	/// dpi is a fixed 96 in this stub, unlike Unity, which reports the device's screen density and
	/// 0 when it can't tell.
	/// </summary>
	public static float dpi => 96;
	public static bool fullScreen { get; set; }
	public static Resolution currentResolution => new Resolution { width = DesktopW, height = DesktopH };
	public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
	public static Rect[] cutouts => new Rect[0];
	public static Rect safeArea => new Rect(0, 0, width, height);
	public static Vector2 mainWindowPosition => Vector2.zero;
	public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo { refreshRate = new RefreshRate { value = 60 } };
	public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) {
		Screen.width = width; Screen.height = height; fullScreen = fullscreen;
	}
	internal static void Reset() { width = 1024; height = 768; fullScreen = false; }
}

public class Display {
	public static Display main { get; } = new Display();
	public int systemWidth => Screen.currentResolution.width;
	public int systemHeight => Screen.currentResolution.height;
}

/// <summary>An orthographic camera; rect is normalized against the screen (or target texture).</summary>
public sealed class Camera : Behaviour {
	/// <summary>The first enabled camera tagged "MainCamera".</summary>
	public static Camera main {
		get {
			foreach (var b in Engine.behaviours) if (b is Camera c && c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera") return c;
			return null;
		}
	}
	public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
	public float orthographicSize { get; set; } = 5;
	public int cullingMask { get; set; } = -1;
	public RenderTexture targetTexture { get; set; }

	Vector2 Target => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);
	public Rect pixelRect {
		get { var s = Target; return new Rect(rect.x * s.x, rect.y * s.y, rect.width * s.x, rect.height * s.y); }
		set { var s = Target; rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
	}
	public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
	public int pixelHeight => Mathf.RoundToInt(pixelRect.height);
	public int scaledPixelWidth => pixelWidth;
	public int scaledPixelHeight => pixelHeight;

	public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
	/// <summary>
	/// Render does nothing in this stub, unlike Unity, where it draws the camera's view into its
	/// target.
	/// </summary>
	public void Render() { }
}
}
