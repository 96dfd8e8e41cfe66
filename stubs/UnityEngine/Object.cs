// Stand-in for the Unity engine: objects, game objects, components and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		[NonSerialized] internal bool destroyed;
		internal string name_;

		public string name {
			get { var c = this as Component; return c != null ? c.go.name_ : name_; }
			set { var c = this as Component; if (c != null) c.go.name_ = value; else name_ = value; }
		}

		internal static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			bool x = Alive(a), y = Alive(b);
			return x && y ? ReferenceEquals(a, b) : x == y;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && !Alive(this); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroys are carried out at the end of the current (or next) frame, as in Unity.
		public static void Destroy(Object o) {
			if (Alive(o)) Engine.pending.Add(o);
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (var c in Engine.Live<T>()) return c;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Live<T>().ToArray(); }

		public static T Instantiate<T>(T original) where T : Object {
			var go = original as GameObject ?? ((Component)(Object)original).go;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var clone = CloneTree(go, map);
			foreach (var kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
			clone.name_ = go.name_ + "(Clone)";
			Engine.Sync(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map) {
			var g = new GameObject(src.transform is RectTransform);
			g.active = src.active;
			g.name_ = src.name_;
			g.layer = src.layer;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.CopyLocal(src.transform);
			foreach (var c in src.comps) {
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (var t in src.transform.children) {
				var k = CloneTree(t.go, map);
				Engine.roots.Remove(k);
				k.transform.parent_ = g.transform;
				g.transform.children.Add(k.transform);
			}
			return g;
		}

		// Engine types copy all their serialized fields, game scripts their public ones.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
			for (var t = src.GetType(); t != typeof(object); t = t.BaseType) {
				bool eng = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Non-public fields of game scripts are skipped even when marked
					// [SerializeField], although Unity's Instantiate copies those fields.
					if (f.IsDefined(typeof(NonSerializedAttribute)) || !(eng || f.IsPublic)) continue;
					object v = f.GetValue(src);
					if (CloneValue(ref v, map, depth)) f.SetValue(dst, v);
				}
			}
		}

		// False keeps the value of the fresh instance (events, delegates, unserialized types).
		static bool CloneValue(ref object v, Dictionary<object, object> map, int depth) {
			if (v == null) return true;
			if (v is Object o) {
				if (map.TryGetValue(o, out var m)) v = m;
				return true;
			}
			// A UnityEvent is left as the clone's new, empty instance here, whereas Unity's
			// Instantiate copies the persistent listeners set on it in the editor.
			if (v is Delegate || v is Events.UnityEventBase || depth > 10) return false;
			var t = v.GetType();
			if (t.IsValueType || v is string) return true;
			if (v is Array a) {
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e = a.GetValue(i);
					if (CloneValue(ref e, map, depth + 1)) n.SetValue(e, i);
				}
				v = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e0 in (IList)v) {
					object e = e0;
					n.Add(CloneValue(ref e, map, depth + 1) ? e : null);
				}
				v = n;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || (t.Namespace ?? "").StartsWith("System")) return false;
			var d = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, d, map, depth + 1);
			v = d;
			return true;
		}
	}

	public sealed class GameObject : Object {
		[NonSerialized] internal List<Component> comps = new List<Component>();
		internal bool active = true;
		public int layer;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name, params Type[] components) : this(Array.IndexOf(components, typeof(RectTransform)) >= 0) {
			name_ = name;
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}
		internal GameObject(bool rect) {
			comps.Add(rect ? new RectTransform() : new Transform());
			comps[0].go = this;
			Engine.roots.Add(this);
		}

		public Transform transform { get { return (Transform)comps[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent_ == null || transform.parent_.go.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			Engine.Sync(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) {
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (c is Behaviour b) Engine.SyncOne(b);
			return c;
		}

		internal Component GetComponent(Type t) {
			foreach (var c in comps) if (t.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() {
			foreach (var c in comps) if (c is T x) return x;
			return default(T);
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (var c in comps) if (c is T x) l.Add(x);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>() {
			var l = new List<T>();
			Collect(this, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, List<T> l) {
			if (!g.activeInHierarchy) return;
			foreach (var c in g.comps) if (c is T x) l.Add(x);
			foreach (var t in g.transform.children) Collect(t.go, l);
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		bool enabled_ = true;
		[NonSerialized] internal bool awoken, onEnabled, started;
		public bool enabled {
			get { return enabled_; }
			set { if (enabled_ != value) { enabled_ = value; Engine.SyncOne(this); } }
		}
		public bool isActiveAndEnabled { get { return onEnabled; } }
		internal virtual void Disabled() {}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopAllCoroutines() {
			foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true;
		}
	}

	public class ScriptableObject : Object {
		/// <summary>
		/// Only constructs the object here; Unity's CreateInstance also runs Awake and OnEnable on
		/// the new instance.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}
}
