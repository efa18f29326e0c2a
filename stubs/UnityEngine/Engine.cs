// Stand-in for the Unity engine: the frame loop, lifecycle calls by reflection, coroutines, destroy,
// scene loading, and the Host class through which the host program does what Unity's player did.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }
		static readonly List<Component> pending = new List<Component>();
		static int deferDepth;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<Coroutine, (object wait, int frame, float until)> waits = new Dictionary<Coroutine, (object, int, float)>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Action> posted = new List<Action>();
		static readonly List<Task> tasks = new List<Task>();
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static int sceneToLoad = -1;
		static AsyncOperation loadOp;
		static float fixedAccum;
		internal static bool quit;
		internal static int loadedLevel;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(GameObject go) { objects.Add(go); }

		sealed class DeferScope : IDisposable
		{
			public void Dispose()
			{
				if (--deferDepth > 0) return;
				var list = pending.ToList();
				pending.Clear();
				foreach (Component c in list) if (!c.gameObject.isAsset && !c.IsDead) Wake(c);
			}
		}
		internal static IDisposable Defer() { deferDepth++; return new DeferScope(); }

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isAsset) return;
			if (deferDepth > 0) pending.Add(c); else Wake(c);
		}

		static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabled; }

		static void Wake(Component c)
		{
			if (c.awoken || !c.gameObject.activeInHierarchy) return;
			c.awoken = true;
			Call(c, "Awake");
			if (IsEnabled(c) && !c.IsDead) Enable(c);
		}

		static void Enable(Component c) { c.OnEngineEnable(); Call(c, "OnEnable"); }

		static IEnumerable<Component> ActiveSubtree(GameObject go)
		{
			foreach (Component c in go.components.ToList()) yield return c;
			foreach (Transform t in go.transform.children.ToList())
				if (t.gameObject.activeSelf)
					foreach (Component c in ActiveSubtree(t.gameObject)) yield return c;
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isAsset) return;
			foreach (Component c in ActiveSubtree(go).ToList())
			{
				if (deferDepth > 0) { if (active && !c.awoken) pending.Add(c); continue; }
				if (active) { if (!c.awoken) Wake(c); else if (IsEnabled(c)) Enable(c); }
				else if (c.awoken && IsEnabled(c)) Call(c, "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (value) Enable(b); else Call(b, "OnDisable");
		}

		static MethodInfo Find(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type s = t; m == null && s != null && s != typeof(MonoBehaviour); s = s.BaseType)
				m = s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(t, name)] = m;
		}

		// Calls a script message on any access level; an exception is logged and the loop goes on.
		internal static void Call(Component c, string name, object arg = null)
		{
			if (!(c is MonoBehaviour mb)) return;
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex)
			{
				Exception inner = ex.InnerException ?? ex;
				Debug.LogError(inner.GetType().Name + ": " + inner.Message + " in " + c.GetType().Name + "." + name + "\n" + inner.StackTrace);
			}
		}

		internal static void SendMessage(GameObject go, string name, object arg = null)
		{
			foreach (Component c in go.components.ToList()) if (IsEnabled(c) || name.StartsWith("OnCollision")) Call(c, name, arg);
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			if (Step(co)) coroutines.Add(co);
			return co;
		}

		// Runs the coroutine to its next yield; false when it has finished.
		static bool Step(Coroutine co)
		{
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex.GetType().Name + ": " + ex.Message + " in coroutine of " + co.owner.GetType().Name + "\n" + ex.StackTrace); return false; }
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
				waits[co] = (y, Time.frameCount, y is WaitForSeconds w ? Time.time + w.seconds : 0);
				return true;
			}
			waits.Remove(co);
			co.done = true;
			return false;
		}

		static bool Ready(Coroutine co)
		{
			var (y, frame, until) = waits[co];
			switch (y)
			{
				case WWW www: return www.isDone;
				case WaitForSeconds _: return Time.time >= until;
				case AsyncOperation op: return op.isDone;
				case Coroutine other: return other.done;
				default: return Time.frameCount > frame;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.owner.IsDead || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); waits.Remove(co); continue; }
				if (Ready(co) && !Step(co)) coroutines.Remove(co);
			}
		}

		// ---- work from other threads (network) is handed back to the main thread
		internal static void Track(Task t) { lock (tasks) tasks.Add(t); }
		internal static void Post(Action a) { lock (posted) posted.Add(a); }
		static void RunPosted()
		{
			Action[] list;
			lock (posted) { list = posted.ToArray(); posted.Clear(); }
			foreach (Action a in list)
			{
				try { a(); }
				catch (Exception ex) { Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace); }
			}
		}
		// A request to this machine answers within a frame or two; the loop waits for it so runs are repeatable.
		static void WaitForNetwork()
		{
			Task[] open;
			lock (tasks) { tasks.RemoveAll(t => t.IsCompleted); open = tasks.ToArray(); }
			// This blocks the frame until open network tasks finish or 10 seconds pass, whereas
			// Unity never holds a frame for a request.
			if (open.Length > 0) Task.WaitAll(open.Select(t => t.ContinueWith(_ => { })).ToArray(), TimeSpan.FromSeconds(10));
		}

		// ---- destroy and scenes
		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				foreach (Transform t in go.transform.children.ToList()) DestroyNow(t.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c, go.activeInHierarchy);
				go.destroyed = true;
				if (go.transform._parent != null) go.transform._parent.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (o is Component c && !(c is Transform))
			{
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.awoken)
			{
				if (active && IsEnabled(c)) Call(c, "OnDisable");
				Call(c, "OnDestroy");
			}
			c.destroyed = true;
		}

		static void ProcessDestroy()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static AsyncOperation RequestLoad(int level)
		{
			sceneToLoad = level;
			return loadOp = new AsyncOperation();
		}

		internal static void LoadScene(int level)
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
			ProcessDestroy();
			loadedLevel = level;
			Debug.Log("[engine] loading scene " + level);
			using (Defer()) scenes[level]();
		}

		static IEnumerable<Component> Live()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) yield return c;
		}

		// The scripts that get a message now: awake, enabled and still active; started or not as asked.
		static IEnumerable<MonoBehaviour> Scripts(bool started)
		{
			foreach (Component c in Live())
				if (c is MonoBehaviour mb && mb.awoken && mb.started == started && mb.enabled && !mb.IsDead && mb.gameObject.activeInHierarchy) yield return mb;
		}

		static void Each(string message) { foreach (MonoBehaviour mb in Scripts(true)) Call(mb, message); }

		internal static void Frame()
		{
			// Each frame advances a fixed 1/60 second whatever real time has passed, whereas Unity
			// measures real frame time; so 60 frames give one second of Time.time and 50
			// FixedUpdate steps of 0.02.
			float dt = 1f / 60f;
			Time.deltaTime = dt;
			RunPosted();
			foreach (MonoBehaviour mb in Scripts(false)) { mb.started = true; Call(mb, "Start"); }
			fixedAccum += dt;
			while (fixedAccum >= 0.02f - 1e-5f)
			{
				Time.deltaTime = 0.02f;
				Each("FixedUpdate");
				Physics.Step(0.02f);
				fixedAccum -= 0.02f;
			}
			Time.deltaTime = dt;
			// This loop sends no LateUpdate, whereas Unity calls LateUpdate on enabled scripts
			// after Update and animation.
			Each("Update");
			RunCoroutines();
			foreach (Component c in Live())
			{
				if (c is Animation a && a.enabled) a.Advance(dt);
				else if (c is Animator an && an.enabled) an.Advance(dt);
			}
			Microphone.Tick();
			// OnGUI is called once per frame here, whereas Unity calls it at least twice per
			// frame, for layout and repaint, and again for each input event.
			Each("OnGUI");
			GUI.EndFrame();
			ProcessDestroy();
			if (sceneToLoad >= 0)
			{
				int level = sceneToLoad;
				sceneToLoad = -1;
				LoadScene(level);
				loadOp.isDone = true;
			}
			Time.time += dt;
			Time.frameCount++;
			Input.EndFrame();
			WaitForNetwork();
		}

		internal static void QuitNow()
		{
			foreach (Component c in Live()) Call(c, "OnApplicationQuit");
			quit = true;
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			ProcessDestroy();
			WaitForNetwork();
			lock (posted) posted.Clear();
			coroutines.Clear(); waits.Clear(); pending.Clear();
			sceneToLoad = -1; fixedAccum = 0; quit = false; deferDepth = 0;
			Time.time = 0; Time.frameCount = 0;
		}
	}

	// What the host program (Unity's player, here the example) uses to build scenes and feed the game.
	public static class Host
	{
		public static void RegisterScene(int level, Action build) { Engine.scenes[level] = build; }
		public static void RegisterAsset(string path, Object asset) { Resources.assets[path] = asset; }
		// Marks an object built by the host as an asset (a prefab): never updated, kept across scene loads.
		public static GameObject Prefab(GameObject go)
		{
			go.isAsset = true;
			Engine.objects.Remove(go);
			foreach (Transform t in go.transform.children) Prefab(t.gameObject);
			return go;
		}
		// Objects created inside build get Awake once all of them are built and wired.
		public static void Build(Action build) { using (Engine.Defer()) build(); }
		public static void LoadLevel(int level) { Engine.LoadScene(level); }
		public static void Frame() { Engine.Frame(); }
		public static void Frames(int n) { for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame(); }
		public static bool QuitRequested { get { return Engine.quit; } }
		public static void Quit() { Engine.QuitNow(); }
		public static int LoadedLevel { get { return Engine.loadedLevel; } }
		public static IEnumerable<GameObject> Objects { get { return Engine.Objects.Where(g => !g.destroyed); } }
		public static void Reset() { Engine.Reset(); Input.Clear(); Microphone.Clear(); PlayerPrefs.Reload(); GUI.EndFrame(); FacebookAndroid.Clear(); }

		// Finds an active object by name or by a parent/child path.
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in Objects.Where(g => g.activeInHierarchy))
			{
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 1; i >= 0 && ok; i--, t = t?.parent) ok = t != null && t.name == parts[i];
				if (ok) return go;
			}
			return null;
		}

		// What the screen and the speaker give: visible texts and playing sounds.
		public static List<string> Show()
		{
			var lines = new List<string>();
			foreach (GameObject go in Objects.Where(g => g.activeInHierarchy))
			{
				var tm = go.GetComponent<TextMesh>();
				if (tm != null && (go.renderer == null || go.renderer.enabled)) lines.Add("text " + go.name + ": " + tm.text);
				var a = go.GetComponent<AudioSource>();
				if (a != null) foreach (string clip in a.Playing()) lines.Add("sound " + go.name + ": " + clip);
			}
			return lines;
		}
	}
}
