using UnityEngine;
using TMPro;
using Miniscript;

/// <summary>
/// Picks Unity's frame-rate and vsync settings each frame by mode, slowing down when the shell is
/// idle.
/// </summary>
public class SpeedManager : MonoBehaviour {

	public Shell shell;
	public Mode mode;
	public TextMeshProUGUI debugText;

	public enum Mode {
		autoVsync,
		autoTFR,
		fixed60,
		bestVsync,
		vsync1,
		afap,
	}

	int prevVsyncCount;
	float estVsyncRate;

	protected void Update() {
		float delta = Time.unscaledDeltaTime;
		float fps = 1 / delta;

		// Estimate the display's refresh rate via our own measurements.
		if (prevVsyncCount == 1 && QualitySettings.vSyncCount == 1) {
			float vsyncRate = fps * prevVsyncCount;
			if (vsyncRate > estVsyncRate && vsyncRate < 750) {
				// (Values beyond that are probably bogus.)
				estVsyncRate = vsyncRate;
			}
		}
		// Overwrites the measured estimate above with the refresh rate the display reports.
		estVsyncRate = Mathf.RoundToInt((float)Screen.mainWindowDisplayInfo.refreshRate.value);
		prevVsyncCount = QualitySettings.vSyncCount;

		// Seconds since the shell last reported activity; more than 2 switches the auto modes to
		// 15 Hz.
		float idleTime = Time.time - shell.lastNonidleTime;
		switch (mode) {
		  case Mode.autoVsync:
			// Try to keep the processing to roughly 60 Hz, or 15 Hz when
			// the shell has been idle for more than 2 seconds.
			// (Here's where we use, or try to estimate, the actual refresh rate.)
			Application.targetFrameRate = -1;	// (don't use targetFrameRate mode at all)
			// Vsync count is frames skipped per update, e.g. 120 Hz / 15 = 8; clamped to 1..10.
			QualitySettings.vSyncCount = Mathf.RoundToInt(Mathf.Clamp(estVsyncRate / (idleTime > 2 ? 15 : 60), 1, 10));
			break;
		  case Mode.autoTFR:
			// Try to keep the processing to 60 Hz, or 15 Hz when
			// the shell has been idle for more than 2 seconds.
			// Uses targetFrameRate setting, period.
			Application.targetFrameRate = idleTime > 2 ? 15 : 60;
			QualitySettings.vSyncCount = 0;
			break;
		  case Mode.fixed60:
			// Try to keep the processing to a fixed 60 Hz,
			// uses targetFrameRate setting, regardless of idle.
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
			break;
		  case Mode.vsync1:
			// Configure vsync for every display frame.
			Application.targetFrameRate = -1; 
			QualitySettings.vSyncCount = 1;
			break;
		  case Mode.bestVsync:
			// Configure Unity to run every other display frame (on a 120/144 fps display; immediate on 60 Hz).
			Application.targetFrameRate = -1; 
			QualitySettings.vSyncCount = Mathf.RoundToInt(Mathf.Clamp(estVsyncRate / 60, 1, 10));
			break;
		  case Mode.afap:
			// Totally unthrottled: as fast as possible
			Application.targetFrameRate = -1; 
			QualitySettings.vSyncCount = 0;
			break;
		}

		if (debugText != null) {
			debugText.text = string.Format("Mode: {0}\nfps: {1:0}\nestV: {2:0}\nidle: {3:0.0}\ntarget: {4}\nvsync: {5}",
				mode, fps, estVsyncRate, idleTime, Application.targetFrameRate, QualitySettings.vSyncCount);
		}
	}

	public void SetMode(int modeNum) {
		// The int maps to enum order, so reordering Mode changes which number selects which mode.
		mode = (Mode)modeNum;
	}
	public void SetModeFloat(float modeNum) {
		SetMode(Mathf.RoundToInt(modeNum));
	}
}
