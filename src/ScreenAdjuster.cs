using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// A helper component which fits the main camera's viewport and the canvas scaling to the current screen size.
/// </summary>
public class ScreenAdjuster : MonoBehaviour
{
	public Camera mobileSupportCam;
	public bool enableMobileSupport = true;
	public FormatText debugText;

	Vector2 resolution;
	public CanvasScaler[] canvases;
	Shell shell;


	protected void Awake()
	{
		enableMobileSupport = mobileSupportCam != null && mobileSupportCam.gameObject.activeInHierarchy;
	}

	Vector2 GetCurrentScreenSize()
	{
		Vector2 size;
		size.x = Screen.width;
		size.y = Screen.height;
		return size;
	}

	void Update()
	{
		Vector2 r = GetCurrentScreenSize();
		// The layout is redone only when the screen size changes; UpdateLayout stores the new
		// size.
		if (resolution != r) {
			if (debugText != null) debugText.SetString(string.Format("screen {0}x{1}, orientation {2}", r.x, r.y, Screen.orientation));
			UpdateLayout();
		}
	}

	[ContextMenu("Setup Split View")]
	void SetupSplitView()
	{
		mobileSupportCam.transform.parent.gameObject.SetActive(true);
		Camera.main.rect = new Rect(0, .5f, 1, .5f);
	}

	[ContextMenu("Setup Full View")]
	void SetupFullView()
	{
		if (mobileSupportCam != null) mobileSupportCam.transform.parent.gameObject.SetActive(false);
		Camera.main.GetComponent<ScreenPanZoom>().enabled = false;
		Camera.main.rect = new Rect(0, 0, 1, 1);
	}

	/// <summary>
	/// Picks a scale factor that fits the console into the screen (or the upper half of it, in
	/// portrait mode with mobile support), centers the main camera's pixel rect accordingly,
	/// and applies the same scale factor to all canvases.
	/// </summary>
	[ContextMenu("Update Layout")]
	public void UpdateLayout()
	{
		if (shell == null) shell = GetComponent<Shell>();
		resolution = GetCurrentScreenSize();
		float height = resolution.y;

		if (enableMobileSupport) {
			// Portrait with mobile support uses the top half for the console and leaves the bottom
			// half to the mobile camera.
			if (resolution.x < resolution.y) {
				SetupSplitView();
				height *= .5f;
			} else {
				SetupFullView();
			}
		} else {
			SetupFullView();
		}

		// constants
		Vector2 gameSize = new Vector2(1024, 768);
		// The bezel adds a border, so the area to fit is larger with it shown.
		if (!shell.bezel.enabled) {
			gameSize = new Vector2(960, 640);
		}
		float scaleFactor = Mathf.Min(resolution.x / gameSize.x, height / gameSize.y);
		// A zero or missing screen size would give a 0, infinite or NaN factor, so 1 is used
		// instead.
		if (float.IsInfinity(scaleFactor) || float.IsNaN(scaleFactor) || scaleFactor == 0) scaleFactor = 1;

		// If the scale factor is sufficiently close to an integer, just use that integer.
		float sfmodulo1 = scaleFactor % 1;
		// Example: 1.97 becomes 2 and 2.03 becomes 2, which keeps pixels evenly sized.
		if (sfmodulo1 < .05f || sfmodulo1 > .95f) {
			scaleFactor = Mathf.Round(scaleFactor);
		}
		// Likewise, if it is close to a half-integer, snap it to that half-integer.
		var halfModulo = scaleFactor % .5f;
		// Example: 1.52 becomes 1.5.
		if (halfModulo < .05f || halfModulo > .45f) {
			scaleFactor = Mathf.Round(scaleFactor * 2f) / 2f;
		}

		gameSize *= scaleFactor;
		// Centres the console; any leftover space is split evenly on both sides.
		Camera.main.pixelRect = new Rect(resolution.x/2 - gameSize.x/2, height/2 - gameSize.y/2, gameSize.x, gameSize.y);

		// For mobile support, move the main camera's rect up above the mobile camera's area
		if (mobileSupportCam != null && mobileSupportCam.gameObject.activeInHierarchy) {
			var r = Camera.main.rect;
			r.y = mobileSupportCam.rect.height;
			Camera.main.rect = r;
		}

		// Set the canvas scale factor to completely match the scale factor of the camera
		// This way, the shell's canvas can remain oblivious to the actual resolution of the screen while
		// still presenting sharp, full pixel UI controls.
		foreach (CanvasScaler canvas in canvases) {
			// Canvases use the camera's factor so UI pixels line up with the display pixels.
			canvas.scaleFactor = scaleFactor;
		}
	}
}
