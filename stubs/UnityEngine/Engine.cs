// Stand-in for the game engine's player loop: frame step, messages, coroutines, cloning, destruction, time, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {

/// <summary>The host side: runs frames, queues key events, resets everything.</summary>
public static class Engine {
	/// <summary>Called after SceneManager.LoadScene has destroyed the scene.</summary>
	public static Action sceneBuilder;
	internal static readonly List<GameObject> objects = new List<GameObject>();
	internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
	internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
	internal static readonly List<Object> doomed = new List<Object>();
	static readonly Queue<Event> events = new Queue<Event>();
	internal static bool reloadScene;
	static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

	/// <summary>Delivers the event to OnGUI (Event.current set) on the next Step.</summary>
	public static void QueueEvent(Event e) { events.Enqueue(e); }

	/// <summary>One frame: Start, Update, coroutines, OnGUI per queued event, end-of-frame Destroy, scene load.</summary>
	public static void Step() {
		Time.NextFrame();
		Input.NextFrame();
		foreach (var b in behaviours.ToArray()) {
			if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
		}
		foreach (var b in behaviours.ToArray()) if (b.live && b.started) Send(b, "Update");
		foreach (var c in coroutines.ToArray()) {
			if (c.done) continue;
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.Stop();
			else if (c.Ready) c.Run();
		}
		while (events.Count > 0) {
			Event.current = events.Dequeue();
			foreach (var b in behaviours.ToArray()) if (b.live) Send(b, "OnGUI");
		}
		Event.current = null;
		EndFrame();
	}

	static void EndFrame() {
		KillDoomed();
		if (!reloadScene) return;
		reloadScene = false;
		foreach (var g in objects.ToArray()) if (g.transform._parent == null) Kill(g);
		KillDoomed();
		sceneBuilder?.Invoke();
	}
	static void KillDoomed() {
		while (doomed.Count > 0) {
			var d = doomed.ToArray();
			doomed.Clear();
			foreach (var o in d) Kill(o);
		}
	}

	/// <summary>Destroys every object at once and clears registries, input, events and the clock.</summary>
	public static void Reset() {
		foreach (var g in objects.ToArray()) if (g.transform._parent == null) Kill(g);
		objects.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); events.Clear();
		reloadScene = false;
		Event.current = null;
		RenderTexture.active = null;
		EventSystems.EventSystem.current = null;
		Input.Reset();
		Time.Reset();
		Screen.Reset();
	}

	/// <summary>Destroys now: OnDisable, OnDestroy (if awoken), detach.</summary>
	internal static void Kill(Object o) {
		if (ReferenceEquals(o, null) || o.destroyed) return;
		if (o is GameObject g) {
			g.dying = true;
			g.Refresh();
			foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
			foreach (var c in g.components.ToArray()) Kill(c);
			g.transform._parent?.children.Remove(g.transform);
			objects.Remove(g);
		} else if (o is Component c) {
			if (c is Transform && !c.go.dying) return;
			if (c is Behaviour b) {
				b.dying = true;
				b.Refresh();
				if (b.awoken) Send(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.go.components.Remove(c);
		}
		o.destroyed = true;
	}

	/// <summary>Calls a message method (any access, no parameters) if the type has one.</summary>
	internal static void Send(Component c, string name) {
		var type = c.GetType();
		if (!messages.TryGetValue((type, name), out var m)) {
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			messages[(type, name)] = m;
		}
		if (m == null) return;
		try {
			if (m.Invoke(c, null) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
		} catch (TargetInvocationException ex) {
			Debug.LogException(ex.InnerException);
		}
	}

	/// <summary>Clones a hierarchy; map takes each original object and component to its copy.</summary>
	internal static GameObject Clone(GameObject src, Transform parent, out Dictionary<Object, Object> map) {
		map = new Dictionary<Object, Object>();
		var root = CloneTree(src, map, true);
		root.name = src.name + "(Clone)";
		root.transform.SetParent(parent, false);
		foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
		if (src.activeSelf) root.SetActive(true);
		return root;
	}
	static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map, bool isRoot) {
		var g = new GameObject(s.name) { tag = s.tag };
		g.activeSelfField = !isRoot && s.activeSelf;
		if (s.transform is RectTransform) g.UseRect();
		g.transform.CopyFrom(s.transform);
		map[s] = g;
		map[s.transform] = g.transform;
		foreach (var c in s.components) {
			if (c is Transform) continue;
			var n = g.Attach(c.GetType());
			if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
			map[c] = n;
		}
		foreach (var ch in s.transform.children) CloneTree(ch.gameObject, map, false).transform.SetParent(g.transform, false);
		return g;
	}
	/// <summary>Copies the fields the engine would keep (all of its own types', the serialized ones of
	/// project types), shallow, remapping references into the clone.</summary>
	static void CopyFields(object src, object dst, Dictionary<Object, Object> map) {
		for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
			bool own = t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				// UnityEvent fields are never copied into a clone in this stub, so the copy keeps
				// whatever its constructor gave it. Unity serializes these events, so Instantiate
				// carries over their persistent listeners.
				if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
				if (!own && !Serialized(f)) continue;
				f.SetValue(dst, Remap(f.GetValue(src), map));
			}
		}
	}
	/// <summary>
	/// Only public fields count as serialized in this stub. Unity also serializes private fields
	/// marked with SerializeField, so a clone made here leaves those at their defaults.
	/// </summary>
	static bool Serialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
		&& f.IsPublic && SerializableType(f.FieldType);
	static bool SerializableType(Type t) {
		if (t.IsArray) return SerializableType(t.GetElementType());
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.Namespace == "UnityEngine" && t.IsValueType) || t.IsDefined(typeof(SerializableAttribute), false);
	}
	static object Remap(object v, Dictionary<Object, Object> map) {
		if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
		if (v is Array a) {
			var copy = (Array)a.Clone();
			if (!a.GetType().GetElementType().IsValueType)
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
			return copy;
		}
		if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
			var copy = (IList)Activator.CreateInstance(v.GetType());
			foreach (var e in l) copy.Add(Remap(e, map));
			return copy;
		}
		return v;
	}
}

