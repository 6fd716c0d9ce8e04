using UnityEngine;
using MiniScript.UnityWorkarounds;

// This works around an issue wherein mouse scroll wheels give a bunch of scroll
// events, rather than a single one. So, you can't just press on it once and have
// it move one "unit", but instead you often get 8 or 12 or so units, all at once,
// with each having less and less of an effect. So, you can just spin it lightly,
// and suddenly shoot hundreds of units down the list. This script watches for this,
// and when it happens, sets up a scaling factor to divide everything by so each
// "click" has a reasonable effect. I have no idea whether this will work on a Mac,
// but it does so on Windows (I haven't tested laptop touchpads if Horizontal scroll
// works at all, or if switching to edge scrolling would work).

public class ScrollWheelWorkaround : MonoBehaviour {
	public static ScrollWheelWorkaround instance { get; private set; }

	public float scaleFactor = 1f;
	private float[] scrollRectSensitivities;

	// Array of things to adjust.
	public ScrollRectFixed[] scrollRectsToAdjust;
	
	protected void Awake() {
		// This only keeps track of the most recent instance. If a second one wakes up, it replaces
		// the first.
		instance = this;
	}

	protected void Start() {
		int count = scrollRectsToAdjust.Length;
		scrollRectSensitivities = new float[count];
		for (int i=0; i<count; i++) {
			// The starting sensitivities are saved so that each later adjustment scales from these
			// values and not from a value that was already scaled. Scroll rects added after Start
			// are not covered.
			scrollRectSensitivities[i] = scrollRectsToAdjust[i].scrollSensitivity;
		}
	}
	
	protected void Update () {
		float scrollVal = Mathf.Abs(Input.GetAxisRaw("Mouse ScrollWheel"));
		// A raw axis value near zero means there was no scroll this frame. This check also stops
		// 1/scrollVal from dividing by zero.
		if (scrollVal < 0.001f) return;			// no scroll there

		// The factor only ever grows. A later step that is larger (and so has a smaller
		// reciprocal) leaves it as it is. For example, a first step of 0.1 sets the factor to 10,
		// and a later step of 0.2 does not change it.
		if (scrollVal < 1f && 1f / scrollVal > scaleFactor + 0.00001f) {
			// We saw a scroll wheel input less than 1, which means we're seeing
			// an event per tiny bit of scroll, which is the issue. So update our
			// scaleFactor to compensate. We call this once, then lock it in: if
			// we tweak down on the wheel to make a small adjustment, then scroll
			// possibly even less, this would change the scaleFactor, stretching
			// the scrolling out, which we don't want. And if we switch between
			// one mouse and another mouse, one or the other of those will just be
			// a bit "off" - fine, that's acceptable.
			scaleFactor = 1f / scrollVal;

			Debug.Log(string.Format("ScrollWheelWorkaround: saw scroll of {0}, so adjusted scaleFactor to {1}", scrollVal, scaleFactor));

			// We have to change all the sensitivites of the various ScrollRects we
			// also have to deal with.
			for(int i=0, iMax=scrollRectsToAdjust.Length; i<iMax; i++) {
				scrollRectsToAdjust[i].scrollSensitivity = scrollRectSensitivities[i] * scaleFactor;
			}
		}
	}
}
