// Stand-in for the game engine's UI parts: UI, TMPro, EventSystems, Events, Canvas, RectTransformUtility, XR, Rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {

/// <summary>A screen-space overlay canvas.</summary>
public sealed class Canvas : Behaviour {
	public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
}

/// <summary>Rect arithmetic: a rect transform's rect placed at its world position, scaled by lossyScale.</summary>
public sealed class RectTransformUtility {
	/// <summary>
	/// cam and the rect's rotation are ignored and the result is always true in this stub, while
	/// Unity projects the point through the camera onto the rect's plane and returns false when it
	/// misses.
	/// </summary>
	public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
		Vector3 p = rect.position, s = rect.lossyScale;
		localPoint = new Vector2((screenPoint.x - p.x) / (s.x == 0 ? 1 : s.x), (screenPoint.y - p.y) / (s.y == 0 ? 1 : s.y));
		return true;
	}
	public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
		ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
}
}

namespace UnityEngine.Events {
public delegate void UnityAction();
public abstract class UnityEventBase { }
/// <summary>Calls its listeners in the order they were added.</summary>
[Serializable]
public class UnityEvent : UnityEventBase {
	readonly List<UnityAction> calls = new List<UnityAction>();
	public void AddListener(UnityAction call) { calls.Add(call); }
	public void Invoke() { foreach (var c in calls.ToArray()) c(); }
}
[Serializable]
public abstract class UnityEvent<T0> : UnityEventBase { }
}

namespace UnityEngine.EventSystems {
public class EventSystem : MonoBehaviour {
	public static EventSystem current { get; set; }
	public GameObject currentSelectedGameObject { get; private set; }
	/// <summary>
	/// Only the field changes here, while Unity also sends deselect and select events to the old
	/// and new objects.
	/// </summary>
	public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	void OnEnable() { if (current == null) current = this; }
	void OnDisable() { if (current == this) current = null; }
}
public class PointerEventData {
	public Vector2 position { get; set; }
	public Camera pressEventCamera { get; set; }
}
public interface IEventSystemHandler { }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI {
public abstract class Graphic : MonoBehaviour {
	public virtual Color color { get; set; } = Color.white;
}
public class Image : Graphic {
	public Sprite sprite { get; set; }
}
public struct ColorBlock {
	public Color normalColor { get; set; }
	public Color disabledColor { get; set; }
}
public class Selectable : MonoBehaviour {
	public bool interactable { get; set; } = true;
	public ColorBlock colors { get; set; }
	public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
}
public class Button : Selectable {
	public class ButtonClickedEvent : UnityEvent { }
	public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
}
public class CanvasScaler : MonoBehaviour {
	public float scaleFactor { get; set; } = 1;
}
public class ScrollRect : MonoBehaviour {
	public float scrollSensitivity { get; set; } = 1;
	public float verticalNormalizedPosition { get; set; }
}
}

namespace TMPro {
public abstract class TMP_Text : UnityEngine.UI.Graphic {
	public virtual string text { get; set; }
	public float fontSize { get; set; } = 36;
	/// <summary>An estimate: 0.6 em per character of the longest line.</summary>
	public virtual float preferredWidth {
		get {
			int n = 0;
			foreach (var line in (text ?? "").Split('\n')) n = Math.Max(n, line.Length);
			return n * fontSize * .6f;
		}
	}
	/// <summary>
	/// ForceMeshUpdate does nothing in this stub, while TextMeshPro rebuilds the text mesh at once.
	/// </summary>
	public virtual void ForceMeshUpdate() { }
}
public class TextMeshProUGUI : TMP_Text { }
public class TMP_InputField : UnityEngine.UI.Selectable {
	public string text { get; set; } = "";
}
}

namespace UnityEngine.XR {
public enum XRNode { LeftHand = 4 }
public enum InputDeviceRole : uint { Unknown = 0 }
public struct InputDevice {
	public string name { get; }
	public InputDeviceRole role { get; }
	public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1.0f) => false;
}
/// <summary>No XR hardware: no device is ever found.</summary>
public class InputDevices {
	public static void GetDevicesAtXRNode(XRNode node, List<InputDevice> inputDevices) { inputDevices.Clear(); }
}
}

namespace UnityEngine.Rendering {
public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}