public class Time {
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double last;
	public static float time { get; private set; }
	public static float deltaTime { get; private set; }
	public static float unscaledDeltaTime { get; private set; }
	public static int frameCount { get; private set; }
	/// <summary>Seconds on the real clock, now.</summary>
	public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

	internal static void NextFrame() {
		double now = clock.Elapsed.TotalSeconds;
		unscaledDeltaTime = frameCount == 0 ? 0.02f : (float)(now - last);
		deltaTime = Math.Min(unscaledDeltaTime, 1 / 3f);
		last = now;
		// Time.time here is the real clock at the start of the frame. Unity instead advances it by
		// each frame's clamped, scaled deltaTime, so after a long frame the two drift apart.
		time = (float)now;
		frameCount++;
	}
	internal static void Reset() {
		clock.Restart();
		last = 0; time = deltaTime = unscaledDeltaTime = 0; frameCount = 0;
	}
}

public class Debug {
	/// <summary>
	/// This stub writes every log line to standard error. Unity sends it to its Console window and
	/// player log.
	/// </summary>
	public static void Log(object message) => System.Console.Error.WriteLine(message);
	/// <summary>
	/// The context object is ignored here. Unity uses it to point to that object in the Editor.
	/// </summary>
	public static void Log(object message, Object context) => Log(message);
	public static void LogWarning(object message) => Log("Warning: " + message);
	public static void LogError(object message) => Log("Error: " + message);
	public static void LogException(Exception exception) => Log("Exception: " + exception);
}

public class Application {
	public static string absoluteURL { get; set; } = "";
	public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
	public static string persistentDataPath {
		get {
			// The folder is a PlayerData folder under the system temp directory, created on every
			// read. Unity uses a per-platform folder named after the company and product.
			var p = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PlayerData");
			System.IO.Directory.CreateDirectory(p);
			return p;
		}
	}
	public static int targetFrameRate { get; set; } = -1;
	public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
		: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
}
public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

public sealed class QualitySettings {
	public static int vSyncCount { get; set; } = 1;
}

/// <summary>Preferences kept in memory.</summary>
public class PlayerPrefs {
	static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
	public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var s) ? s : defaultValue;
	public static void SetString(string key, string value) { prefs[key] = value; }
	public static void DeleteAll() { prefs.Clear(); }
}
}

namespace UnityEngine.SceneManagement {
public class SceneManager {
	/// <summary>The scene is destroyed at the end of the frame, then Engine.sceneBuilder builds it again.</summary>
	public static void LoadScene(string sceneName) { Engine.reloadScene = true; }
}
}
