using UnityEngine;

/// <summary>
/// The screen camera's pan-and-zoom control.  ScreenAdjuster turns it off when the screen is
/// laid out for a desktop window.
/// </summary>
public class ScreenPanZoom : MonoBehaviour {
}
