// Stand-in for the game engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

/// <summary>Base of engine objects. A destroyed object compares equal to null.</summary>
public class Object {
	internal bool destroyed;
	string _name = "";
	public virtual string name { get => _name; set => _name = value; }

	static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
	public static implicit operator bool(Object exists) => Alive(exists);
	public static bool operator ==(Object x, Object y) {
		bool xn = !Alive(x), yn = !Alive(y);
		return xn || yn ? xn && yn : ReferenceEquals(x, y);
	}
	public static bool operator !=(Object x, Object y) => !(x == y);
	public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
	public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
	public override string ToString() => name + " (" + GetType().FullName + ")";

	/// <summary>Destroys the object at the end of the frame.</summary>
	public static void Destroy(Object obj) { if (Alive(obj)) Engine.doomed.Add(obj); }

	/// <summary>Clones a GameObject hierarchy (or a component's GameObject, returning the matching component).</summary>
	public static T Instantiate<T>(T original, Transform parent) where T : Object {
		if (original is GameObject g) return (T)(Object)Engine.Clone(g, parent, out _);
		var c = original as Component;
		Engine.Clone(c.gameObject, parent, out var map);
		return (T)map[c];
	}

	public static T FindObjectOfType<T>() where T : Object {
		var all = FindObjectsOfType<T>();
		return all.Length > 0 ? all[0] : null;
	}
	public static T[] FindObjectsOfType<T>() where T : Object {
		var result = new List<T>();
		foreach (var g in Engine.objects) {
			if (!g.activeInHierarchy) continue;
			if (g is T tg) result.Add(tg);
			foreach (var c in g.components) if (c is T t) result.Add(t);
		}
		return result.ToArray();
	}
}

public sealed class GameObject : Object {
	internal readonly List<Component> components = new List<Component>();
	internal bool activeSelfField = true, dying;
	Transform _transform;
	public string tag = "Untagged";

	public GameObject(string name) {
		this.name = name;
		_transform = new Transform { go = this };
		components.Add(_transform);
		Engine.objects.Add(this);
	}
	public GameObject(string name, params Type[] components) : this(name) {
		foreach (var t in components) AddComponent(t);
	}

	public Transform transform => _transform;
	public GameObject gameObject => this;
	public bool activeSelf => activeSelfField;
	public bool activeInHierarchy => activeSelfField && !dying && !destroyed
		&& (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
	public bool active => activeSelfField;

	/// <summary>Activates or deactivates; OnEnable/OnDisable (and Awake on first activation) run down the hierarchy.</summary>
	public void SetActive(bool value) {
		if (activeSelfField == value) return;
		activeSelfField = value;
		Refresh();
	}

	/// <summary>Brings every behaviour below here in line with its active/enabled state.</summary>
	internal void Refresh() {
		foreach (var c in components.ToArray()) if (c is Behaviour b) b.Refresh();
		foreach (var t in _transform.children.ToArray()) t.gameObject.Refresh();
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type) {
		if (type == typeof(Transform)) return _transform;
		if (type == typeof(RectTransform)) return UseRect();
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (GetComponent(r.requiredType) == null) AddComponent(r.requiredType);
		var c = Attach(type);
		(c as Behaviour)?.Refresh();
		return c;
	}
	internal Component Attach(Type type) {
		var c = (Component)Activator.CreateInstance(type, true);
		c.go = this;
		components.Add(c);
		if (c is Behaviour b) Engine.behaviours.Add(b);
		return c;
	}
	/// <summary>Replaces the plain Transform by a RectTransform, as UI objects have.</summary>
	internal RectTransform UseRect() {
		if (_transform is RectTransform rt) return rt;
		var old = _transform;
		rt = new RectTransform { go = this };
		rt.CopyFrom(old);
		rt._parent = old._parent;
		if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
		rt.children.AddRange(old.children);
		foreach (var ch in rt.children) ch._parent = rt;
		components[0] = _transform = rt;
		old.destroyed = true;
		return rt;
	}

	public T GetComponent<T>() {
		foreach (var c in components) if (c is T t) return t;
		return default;
	}
	public Component GetComponent(Type type) {
		foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
		return null;
	}
	/// <summary>Called on an inactive object, the search takes in its inactive parts (Shell opens the editor so).</summary>
	public T GetComponentInChildren<T>(bool includeInactive = false) => Search<T>(includeInactive || !activeInHierarchy);
	T Search<T>(bool includeInactive) {
		if (includeInactive || activeInHierarchy) {
			foreach (var c in components) if (c is T t) return t;
		}
		foreach (var ch in _transform.children) {
			var r = ch.gameObject.Search<T>(includeInactive);
			if (r != null) return r;
		}
		return default;
	}
	public T[] GetComponentsInChildren<T>() {
		var r = new List<T>();
		Collect(r);
		return r.ToArray();
	}
	void Collect<T>(List<T> r) {
		if (!activeInHierarchy) return;
		foreach (var c in components) if (c is T t) r.Add(t);
		foreach (var ch in _transform.children) ch.gameObject.Collect(r);
	}
	public T GetComponentInParent<T>() {
		for (var t = _transform; t != null; t = t._parent) {
			if (!t.gameObject.activeInHierarchy) continue;
			foreach (var c in t.gameObject.components) if (c is T r) return r;
		}
		return default;
	}
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go?.transform;
	/// <summary>
	/// Gives the object's Renderer here. In the engine this member is obsolete and marked as an
	/// error, so code that uses it does not build there.
	/// </summary>
	public Component renderer => go.GetComponent<Renderer>();
	public override string name { get => go?.name; set { if (go != null) go.name = value; } }
	public string tag { get => go.tag; set => go.tag = value; }
	public T GetComponent<T>() => go.GetComponent<T>();
	public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
	public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
}

public class Behaviour : Component {
	internal bool enabledField = true, awoken, live, started, dying;
	/// <summary>Enabling or disabling runs OnEnable/OnDisable when the object is active.</summary>
	public bool enabled {
		get => enabledField;
		set { if (enabledField == value) return; enabledField = value; if (awoken) Refresh(); }
	}
	public bool isActiveAndEnabled => live;

