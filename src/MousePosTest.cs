/*
 * Each frame writes the mouse position to this object's text and a block of screen and main-camera
 * size readouts to otherInfoText, rebuilding both strings every frame.
 */
using System.Text;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class MousePosTest : MonoBehaviour
{
	public TextMeshProUGUI otherInfoText;

	protected void Update()
	{
		GetComponent<TextMeshProUGUI>().text = Input.mousePosition.ToString();
		StringBuilder sb = new StringBuilder();
		sb.Append("Screen.dpi: " + Screen.dpi.ToString() + "\n");
		sb.Append("Screen width: " + Screen.width.ToString() + "\n");
		sb.Append("Screen height: " + Screen.height.ToString() + "\n");
		sb.Append("Camera width, height: " + Camera.main.pixelWidth.ToString() + "," + Camera.main.pixelHeight.ToString() + "\n");
		sb.Append("Scaled width, height: " + Camera.main.scaledPixelWidth.ToString() + "," + Camera.main.scaledPixelHeight.ToString() + "\n");
		// Viewport point (1,1) maps to the camera's top-right pixel, so this shows the viewport
		// size in pixels.
		sb.Append("Viewport size: " + Camera.main.ViewportToScreenPoint(Vector3.one).ToString() + "\n");
		otherInfoText.text = sb.ToString();
	}
}
