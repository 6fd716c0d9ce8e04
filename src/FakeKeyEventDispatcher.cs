using UnityEngine;

/// <summary>
/// Delivers a made-up key event (e.g. from the on-screen keyboard) to the console, the same way
/// as a key event that comes through OnGUI.
/// </summary>
public static class FakeKeyEventDispatcher {
	public static void Send(Event evt) {
		foreach (var console in Object.FindObjectsOfType<Console>()) console.HandleKey(evt);
	}
}
