// Stand-in for the Unity engine: the frame loop, lifecycle calls, coroutines and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pending = new List<Object>();
		internal static double time;
		internal static int frame;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Step(float dt) {
			frame++;
			Time.deltaTime = dt;
			time += dt;
			for (bool any = true; any;) {
				any = false;
				foreach (var b in Live<MonoBehaviour>())
					if (!b.started && b.onEnabled) {
						b.started = any = true;
						Call(b, "Start");
					}
			}
			Each("Update");
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.Ready()) c.Advance();
			coroutines.RemoveAll(c => c.done);
			Each("LateUpdate");
			while (pending.Count > 0) {
				var l = pending.ToArray();
				pending.Clear();
				foreach (var o in l) Kill(o);
			}
		}

		public static void Run(float seconds) {
			// Steps in fixed frames of 1/30 s, so deltaTime stays constant, whereas Unity's frame
			// times vary.
			double end = time + seconds - 1e-6;
			while (time < end) Step(1f / 30);
		}

		public static void ApplicationPause(bool paused) {
			foreach (var b in Live<MonoBehaviour>())
				if (b.onEnabled) Call(b, "OnApplicationPause", paused);
		}

		public static void Reset() {
			foreach (var g in roots) Forget(g);
			roots.Clear();
			coroutines.Clear();
			pending.Clear();
			time = 0;
			frame = 0;
			Time.deltaTime = 0;
			PlayerPrefs.data = null;
		}

		static void Forget(GameObject g) {
			g.destroyed = true;
			foreach (var c in g.comps) c.destroyed = true;
			foreach (var t in g.transform.children) Forget(t.go);
		}

		static void Each(string method) {
			foreach (var b in Live<MonoBehaviour>())
				if (b.onEnabled && b.started) Call(b, method);
		}

		// Components on objects active in the hierarchy, in hierarchy order.
		internal static List<T> Live<T>() {
			var l = new List<T>();
			foreach (var g in roots) Collect(g, l);
			return l;
		}
		static void Collect<T>(GameObject g, List<T> l) {
			if (!g.active || g.destroyed) return;
			foreach (var c in g.comps) if (c is T x) l.Add(x);
			foreach (var t in g.transform.children) Collect(t.go, l);
		}

		// Brings the lifecycle of a subtree in line with its active flags.
		internal static void Sync(GameObject g) {
			if (g.destroyed) return;
			foreach (var c in g.comps.ToArray()) if (c is Behaviour b) SyncOne(b);
			foreach (var t in g.transform.children.ToArray()) Sync(t.go);
		}

		internal static void SyncOne(Behaviour b) {
			if (b.destroyed) return;
			var g = b.go;
			if (!b.awoken && g.activeInHierarchy) {
				b.awoken = true;
				Call(b, "Awake");
			}
			bool act = g.activeInHierarchy;
			if (!act && b is MonoBehaviour m) m.StopAllCoroutines();
			bool want = act && b.awoken && b.enabled && !b.destroyed;
			if (want && !b.onEnabled) {
				b.onEnabled = true;
				Call(b, "OnEnable");
			} else if (!want && b.onEnabled) {
				b.onEnabled = false;
				b.Disabled();
				Call(b, "OnDisable");
			}
		}

		static void Kill(Object o) {
			if (!Object.Alive(o)) return;
			if (o is GameObject g) {
				var p = g.transform.parent_;
				KillTree(g);
				if (p != null) p.children.Remove(g.transform);
				else roots.Remove(g);
			} else if (o is Component c && !(c is Transform)) {
				KillComp(c);
				c.go.comps.Remove(c);
			} else o.destroyed = true;
		}

		static void KillTree(GameObject g) {
			foreach (var c in g.comps.ToArray()) KillComp(c);
			foreach (var t in g.transform.children.ToArray()) KillTree(t.go);
			g.destroyed = true;
		}

		static void KillComp(Component c) {
			if (c is Behaviour b) {
				if (b.onEnabled) {
					b.onEnabled = false;
					b.Disabled();
					Call(b, "OnDisable");
				}
				if (b is MonoBehaviour m) m.StopAllCoroutines();
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		// Calls a lifecycle method declared by a game script (any access), as Unity does.
		internal static void Call(Behaviour b, string name, params object[] args) {
			var t = b.GetType();
			if (!methods.TryGetValue((t, name), out var m)) {
				var sig = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
				for (var x = t; m == null && x.Assembly != typeof(Engine).Assembly; x = x.BaseType)
					m = x.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, sig, null);
				methods[(t, name)] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(b, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time {
		public static float time { get { return (float)Engine.time; } }
		public static float deltaTime { get; internal set; }
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		int waitFrame;
		float until;

		internal bool Ready() {
			if (Engine.frame <= waitFrame) return false;
			if (wait is WaitForSeconds) return Time.time >= until;
			if (wait is WWW w) return w.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}

		// Runs up to the next yield that waits; a yielded IEnumerator runs as a nested coroutine.
		internal void Advance() {
			while (!done) {
				bool more;
				try {
					more = stack.Peek().MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					done = true;
					return;
				}
				if (done) return;
				if (!more) {
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				var y = stack.Peek().Current;
				if (y is IEnumerator sub) {
					stack.Push(sub);
					continue;
				}
				wait = y;
				waitFrame = Engine.frame;
				if (y is WaitForSeconds s) until = Time.time + s.seconds;
				return;
			}
		}
	}
}
