// Plain stand-in for the Unity engine: the frame loop (Awake, Start, Update, Invoke, coroutines,
// LateUpdate, end-of-frame destroys and scene loads) and, in EngineHost, the host's side of it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static string pendingScene;
		internal static int frame;
		internal static double time;
		// True while the game's own code runs; objects the host builds wait for the next wake pass.
		internal static bool running;

		static List<Coroutine> routines = new List<Coroutine>();
		static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		static List<(int frame, Action action)> later = new List<(int, Action)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static GameObject Clone(GameObject src, Transform parent)
		{
			// Copies keep the source's name, unlike Unity's Instantiate, which adds "(Clone)" to
			// it.
			GameObject go = new GameObject(src.name, true) { tag = src.tag, active = src.active };
			foreach (Component c in src.components)
				go.Attach(c.CloneFor(go));
			Register(go);
			go.transform.SetParentLink(parent);
			foreach (Transform child in src.transform.children.ToList())
				Clone(child.gameObject, go.transform);
			return go;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name);
			return methods[(type, name)] = found;
		}

		// An exception in a script is logged and the frame goes on, as in Unity.
		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				EngineHost.Errors.Add(inner);
				Console.Error.WriteLine("Exception: " + inner);
			}
		}

		static void Call(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message);
			// Only parameterless methods are called. A Start written as an IEnumerator is called,
			// but its enumerator is dropped, so none of its body runs; Unity runs such a Start as
			// a coroutine.
			if (m != null && m.GetParameters().Length == 0) Guard(() => m.Invoke(b, null));
		}

		static void Wake(GameObject go)
		{
			if (go.destroyed || go.isAsset || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList())
			{
				if (c.awoken) continue;
				c.awoken = true;
				if (c is MonoBehaviour b) Call(b, "Awake");
			}
		}

		internal static void WakeIfRunning(GameObject go)
		{
			if (!running) return;
			Wake(go);
			foreach (Transform child in go.transform.children.ToList())
				WakeIfRunning(child.gameObject);
		}

		static void WakeAll()
		{
			foreach (GameObject go in objects.ToList()) Wake(go);
		}

		static List<MonoBehaviour> Behaviours() =>
			objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

		internal static void Frame(float dt)
		{
			frame++;
			time += dt;
			// smoothDeltaTime here is just this frame's delta, not smoothed over frames as in
			// Unity.
			Time.deltaTime = Time.smoothDeltaTime = dt;
			Time.time = (float)time;
			running = true;
			WakeAll();
			foreach (MonoBehaviour b in Behaviours())
				if (Live(b) && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Behaviours())
				if (Live(b) && b.started) Call(b, "Update");
			foreach (var inv in invokes.Where(i => i.at <= time + 1e-6).ToList())
			{
				invokes.Remove(inv);
				if (!inv.owner.destroyed) Call(inv.owner, inv.method);
			}
			foreach (Coroutine r in routines.ToList())
			{
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) r.done = true;
				else if (!r.done && frame >= r.resumeFrame && time + 1e-6 >= r.resumeAt) Advance(r);
			}
			routines.RemoveAll(r => r.done);
			foreach (var l in later.Where(l => l.frame <= frame).ToList())
			{
				later.Remove(l);
				Guard(l.action);
			}
			foreach (MonoBehaviour b in Behaviours())
				if (Live(b) && b.started) Call(b, "LateUpdate");
			EndOfFrame();
			running = false;
			Input.EndFrame();
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				List<Object> queue = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (pendingScene == null) return;
			string scene = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.ToList())
				if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
			running = false;
			SceneManager.Loaded(scene);
			running = true;
			WakeAll();
		}

		static void DestroyNow(Object o)
		{
			if (o is Component c && !(c is Transform))
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			go.destroyed = true;
			foreach (Component comp in go.components) comp.destroyed = true;
			go.transform.SetParentLink(null);
			objects.Remove(go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine r = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			routines.Add(r);
			// The first step runs at once, up to the first yield.
			Advance(r);
			return r;
		}

		static void Advance(Coroutine r)
		{
			bool more = false;
			Guard(() => more = r.routine.MoveNext());
			r.done = !more;
			if (!more) return;
			r.resumeFrame = frame + 1;
			// Only WaitForSeconds delays a resume. Any other yielded value, a nested coroutine
			// included, resumes on the next frame, whereas Unity waits for a nested coroutine to
			// finish.
			r.resumeAt = r.routine.Current is WaitForSeconds w ? time + w.seconds : 0;
		}

		internal static void StopCoroutine(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine r in routines)
				if (r.owner == owner && r.methodName == methodName) r.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float delay) { invokes.Add((owner, methodName, time + delay)); }

		internal static bool IsInvoking(MonoBehaviour owner, string methodName) => invokes.Any(i => i.owner == owner && i.method == methodName);

		// Runs an action in the next frame, as an answer from an asynchronous service would come.
		internal static void Later(Action action) { later.Add((frame + 1, action)); }

		internal static void Quit()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.awoken && !b.destroyed) Call(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			EngineHost.HasQuit = true;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.Concat(prefabs.Values))
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			prefabs.Clear();
			destroyQueue.Clear();
			routines.Clear();
			invokes.Clear();
			later.Clear();
			pendingScene = null;
			frame = 0;
			time = 0;
			running = false;
		}
	}

	/// <summary>
	/// The host's side of the stand-in: what Unity and the player do. Nothing in the game calls it.
	/// </summary>
	public static class EngineHost
	{
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool PointerOverUI { get; set; }
		public static bool HasQuit { get; internal set; }

		public static void Reset()
		{
			Engine.Reset();
			Errors.Clear();
			PointerOverUI = false;
			HasQuit = false;
			Time.deltaTime = Time.smoothDeltaTime = Time.time = 0;
			Input.Reset();
			Screen.width = 640;
			Screen.height = 960;
			Application.Reset();
			PlayerPrefs.Reset();
			Debug.isDebugBuild = false;
			SceneManager.Reset();
			EventSystem.current = null;
			Advertisement.Reset();
			PurchasingStandIn.Reset();
		}

		public static void Step(float deltaTime = 1f / 60f) { Engine.Frame(deltaTime); }

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
		}

		public static void MouseDown(Vector2 screenPoint) { Input.Press(screenPoint); }
		public static void MouseMove(Vector2 screenPoint) { Input.mousePosition = screenPoint; }
		public static void MouseUp(Vector2 screenPoint) { Input.Release(screenPoint); }
		public static void PressKey(KeyCode key) { Input.keys.Add(key); }

		// Prefabs are engine assets: kept out of the scene, and handed out by Resources.Load.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>())
			{
				t.gameObject.isAsset = true;
				Engine.objects.Remove(t.gameObject);
			}
			Engine.prefabs[path] = prefab;
		}
	}
}
