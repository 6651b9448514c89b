// Extra of the stand-in (no Unity counterpart): the engine's frame loop, object registry, scene loading, Instantiate copying
// and message calls, plus the driver the start program and tests use (RegisterScene, LoadScene, Frame, RunFrames, RunSeconds, Reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		class SceneInfo { public string name; public int index = -1; public Action build; }
		internal class Delayed { public string method; public float at; }

		static readonly List<SceneInfo> registered = new List<SceneInfo>();
		static readonly Dictionary<int, SceneInfo> loaded = new Dictionary<int, SceneInfo>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Assembly stubs = typeof(Engine).Assembly;
		const int Kept = -1;
		static int nextHandle = 1, building, suspended;
		static bool inFrame;
		internal static int activeScene = 1;

		/// <summary>Seconds of unscaled time one Frame() advances (default 1/60).</summary>
		public static float FrameTime { get; set; } = 1f / 60f;
		/// <summary>Set by Application.Quit (unless OnApplicationQuit cancelled it): the start program ends its loop.</summary>
		public static bool QuitRequested { get; internal set; }
		/// <summary>Raised by Reset, after the world is cleared: stand-ins of code libraries clear their own static state here.</summary>
		public static event Action OnReset;

		static Engine() { loaded[1] = new SceneInfo { name = "" }; }

		// ---- driver ----
		/// <summary>Names a scene: its build index, its name and the code that builds its root objects (run on every load).</summary>
		public static void RegisterScene(int buildIndex, string name, Action build)
		{
			registered.RemoveAll(s => s.index == buildIndex && buildIndex >= 0 || s.name == name);
			registered.Add(new SceneInfo { index = buildIndex, name = name, build = build });
		}
		public static void LoadScene(int buildIndex) { Load(SceneByIndex(buildIndex), LoadSceneMode.Single); }
		public static void LoadScene(string name) { Load(SceneByName(name), LoadSceneMode.Single); }
		public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime)); }

		/// <summary>One frame: input, fixed steps, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, Destroy, scene loads.</summary>
		public static void Frame()
		{
			inFrame = true;
			DestroyDue(); // what input between frames destroyed is gone before this frame's coroutines resume, as in Unity
			Input.NextFrame();
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameTime;
			Time.unscaledTime += FrameTime;
			// No cap applies to dt here, so a long FrameTime runs every fixed step that falls due;
			// Unity limits a frame's time to Time.maximumDeltaTime.
			float dt = FrameTime * Time.timeScale;
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + dt)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				RunStarts();
				Each("FixedUpdate");
				if (Physics.autoSimulation) Physics.Simulate(Time.fixedDeltaTime);
				Resume(2);
			}
			Time.deltaTime = dt;
			Time.time += dt;
			RunStarts();
			EventSystems.EventSystem.Process();
			Each("Update");
			RunInvokes();
			Resume(0);
			Each("LateUpdate");
			Each("OnGUI");
			GUI.ClearPendingButtons();
			Resume(1);
			DestroyDue();
			foreach (AsyncOperation op in loads.ToArray())
			{
				// A pending load jumps to 0.9 and, once activation is allowed, runs here at the
				// end of the same frame with no loading time; Unity spreads an async load over
				// later frames.
				op.progress = Mathf.Max(op.progress, 0.9f);
				if (!op.allowSceneActivation) continue;
				loads.Remove(op);
				op.load();
				op.Finish();
			}
			inFrame = false;
		}

		// Carries out the Destroy calls whose delay is over.
		static void DestroyDue()
		{
			foreach (var d in doomed.ToArray())
				if (d.Value <= Time.time) { doomed.Remove(d); DestroyNow(d.Key); }
		}

		/// <summary>Destroys every object (no callbacks) and clears Time, Input, coroutines, pending loads, the PlayerPrefs cache,
		/// Application.logMessageReceived and the quit flag. Registered scenes are kept.</summary>
		public static void Reset()
		{
			// As an unloaded scene does: live objects get OnDisable and OnDestroy (listeners they hold are taken off).
			foreach (GameObject g in objects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) DestroyNow(g);
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); routines.Clear(); doomed.Clear(); loads.Clear(); loaded.Clear();
			activeScene = ++nextHandle;
			loaded[activeScene] = new SceneInfo { name = "" };
			building = suspended = 0;
			inFrame = QuitRequested = false;
			FrameTime = 1f / 60f;
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Application.ClearEvents(); GUI.ClearPendingButtons();
			OnReset?.Invoke();
		}

		// ---- registry ----
		internal static void Register(GameObject g) { objects.Add(g); g.sceneOf = new Scene(building != 0 ? building : activeScene); }
		internal static IEnumerable<GameObject> GameObjects(bool includeInactive) { return objects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).ToList(); }
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject)) return GameObjects(includeInactive).Cast<Object>();
			return GameObjects(includeInactive).SelectMany(g => g.Live).Where(type.IsInstanceOfType).Cast<Object>();
		}
		internal static GameObject Find(string name)
		{
			if (!name.Contains("/")) return GameObjects(false).FirstOrDefault(g => g.name == name);
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			return GameObjects(false).Where(g => g.name == parts[0] && (!name.StartsWith("/") || g.transform.parent == null))
				.Select(g => g.transform.Find(parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
		}
		internal static IEnumerable<GameObject> Roots(int handle) { return objects.Where(g => !g.destroyed && g.sceneOf.handle == handle && g.transform.parent == null).ToList(); }
		internal static int RootIndex(Transform t) { return Roots(t.gameObject.sceneOf.handle).ToList().IndexOf(t.gameObject); }
		internal static void MoveToScene(GameObject g, Scene s) { foreach (GameObject d in g.Descendants(true)) d.sceneOf = s; }
		internal static void KeepOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g == null) return;
			if (g.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			if (!loaded.ContainsKey(Kept)) loaded[Kept] = new SceneInfo { name = "DontDestroyOnLoad" };
			MoveToScene(g, new Scene(Kept));
		}

		// ---- life cycle ----
		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Add(mb);
			if (suspended == 0 && mb.go.activeInHierarchy) Awake(mb);
		}
		static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Call(mb, "Awake");
			if (mb.on && !mb.destroyed && mb.go.activeInHierarchy && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
		}
		static void WakeAll() { foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Awake(mb); }
		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (suspended > 0) return;
			foreach (GameObject d in g.Descendants(!nowActive).ToList())
				foreach (MonoBehaviour mb in d.Live.OfType<MonoBehaviour>().ToList())
				{
					if (!nowActive) { Disable(mb); mb.StopAllCoroutines(); }
					else if (!mb.awoken) Awake(mb);
					else if (mb.on && !mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
				}
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || suspended > 0 || !mb.awoken || !mb.go.activeInHierarchy) return;
			if (!mb.on) Disable(mb);
			else if (!mb.enableCalled) { mb.enableCalled = true; Call(mb, "OnEnable"); }
		}
		static void Disable(MonoBehaviour mb) { if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); } }
		static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.enableCalled && !mb.destroyed) { mb.started = true; Run(mb, "Start", null); }
		}
		static void Each(string method)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.enableCalled && !mb.destroyed && FindMethod(mb.GetType(), method, 0) != null) Call(mb, method);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (o is GameObject g)
			{
				List<GameObject> all = g.Descendants(true).ToList();
				List<MonoBehaviour> mbs = all.SelectMany(d => d.Live.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour mb in mbs) Disable(mb);
				foreach (MonoBehaviour mb in mbs) if (mb.awoken) Call(mb, "OnDestroy");
				g.transform.parent?.children.Remove(g.transform);
				foreach (GameObject d in all) { foreach (Component c in d.components) Kill(c); d.destroyed = true; }
				objects.RemoveAll(x => x.destroyed);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb) { Disable(mb); if (mb.awoken) Call(mb, "OnDestroy"); }
				Kill(c);
				c.go.components.Remove(c);
			}
			else { Call(o, "OnDestroy"); o.destroyed = true; }
		}
		static void Kill(Component c)
		{
			c.destroyed = true;
			if (!(c is MonoBehaviour mb)) return;
			behaviours.Remove(mb);
			mb.StopAllCoroutines();
			mb.invokes.Clear();
		}

		// ---- methods by name ----
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && (args < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == args));
			return methods[(type, name, args)] = m;
		}
		internal static object Call(object target, string method, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), method, args == null ? 0 : args.Length);
			if (m == null) return null;
			try { return m.Invoke(target, args == null || args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
		static bool Run(MonoBehaviour mb, string method, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), method, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), method, -1);
			if (m == null) return false;
			object r = Call(mb, method, m.GetParameters().Length == 0 ? null : new[] { value });
			if (r is IEnumerator e) StartRoutine(mb, e, method);
			return true;
		}
		internal static void Send(IEnumerable<GameObject> targets, string method, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (GameObject g in targets.ToList())
				if (g.activeInHierarchy)
					foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList()) found |= Run(mb, method, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		internal static void SendAll(string method) { foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed) Run(mb, method, null); }
		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				foreach (Delayed d in mb.invokes.ToArray())
				{
					if (mb.destroyed || d.at > Time.time || !mb.invokes.Contains(d)) continue;
					mb.invokes.Remove(d);
					Call(mb, d.method);
				}
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string method)
		{
			if (e == null) throw new NullReferenceException("routine is null");
			if (!mb.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); return null; }
			var c = new Coroutine { owner = mb, method = method };
			c.stack.Add(e);
			mb.routines.Add(c);
			routines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack[c.stack.Count - 1];
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; break; }
				if (c.done) break;
				if (!more)
				{
					c.stack.RemoveAt(c.stack.Count - 1);
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Add(nested); continue; }
				c.wait = y;
				c.frame = Time.frameCount;
				if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
				break;
			}
			if (c.done) { routines.Remove(c); c.owner.routines.Remove(c); }
		}
		// phase 0: after Update, 1: end of frame, 2: fixed step
		static void Resume(int phase)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.done || c.owner.destroyed) { c.done = true; routines.Remove(c); c.owner.routines.Remove(c); continue; }
				object w = c.wait;
				bool ready = w is WaitForEndOfFrame ? phase == 1 : w is WaitForFixedUpdate ? phase == 2 : phase == 0 && Time.frameCount > c.frame
					&& (w is WaitForSeconds ? Time.time >= c.until : w is Coroutine o ? o.done : w is AsyncOperation op ? op.isDone : true);
				if (ready) { c.wait = null; Step(c); }
			}
		}

		// ---- scenes ----
		internal static object SceneByIndex(int index)
		{
			SceneInfo s = registered.FirstOrDefault(x => x.index == index);
			if (s == null) Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
			return s;
		}
		internal static object SceneByName(string name)
		{
			SceneInfo s = registered.FirstOrDefault(x => x.name == name);
			if (s == null) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return s;
		}
		internal static bool HasScene(string name) { return registered.Any(x => x.name == name); }
		internal static string SceneName(int h) { return loaded.TryGetValue(h, out SceneInfo s) ? s.name : null; }
		internal static int SceneIndex(int h) { return loaded.TryGetValue(h, out SceneInfo s) ? s.index : -1; }
		internal static AsyncOperation RequestLoad(object scene, LoadSceneMode mode, bool async)
		{
			if (scene == null) return null;
			var op = new AsyncOperation { load = () => Load(scene, mode) };
			// Outside a frame, a plain LoadScene builds the scene at once, where Unity loads it in
			// the next frame; inside a frame, the load waits for the frame's end.
			if (!inFrame && !async) { op.load(); return null; }
			loads.Add(op);
			return async ? op : null;
		}
		static void Load(object scene, LoadSceneMode mode)
		{
			if (!(scene is SceneInfo s)) return;
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.sceneOf.handle != Kept).ToList()) DestroyNow(g);
				foreach (int h in loaded.Keys.Where(h => h != Kept).ToList()) loaded.Remove(h);
			}
			int handle = ++nextHandle;
			loaded[handle] = s;
			if (mode == LoadSceneMode.Single) { activeScene = handle; Time.levelLoadTime = Time.time; }
			building = handle;
			suspended++;
			try
			{
				s.build?.Invoke();
				foreach (GameObject g in objects.Where(g => g.sceneOf.handle == handle).ToList())
					foreach (Component c in g.Live.Where(c => c.GetType().Assembly != stubs).ToList()) Fill(c, handle, 0);
			}
			finally { building = 0; suspended--; }
			WakeAll();
			SceneManager.Loaded(handle, mode);
		}

		// ---- field values: scene filling and Instantiate copying ----
		static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// serialized fields as Unity keeps them: the game's public or [SerializeField] ones; all of a stand-in's own
		static IEnumerable<FieldInfo> Fields(Type type, bool gameOnly)
		{
			for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
			{
				bool game = t.Assembly != stubs;
				if (gameOnly && !game) yield break;
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType) && (!game || f.IsPublic || f.IsDefined(typeof(SerializeField)))) yield return f;
			}
		}
		static bool IsCore(Type t) { return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject); }
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericType || t.IsAbstract || t.IsPointer) return false;
			return t.Assembly == stubs || t.IsDefined(typeof(SerializableAttribute), false);
		}
		static bool Plain(Type t) { return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsGenericType; }

		static void Fill(object target, int scene, int depth)
		{
			foreach (FieldInfo f in Fields(target.GetType(), true))
			{
				object v = f.GetValue(target);
				Type t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType || t == typeof(Events.UnityEvent)) v = Activator.CreateInstance(t);
					else if (t == typeof(GameObject)) v = new GameObject(f.Name);
					else if (typeof(Transform).IsAssignableFrom(t)) v = new GameObject(f.Name, t == typeof(RectTransform)).transform;
					else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == stubs && !t.IsAbstract && !IsCore(t)) v = new GameObject(f.Name).AddComponent(t);
					else if (typeof(Component).IsAssignableFrom(t)) v = objects.Where(g => g.sceneOf.handle == scene).SelectMany(g => g.Live).FirstOrDefault(t.IsInstanceOfType);
					else if (Plain(t) && t.Assembly != stubs && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
					if (v != null) f.SetValue(target, v);
				}
				if (v != null && Plain(t) && t.Assembly != stubs && depth < 7) Fill(v, scene, depth + 1);
			}
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object o = original.Copy();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			suspended++;
			GameObject root;
			try
			{
				root = Copy(src, null, map, pairs);
				root.name = src.name + "(Clone)";
				foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
				if (parent != null) root.transform.SetParent(parent, worldStays);
				place?.Invoke(root.transform);
			}
			finally { suspended--; }
			if (suspended == 0) WakeAll();
			return (Object)map[original];
		}
		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var g = new GameObject(src.name, src.transform is RectTransform) { tag = src.tag, layer = src.layer };
			g.selfActive = src.selfActive;
			map[src] = g;
			map[src.transform] = g.transform;
			pairs.Add(new KeyValuePair<Component, Component>(src.transform, g.transform));
			if (parent != null) g.transform.SetParent(parent, false);
			foreach (Component c in src.Live.Skip(1).ToList())
			{
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(cc);
				if (c is Behaviour b) ((Behaviour)cc).on = b.on;
				Added(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in src.transform.children.ToList()) Copy(child.gameObject, g.transform, map, pairs);
			return g;
		}
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Transform ft) ((Transform)to).CopyFrom(ft);
			foreach (FieldInfo f in Fields(from.GetType(), false))
				f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
		}
		static object CloneValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v is Delegate) return v;
			Type t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (t.IsPrimitive || t.IsEnum || t.IsValueType && t.Assembly == stubs) return v;
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map, depth), i);
				return c;
			}
			if (v is IList l && t.IsGenericType)
			{
				var c = (IList)Activator.CreateInstance(t);
				foreach (object e in l) c.Add(CloneValue(e, map, depth));
				return c;
			}
			if (depth > 7 || !Serializable(t)) return v;
			object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ci
				? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in Fields(t, false)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
			if (v is Events.ICalls calls) calls.CopyCallsTo(copy, d => map.TryGetValue(d.Target, out object m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
			return copy;
		}
	}
}