	internal void Refresh() {
		if (destroyed) return;
		bool act = !dying && go.activeInHierarchy;
		if (act && !awoken) {
			awoken = true;
			Engine.Send(this, "OnValidate");	// as the editor does when the scene is saved
			Engine.Send(this, "Awake");
			act = !dying && go.activeInHierarchy;
		}
		bool want = act && enabledField;
		if (want == live) return;
		live = want;
		Engine.Send(this, want ? "OnEnable" : "OnDisable");
	}
}

public class MonoBehaviour : Behaviour {
	/// <summary>Runs the routine to its first yield now; the frame step resumes it later.</summary>
	public Coroutine StartCoroutine(IEnumerator routine) {
		var c = new Coroutine(this, routine);
		Engine.coroutines.Add(c);
		c.Run();
		return c;
	}
}

public class Transform : Component {
	internal Transform _parent;
	internal readonly List<Transform> children = new List<Transform>();
	public Vector3 localPosition { get; set; }
	public Vector3 localScale { get; set; } = Vector3.one;
	public Vector3 localEulerAngles { get; set; }

	internal Transform() { }

	/// <summary>World position: parent positions added, scaled by the parents' scale (rotation ignored).</summary>
	public Vector3 position {
		get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
		set => localPosition = _parent == null ? value : Div(value - _parent.position, _parent.lossyScale);
	}
	public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
	static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

	public Transform parent { get => _parent; set => SetParent(value, true); }
	public int childCount => children.Count;
	public Transform GetChild(int index) => children[index];
	public void SetParent(Transform p) => SetParent(p, true);
	public void SetParent(Transform p, bool worldPositionStays) {
		if (ReferenceEquals(p, _parent)) return;
		Vector3 wp = position, ws = lossyScale;
		_parent?.children.Remove(this);
		_parent = p;
		p?.children.Add(this);
		if (worldPositionStays) {
			position = wp;
			localScale = p == null ? ws : Div(ws, p.lossyScale);
		}
		go.Refresh();
	}
	/// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
	public Transform Find(string n) {
		Transform t = this;
		foreach (var part in n.Split('/')) {
			t = t.children.Find(c => c.name == part);
			if (t == null) return null;
		}
		return t;
	}

	internal virtual void CopyFrom(Transform s) {
		localPosition = s.localPosition; localScale = s.localScale; localEulerAngles = s.localEulerAngles;
	}
}

public sealed class RectTransform : Transform {
	/// <summary>Position relative to the parent; the same as localPosition's x and y.</summary>
	public Vector2 anchoredPosition {
		get => new Vector2(localPosition.x, localPosition.y);
		set => localPosition = new Vector3(value.x, value.y, localPosition.z);
	}
	public Vector2 sizeDelta { get; set; }
	/// <summary>The local rectangle: sizeDelta centred on the position.</summary>
	public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	internal override void CopyFrom(Transform s) {
		base.CopyFrom(s);
		if (s is RectTransform r) sizeDelta = r.sizeDelta;
	}
}

public sealed class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public abstract class AsyncOperation {
	public abstract bool isDone { get; }
}

/// <summary>A running routine: a stack of iterators (a yielded IEnumerator runs nested).</summary>
public sealed class Coroutine {
	internal MonoBehaviour owner;
	readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
	object wait;
	float until;
	int lastFrame = -1;
	internal bool done;

	internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

	internal bool Ready => lastFrame != Time.frameCount && wait switch {
		WaitForSeconds _ => Time.time >= until,
		AsyncOperation a => a.isDone,
		Coroutine c => c.done,
		_ => true,
	};

	internal void Run() {
		lastFrame = Time.frameCount;
		while (stack.Count > 0) {
			var top = stack.Peek();
			bool more;
			try { more = top.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); break; }
			if (!more) { stack.Pop(); continue; }
			var y = top.Current;
			if (y is IEnumerator e) { stack.Push(e); continue; }
			wait = y;
			if (y is WaitForSeconds w) until = Time.time + w.seconds;
			return;
		}
		Stop();
	}
	internal void Stop() { done = true; stack.Clear(); Engine.coroutines.Remove(this); }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
	public Type requiredType;
	public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
}
public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
public sealed class HideInInspector : Attribute { }
}
