// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.XR;
using UnityEngine.Rendering;

namespace TMPro {
public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic {
	public virtual string text { get; set; }
	public virtual float preferredWidth { get; }
	public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { throw new System.NotImplementedException(); }
}
public class TextMeshProUGUI : TMPro.TMP_Text {
}
public class TMP_InputField : UnityEngine.UI.Selectable {
}
}

namespace UnityEngine {
public class Object {
	public string name { get; set; }
	public static implicit operator bool(Object exists) { throw new System.NotImplementedException(); }
	public static bool operator ==(Object x, Object y) { throw new System.NotImplementedException(); }
	public static bool operator !=(Object x, Object y) { throw new System.NotImplementedException(); }
	public static void Destroy(Object obj) { throw new System.NotImplementedException(); }
	public static T Instantiate<T>(T original, Transform parent) where T : Object { throw new System.NotImplementedException(); }
	public static T FindObjectOfType<T>() where T : Object { throw new System.NotImplementedException(); }
	public static T[] FindObjectsOfType<T>() where T : Object { throw new System.NotImplementedException(); }
}
public class Component : UnityEngine.Object {
	public GameObject gameObject { get; }
	public Transform transform { get; }
	public T GetComponent<T>() { throw new System.NotImplementedException(); }
	public T GetComponentInChildren<T>() { throw new System.NotImplementedException(); }
	public T GetComponentInParent<T>() { throw new System.NotImplementedException(); }
	public T[] GetComponentsInChildren<T>() { throw new System.NotImplementedException(); }
}
public class Behaviour : UnityEngine.Component {
	public bool enabled { get; set; }
}
public class MonoBehaviour : UnityEngine.Behaviour {
	public Coroutine StartCoroutine(IEnumerator routine) { throw new System.NotImplementedException(); }
}
public sealed class GameObject : UnityEngine.Object {
	public GameObject(string name) { }
	public Transform transform { get; }
	public bool activeInHierarchy { get; }
	public bool active { get; set; }
	public void SetActive(bool value) { throw new System.NotImplementedException(); }
	public GameObject gameObject { get; }
	public T GetComponent<T>() { throw new System.NotImplementedException(); }
	public T GetComponentInChildren<T>() { throw new System.NotImplementedException(); }
	public T AddComponent<T>() where T : Component { throw new System.NotImplementedException(); }
}
public class Transform : UnityEngine.Component {
	public Vector3 position { get; set; }
	public Vector3 localPosition { get; set; }
	public Vector3 localScale { get; set; }
	public Vector3 lossyScale { get; }
	public Vector3 localEulerAngles { get; set; }
	public Transform parent { get; set; }
	public int childCount { get; }
	public Transform GetChild(int index) { throw new System.NotImplementedException(); }
	public Transform Find(string n) { throw new System.NotImplementedException(); }
	public void SetParent(Transform p) { throw new System.NotImplementedException(); }
}
public sealed class RectTransform : UnityEngine.Transform {
	public Vector2 anchoredPosition { get; set; }
	public Vector2 sizeDelta { get; set; }
	public Rect rect { get; }
}
public class Renderer : UnityEngine.Component {
	public Material material { get; set; }
	public int sortingLayerID { get; set; }
	public void SetPropertyBlock(MaterialPropertyBlock properties) { throw new System.NotImplementedException(); }
}
public sealed class SpriteRenderer : UnityEngine.Renderer {
	public Color color { get; set; }
}
public class MeshRenderer : UnityEngine.Renderer {
}
public sealed class MeshFilter : UnityEngine.Component {
	public Mesh mesh { get; set; }
	public Mesh sharedMesh { get; set; }
}
public class Collider : UnityEngine.Component {
	public Bounds bounds { get; }
	public Vector3 ClosestPoint(Vector3 position) { throw new System.NotImplementedException(); }
}
public class BoxCollider : UnityEngine.Collider {
}
public sealed class Camera : UnityEngine.Behaviour {
	public static Camera main { get; }
	public int pixelWidth { get; }
	public int pixelHeight { get; }
	public int scaledPixelWidth { get; }
	public int scaledPixelHeight { get; }
	public Rect rect { get; set; }
	public Rect pixelRect { get; set; }
	public float orthographicSize { get; set; }
	public int cullingMask { get; set; }
	public RenderTexture targetTexture { get; set; }
	public Vector3 ViewportToScreenPoint(Vector3 position) { throw new System.NotImplementedException(); }
	public void Render() { throw new System.NotImplementedException(); }
}
public class AudioBehaviour : UnityEngine.Behaviour {
}
public sealed class AudioSource : UnityEngine.AudioBehaviour {
	public AudioClip clip { get; set; }
	public float volume { get; set; }
	public float panStereo { get; set; }
	public float pitch { get; set; }
	public bool loop { get; set; }
	public bool isPlaying { get; }
	public int timeSamples { get; set; }
	public void Play() { throw new System.NotImplementedException(); }
	public void Stop() { throw new System.NotImplementedException(); }
}
public sealed class AudioClip : UnityEngine.Object {
	public float length { get; }
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) { throw new System.NotImplementedException(); }
	public bool GetData(float[] data, int offsetSamples) { throw new System.NotImplementedException(); }
	public delegate void PCMReaderCallback(float[] data);
}
public sealed class Canvas : UnityEngine.Behaviour {
	public Rect pixelRect { get; }
}
public class Texture : UnityEngine.Object {
	public virtual int width { get; set; }
	public virtual int height { get; set; }
	public FilterMode filterMode { get; set; }
	public TextureWrapMode wrapMode { get; set; }
	public int anisoLevel { get; set; }
}
public sealed class Texture2D : UnityEngine.Texture {
	public Texture2D(int width, int height) { }
	public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }
	public bool LoadImage(byte[] data) { throw new System.NotImplementedException(); }
	public Color32[] GetPixels32() { throw new System.NotImplementedException(); }
	public void SetPixels32(Color32[] colors, int miplevel) { throw new System.NotImplementedException(); }
	public Color GetPixel(int x, int y) { throw new System.NotImplementedException(); }
	public void SetPixel(int x, int y, Color color) { throw new System.NotImplementedException(); }
	public void Apply() { throw new System.NotImplementedException(); }
	public void ReadPixels(Rect source, int destX, int destY) { throw new System.NotImplementedException(); }
}
public class RenderTexture : UnityEngine.Texture {
	public RenderTexture(int width, int height, int depth) { }
	public static RenderTexture active { get; set; }
}
public sealed class Sprite : UnityEngine.Object {
	public Texture2D texture { get; }
	public Rect rect { get; }
	public Vector2 pivot { get; }
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { throw new System.NotImplementedException(); }
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) { throw new System.NotImplementedException(); }
}
public class Material : UnityEngine.Object {
	public Texture mainTexture { get; set; }
}
public sealed class MaterialPropertyBlock {
	public MaterialPropertyBlock() { }
	public void SetColor(string name, Color value) { throw new System.NotImplementedException(); }
}
public sealed class Mesh : UnityEngine.Object {
	public Mesh() { }
	public Vector3[] vertices { get; set; }
	public int[] triangles { get; set; }
	public Vector2[] uv { get; set; }
	public Color[] colors { get; set; }
	public UnityEngine.Rendering.IndexFormat indexFormat { get; set; }
	public void RecalculateBounds() { throw new System.NotImplementedException(); }
	public void SetUVs(int channel, Vector4[] uvs) { throw new System.NotImplementedException(); }
}
public class YieldInstruction {
}
public sealed class Coroutine : UnityEngine.YieldInstruction {
}
public sealed class WaitForSeconds : UnityEngine.YieldInstruction {
	public WaitForSeconds(float seconds) { }
}
public class AsyncOperation : UnityEngine.YieldInstruction {
	public bool isDone { get; }
}
public struct Vector2 {
	public float x;
	public float y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => default;
	public float magnitude => 0;
	public static Vector2 operator -(Vector2 a, Vector2 b) { throw new System.NotImplementedException(); }
	public static Vector2 operator *(Vector2 a, float d) { throw new System.NotImplementedException(); }
	public static Vector2 operator /(Vector2 a, float d) { throw new System.NotImplementedException(); }
	public static bool operator ==(Vector2 lhs, Vector2 rhs) { throw new System.NotImplementedException(); }
	public static bool operator !=(Vector2 lhs, Vector2 rhs) { throw new System.NotImplementedException(); }
	public static implicit operator Vector2(Vector3 v) { throw new System.NotImplementedException(); }
}
public struct Vector2Int {
	public static implicit operator Vector2(Vector2Int v) { throw new System.NotImplementedException(); }
}
public struct Vector3 {
	public float x;
	public float y;
	public float z;
	public Vector3(float x, float y, float z) { this = default; }
	public Vector3(float x, float y) { this = default; }
	public static Vector3 zero { get; }
	public static Vector3 one { get; }
	public static float Distance(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
	public static Vector3 operator *(Vector3 a, float d) { throw new System.NotImplementedException(); }
	public string ToString(string format) { throw new System.NotImplementedException(); }
}
public struct Vector4 {
	public Vector4(float x, float y, float z, float w) { this = default; }
	public static Vector4 zero { get; }
	public string ToString(string format) { throw new System.NotImplementedException(); }
}
public struct Color {
	public float a;
	public Color(float r, float g, float b) { this = default; }
	public static Color white { get; }
	public static Color black { get; }
	public static Color gray { get; }
	public static Color blue { get; }
	public static Color Lerp(Color a, Color b, float t) { throw new System.NotImplementedException(); }
	public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V) { throw new System.NotImplementedException(); }
	public static Color HSVToRGB(float H, float S, float V) { throw new System.NotImplementedException(); }
	public static bool operator ==(Color lhs, Color rhs) { throw new System.NotImplementedException(); }
	public static bool operator !=(Color lhs, Color rhs) { throw new System.NotImplementedException(); }
}
public struct Color32 {
	public byte r;
	public byte g;
	public byte b;
	public byte a;
	public Color32(byte r, byte g, byte b, byte a) { this = default; }
	public static Color32 Lerp(Color32 a, Color32 b, float t) { throw new System.NotImplementedException(); }
	public static implicit operator Color32(Color c) { throw new System.NotImplementedException(); }
	public static implicit operator Color(Color32 c) { throw new System.NotImplementedException(); }
}
public struct Rect {
	public Rect(float x, float y, float width, float height) { this = default; }
	public float x { get; set; }
	public float y { get; set; }
	public float width { get; set; }
	public float height { get; set; }
	public Vector2 min { get; set; }
	public float yMin { get; set; }
	public float yMax { get; set; }
	public float left { get; }
	public float top { get; }
	public bool Contains(Vector2 point) { throw new System.NotImplementedException(); }
}
public struct Bounds {
	public Vector3 extents { get; set; }
}
public struct Resolution {
	public int width { get; set; }
	public int height { get; set; }
}
public struct RefreshRate {
	public double value { get; }
}
public struct DisplayInfo {
	public RefreshRate refreshRate;
}
public struct LayerMask {
	public static int GetMask(params string[] layerNames) { throw new System.NotImplementedException(); }
}
public struct SortingLayer {
	public static int NameToID(string name) { throw new System.NotImplementedException(); }
}
public struct Mathf {
	public const float PI = 3.14159274F;
	public const float Deg2Rad = PI * 2F / 360F;
	public const float Rad2Deg = 1F / Deg2Rad;
	public static float Abs(float f) { throw new System.NotImplementedException(); }
	public static float Clamp(float value, float min, float max) { throw new System.NotImplementedException(); }
	public static float Clamp01(float value) { throw new System.NotImplementedException(); }
	public static int RoundToInt(float f) { throw new System.NotImplementedException(); }
	public static float Round(float f) { throw new System.NotImplementedException(); }
	public static float Min(float a, float b) { throw new System.NotImplementedException(); }
	public static float Max(float a, float b) { throw new System.NotImplementedException(); }
	public static float Floor(float f) { throw new System.NotImplementedException(); }
	public static int FloorToInt(float f) { throw new System.NotImplementedException(); }
	public static float Sqrt(float f) { throw new System.NotImplementedException(); }
	public static float Lerp(float a, float b, float t) { throw new System.NotImplementedException(); }
	public static float Sin(float f) { throw new System.NotImplementedException(); }
	public static float Cos(float f) { throw new System.NotImplementedException(); }
	public static float Pow(float f, float p) { throw new System.NotImplementedException(); }
}
public class Debug {
	public static void Log(object message) { throw new System.NotImplementedException(); }
	public static void Log(object message, Object context) { throw new System.NotImplementedException(); }
	public static void LogError(object message) { throw new System.NotImplementedException(); }
	public static void LogWarning(object message) { throw new System.NotImplementedException(); }
}
public class Time {
	public static float time { get; }
	public static float deltaTime { get; }
	public static float unscaledDeltaTime { get; }
	public static int frameCount { get; }
}
public sealed class Screen {
	public static int width { get; }
	public static int height { get; }
	public static float dpi { get; }
	public static bool fullScreen { get; set; }
	public static Resolution currentResolution { get; }
	public static ScreenOrientation orientation { get; set; }
	public static Rect[] cutouts { get; }
	public static Rect safeArea { get; }
	public static Vector2Int mainWindowPosition { get; }
	public static DisplayInfo mainWindowDisplayInfo { get; }
	public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { throw new System.NotImplementedException(); }
}
public class Application {
	public static string streamingAssetsPath { get; }
	public static string persistentDataPath { get; }
	public static int targetFrameRate { get; set; }
}
public sealed class QualitySettings {
	public static int vSyncCount { get; set; }
}
public class PlayerPrefs {
	public static string GetString(string key, string defaultValue) { throw new System.NotImplementedException(); }
}
public class Input {
	public static bool GetKey(KeyCode key) { throw new System.NotImplementedException(); }
	public static bool GetKey(string name) { throw new System.NotImplementedException(); }
	public static bool GetKeyDown(KeyCode key) { throw new System.NotImplementedException(); }
	public static bool GetKeyDown(string name) { throw new System.NotImplementedException(); }
	public static bool GetKeyUp(KeyCode key) { throw new System.NotImplementedException(); }
	public static bool GetKeyUp(string name) { throw new System.NotImplementedException(); }
	public static bool anyKey { get; }
	public static bool GetMouseButton(int button) { throw new System.NotImplementedException(); }
	public static bool GetMouseButtonDown(int button) { throw new System.NotImplementedException(); }
	public static bool GetMouseButtonUp(int button) { throw new System.NotImplementedException(); }
	public static Vector3 mousePosition { get; }
	public static Vector3 acceleration { get; }
	public static float GetAxis(string axisName) { throw new System.NotImplementedException(); }
	public static float GetAxisRaw(string axisName) { throw new System.NotImplementedException(); }
}
public class Cursor {
	public static bool visible { get; set; }
	public static CursorLockMode lockState { get; set; }
}
public class Display {
	public static Display main { get; }
	public int systemWidth { get; }
	public int systemHeight { get; }
}
public sealed class RectTransformUtility {
	public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) { throw new System.NotImplementedException(); }
	public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) { throw new System.NotImplementedException(); }
}
public sealed class Event {
	public Event() { }
	public EventType type { get; set; }
	public KeyCode keyCode { get; set; }
	public char character { get; set; }
	public EventModifiers modifiers { get; set; }
}
public class WWWForm {
	public WWWForm() { }
	public void AddField(string fieldName, string value) { throw new System.NotImplementedException(); }
	public void AddBinaryData(string fieldName, byte[] contents) { throw new System.NotImplementedException(); }
	public Dictionary<string, string> headers { get; }
}
public enum FilterMode {
	Point = 0,
}
public enum TextureWrapMode {
	Clamp = 1,
}
public enum TextureFormat {
	ARGB32 = 5,
}
public enum SpriteMeshType {
	FullRect = 0,
}
public enum EventType {
	KeyDown = 4,
}
public enum EventModifiers {
}
public enum CursorLockMode {
	None = 0,
}
public enum ScreenOrientation {
}
public enum KeyCode {
	None = 0,
	Backspace = 8,
	Tab = 9,
	Return = 13,
	Escape = 27,
	Space = 32,
	DoubleQuote = 34,
	Quote = 39,
	Comma = 44,
	Minus = 45,
	Period = 46,
	Slash = 47,
	Semicolon = 59,
	Equals = 61,
	Question = 63,
	LeftBracket = 91,
	Backslash = 92,
	RightBracket = 93,
	BackQuote = 96,
	Delete = 127,
	KeypadPeriod = 266,
	KeypadDivide = 267,
	KeypadMultiply = 268,
	KeypadMinus = 269,
	KeypadPlus = 270,
	KeypadEnter = 271,
	UpArrow = 273,
	DownArrow = 274,
	RightArrow = 275,
	LeftArrow = 276,
	Home = 278,
	End = 279,
	PageUp = 280,
	PageDown = 281,
	RightShift = 303,
	LeftShift = 304,
	RightControl = 305,
	LeftControl = 306,
	RightAlt = 307,
	LeftAlt = 308,
	RightCommand = 309,
	LeftCommand = 310,
}
public sealed class ContextMenu : System.Attribute {
	public ContextMenu(string itemName) { }
}
public class TooltipAttribute : System.Attribute {
	public TooltipAttribute(string tooltip) { }
}
public sealed class HideInInspector : System.Attribute {
}
[System.AttributeUsageAttribute(System.AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : System.Attribute {
	public RequireComponent(Type requiredComponent) { }
}
}

namespace UnityEngine.Events {
public delegate void UnityAction();
public abstract class UnityEventBase {
}
[System.SerializableAttribute] public class UnityEvent : UnityEngine.Events.UnityEventBase {
	public void AddListener(UnityAction call) { throw new System.NotImplementedException(); }
}
[System.SerializableAttribute] public abstract class UnityEvent<T0> : UnityEngine.Events.UnityEventBase {
}
}

namespace UnityEngine.EventSystems {
public abstract class UIBehaviour : UnityEngine.MonoBehaviour {
}
public class EventSystem : UnityEngine.EventSystems.UIBehaviour {
	public static EventSystem current { get; set; }
	public GameObject currentSelectedGameObject { get; }
	public void SetSelectedGameObject(GameObject selected) { throw new System.NotImplementedException(); }
}
public abstract class AbstractEventData {
}
public class BaseEventData : UnityEngine.EventSystems.AbstractEventData {
}
public class PointerEventData : UnityEngine.EventSystems.BaseEventData {
	public Vector2 position { get; set; }
	public Camera pressEventCamera { get; }
}
public interface IEventSystemHandler {
}
public interface IPointerDownHandler : UnityEngine.EventSystems.IEventSystemHandler {
	void OnPointerDown(PointerEventData eventData);
}
public interface IPointerUpHandler : UnityEngine.EventSystems.IEventSystemHandler {
	void OnPointerUp(PointerEventData eventData);
}
public interface IDragHandler : UnityEngine.EventSystems.IEventSystemHandler {
	void OnDrag(PointerEventData eventData);
}
}

namespace UnityEngine.Networking {
public class DownloadHandler {
	public byte[] data { get; }
}
public sealed class DownloadHandlerBuffer : UnityEngine.Networking.DownloadHandler {
	public DownloadHandlerBuffer() { }
}
public class UnityWebRequestAsyncOperation : UnityEngine.AsyncOperation {
	public UnityWebRequest webRequest { get; }
}
public class UnityWebRequest : System.IDisposable {
	public static UnityWebRequest Get(string uri) { throw new System.NotImplementedException(); }
	public static UnityWebRequest Delete(string uri) { throw new System.NotImplementedException(); }
	public static UnityWebRequest Put(string uri, byte[] bodyData) { throw new System.NotImplementedException(); }
	public static UnityWebRequest Put(string uri, string bodyData) { throw new System.NotImplementedException(); }
	public static UnityWebRequest Post(string uri, WWWForm formData) { throw new System.NotImplementedException(); }
	public UnityWebRequestAsyncOperation SendWebRequest() { throw new System.NotImplementedException(); }
	public bool isNetworkError { get; }
	public bool isHttpError { get; }
	public long responseCode { get; }
	public string error { get; }
	public string url { get; set; }
	public string method { get; set; }
	public DownloadHandler downloadHandler { get; set; }
	public void SetRequestHeader(string name, string value) { throw new System.NotImplementedException(); }
	public Dictionary<string, string> GetResponseHeaders() { throw new System.NotImplementedException(); }
	public void Dispose() { throw new System.NotImplementedException(); }
}
}

namespace UnityEngine.Rendering {
public enum IndexFormat {
	UInt16 = 0,
	UInt32 = 1,
}
}

namespace UnityEngine.SceneManagement {
public class SceneManager {
	public static void LoadScene(string sceneName) { throw new System.NotImplementedException(); }
}
}

namespace UnityEngine.UI {
public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour {
	public virtual Color color { get; set; }
}
public abstract class MaskableGraphic : UnityEngine.UI.Graphic {
}
public class Image : UnityEngine.UI.MaskableGraphic {
	public Sprite sprite { get; set; }
}
public struct ColorBlock {
	public Color normalColor { get; set; }
	public Color disabledColor { get; set; }
}
public class Selectable : UnityEngine.EventSystems.UIBehaviour {
	public bool interactable { get; set; }
	public ColorBlock colors { get; set; }
}
public class Button : UnityEngine.UI.Selectable {
	public ButtonClickedEvent onClick { get; set; }
	public class ButtonClickedEvent : UnityEngine.Events.UnityEvent {
	}
}
public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour {
	public float scaleFactor { get; set; }
}
public class ScrollRect : UnityEngine.EventSystems.UIBehaviour {
	public float scrollSensitivity { get; set; }
	public float verticalNormalizedPosition { get; set; }
}
}

namespace UnityEngine.XR {
public enum XRNode {
	LeftHand = 4,
}
public enum InputDeviceRole : uint {
}
public struct InputDevice {
	public string name { get; }
	public InputDeviceRole role { get; }
	public bool SendHapticImpulse(uint channel, float amplitude, float duration = 1.0f) { throw new System.NotImplementedException(); }
}
public class InputDevices {
	public static void GetDevicesAtXRNode(XRNode node, List<InputDevice> inputDevices) { throw new System.NotImplementedException(); }
}
}
