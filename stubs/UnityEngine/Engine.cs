// Stand-in for the Unity engine: the engine loop (the Engine driver for the host and tests), lifecycle calls, coroutines, Time, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// A fixed-step loop drives scripts. Each Frame copies queued input, then runs Start, mouse
	/// messages, Update, coroutines, LateUpdate, triggers and due destroys, then advances time by
	/// FrameTime. No FixedUpdate or OnGUI is ever sent and nothing is rendered, unlike Unity.
	/// </summary>
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	public static class Time
	{
		public static float time => (float)Engine.now;
		/// <summary>
		/// Always FrameTime times timeScale, set at the end of each Frame, not a measured frame
		/// length as in Unity.
		/// </summary>
		public static float deltaTime { get; internal set; } = Engine.FrameTime;
		public static float timeScale = 1;
		/// <summary>
		/// Advances by exactly FrameTime per Frame, ignoring timeScale, instead of following the
		/// wall clock as Unity's does.
		/// </summary>
		public static float realtimeSinceStartup => (float)Engine.real;
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		/// <summary>
		/// Both write to standard error, not to Unity's console and log.
		/// </summary>
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class Engine
	{
		public static string DataPath = AppContext.BaseDirectory;
		public static string PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
		public static float FrameTime = 1 / 30f;
		public static bool QuitRequested;
		// exceptions thrown by scripts: logged and kept, and the frame goes on, as in Unity
		public static readonly List<Exception> Errors = new List<Exception>();

		internal static double now, real;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), fresh = new List<MonoBehaviour>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
		internal static (string name, AsyncOperation op, int frames)? load;
		static Vector3 mouse;
		static bool mouseDown, mouseUp, mouseHeld, quitSent;
		static float scroll;
		static readonly List<KeyCode> keys = new List<KeyCode>();
		static GameObject pressed, hovered;

		public static GameObject[] Roots() => roots.ToArray();

		public static void MouseDown(Vector3 screen) { mouse = screen; mouseDown = mouseHeld = true; }
		public static void MouseMove(Vector3 screen) { mouse = screen; }
		public static void MouseUp() { mouseUp = true; mouseHeld = false; }
		public static void Scroll(float amount) { scroll += amount; }
		public static void KeyDown(KeyCode key) { keys.Add(key); }

		// as Application.LoadLevel, at once: the scene's objects go (but DontDestroyOnLoad ones), Scenes/<name>.scene comes
		public static void LoadScene(string name)
		{
			string file = Path.Combine(DataPath, "Scenes", name + ".scene");
			string[] lines = File.ReadAllLines(file);
			foreach (GameObject go in roots.ToArray()) if (!go.keep) Kill(go);
			Compact();
			List<GameObject> built = Loader.Build(lines, file, null);
			foreach (GameObject go in built) Enter(go);
			foreach (GameObject go in built) Refresh(go);
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
		}

		public static void Frame()
		{
			Input.mousePosition = mouse;
			Input.down = mouseDown;
			Input.up = mouseUp;
			Input.held = mouseHeld;
			Input.scroll = scroll;
			Input.keys.Clear();
			Input.keys.UnionWith(keys);
			mouseDown = mouseUp = false;
			scroll = 0;
			keys.Clear();

			Starts();
			MouseEvents();
			Starts();
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.live && !b.destroyed) Call(b, "Update");
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.frame != Time.frameCount && Ready(c)) Step(c);
			routines.RemoveAll(c => c.done);
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && b.live && !b.destroyed) Call(b, "LateUpdate");
			Starts(); // as in Unity, what this frame made starts before it takes part in a physics step
			Physics.Triggers();
			for (List<(Object obj, double at)> due; (due = doomed.FindAll(d => d.at <= now + 1e-6)).Count > 0;)
			{
				doomed.RemoveAll(d => d.at <= now + 1e-6);
				foreach ((Object obj, double at) in due) Kill(obj);
			}
			Compact();
			if (load is (var name, var op, var frames))
			{
				if (frames > 0) load = (name, op, frames - 1);
				else
				{
					load = null;
					try { LoadScene(name); } catch (Exception e) { Report(e); }
					if (op != null) { op.isDone = true; op.progress = 1; }
				}
			}
			double dt = FrameTime * Time.timeScale;
			now += dt;
			Time.deltaTime = (float)dt;
			real += FrameTime;
			Time.frameCount++;
		}

		// the application quits: OnApplicationQuit to every script
		public static void Quit()
		{
			QuitRequested = true;
			if (quitSent) return;
			quitSent = true;
			foreach (MonoBehaviour b in behaviours.ToArray()) if (b.awoken && !b.destroyed) Call(b, "OnApplicationQuit");
		}

		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) Kill(go);
			roots.Clear(); behaviours.Clear(); fresh.Clear(); colliders.Clear(); cameras.Clear(); routines.Clear(); doomed.Clear();
			load = null;
			now = real = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Time.deltaTime = FrameTime;
			mouse = Vector3.zero;
			mouseDown = mouseUp = mouseHeld = QuitRequested = quitSent = false;
			scroll = 0;
			keys.Clear();
			Input.mousePosition = Vector3.zero;
			Input.down = Input.up = Input.held = false;
			Input.scroll = 0;
			Input.keys.Clear();
			pressed = hovered = null;
			Screen.width = 1136;
			Screen.height = 640;
			Handheld.vibrations = 0;
			Physics.Reset();
			PlayerPrefs.Forget();
			Resources.cache.Clear();
			Errors.Clear();
		}

		// OnMouseDown / OnMouseDrag / OnMouseUp to the object whose collider is first under the mouse (Up to the one that got Down)
		static void MouseEvents()
		{
			GameObject hit = null;
			Camera cam = Camera.main;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray.origin, ray.direction, out RaycastHit h, Camera.farClipPlane)) hit = h.collider.gameObject;
			}
			// Leaving an object sends only OnMouseExit; the OnMouseEnter and OnMouseOver that
			// Unity sends are not sent.
			if (hovered != hit)
			{
				if (hovered != null) Send(hovered, "OnMouseExit", null);
				hovered = hit;
			}
			if (Input.down)
			{
				pressed = hit;
				if (hit != null) Send(hit, "OnMouseDown", null);
			}
			else if (Input.held && pressed != null) Send(pressed, "OnMouseDrag", null);
			if (Input.up)
			{
				if (pressed != null) Send(pressed, "OnMouseUp", null);
				pressed = null;
			}
		}

		// Start, once, before the first Update of each enabled script; scripts made during Start start too
		static void Starts()
		{
			for (bool any = true; any;)
			{
				any = false;
				MonoBehaviour[] list = fresh.ToArray();
				fresh.Clear();
				foreach (MonoBehaviour b in list)
				{
					if (b.destroyed) continue;
					if (!b.live) { fresh.Add(b); continue; }
					b.started = any = true;
					if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
				}
			}
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour b) { behaviours.Add(b); fresh.Add(b); }
			else if (c is Collider col) colliders.Add(col);
			else if (c is Camera cam) cameras.Add(cam);
		}

		// a built tree joins the scene (no scripts run yet)
		static void Enter(GameObject root)
		{
			Stack<GameObject> todo = new Stack<GameObject>();
			todo.Push(root);
			roots.Add(root);
			while (todo.Count > 0)
			{
				GameObject go = todo.Pop();
				go.scene = true;
				foreach (Component c in go.components) Register(c);
				foreach (Transform t in go.transform.children) todo.Push(t.gameObject);
			}
		}

		// after an activity change: Awake/OnEnable or OnDisable as each script's state now asks
		internal static void Refresh(GameObject go)
		{
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b)
				{
					if (!active) b.StopAllCoroutines();
					Sync(b);
				}
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Sync(MonoBehaviour b)
		{
			GameObject go = b.gameObject;
			if (b.destroyed || !go.scene) return;
			if (!b.awoken && go.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool want = b.awoken && b.enabled && go.activeInHierarchy && !b.destroyed;
			if (want == b.live) return;
			b.live = want;
			Call(b, want ? "OnEnable" : "OnDisable");
		}

		static void Kill(Object o)
		{
			// A Transform passed alone matches no branch and is left as it is, with none of the
			// error Unity logs for destroying one.
			if (o is null || o.destroyed) return;
			if (o is GameObject go)
			{
				go.transform.Detach();
				KillTree(go);
			}
			else if (o is Component c && !(c is Transform))
			{
				KillComponent(c);
				c.gameObject.components.Remove(c);
			}
			else if (!(o is Component)) o.destroyed = true;
		}
		static void KillTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) KillComponent(c);
			foreach (Transform t in go.transform.children.ToArray()) KillTree(t.gameObject);
			go.destroyed = true;
		}
		static void KillComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b)
			{
				b.StopAllCoroutines();
				if (b.live) { b.live = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
			if (c is Collider col) colliders.Remove(col);
			if (c is Camera cam) cameras.Remove(cam);
		}
		static void Compact() => behaviours.RemoveAll(b => b.destroyed);

		// -- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.scene || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			owner.routines++;
			Step(c);
			return c;
		}
		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed) { Finish(c); return false; }
			switch (c.wait)
			{
				case WaitForSeconds _: return now >= c.until - 1e-6;
				case Coroutine k: return k.done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				default: return true;
			}
		}
		static void Step(Coroutine c)
		{
			c.frame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || c.done)
			{
				Finish(c);
				foreach (Coroutine r in routines.ToArray()) if (r.wait == c && !r.done && r.frame != Time.frameCount) Step(r);
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.until = now + w.seconds;
			else if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
			c.wait = y;
		}
		internal static void Finish(Coroutine c)
		{
			if (c.done) return;
			c.done = true;
			c.owner.routines--;
		}

		// -- messages by reflection (any access level, the most derived declaration)
		static readonly Dictionary<(Type, string), (MethodInfo m, bool arg)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();
		static (MethodInfo m, bool arg) Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out (MethodInfo m, bool arg) found)) return found;
			MethodInfo m = null;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = (m, m != null && m.GetParameters().Length == 1);
		}
		internal static object Call(MonoBehaviour b, string name, object arg = null)
		{
			(MethodInfo m, bool withArg) = Method(b.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(b, withArg ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (!go.activeInHierarchy) return false;
			bool got = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && Method(b.GetType(), name).m != null)
				{
					got = true;
					Call(b, name, arg);
				}
			return got;
		}
		static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		// -- Instantiate: a copy of the tree, its serialized fields copied, references inside the tree pointing into the copy
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(src, map);
			foreach (KeyValuePair<Object, Object> kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = position ?? src.transform.position;
			copy.transform.localRotation = position.HasValue ? rotation : src.transform.rotation;
			Enter(copy);
			Refresh(copy);
			return map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, active = src.active };
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = go;
					go.components.Add(n);
					map[c] = n;
				}
			foreach (Transform t in src.transform.children) CloneTree(t.gameObject, map).transform.Attach(go.transform);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] Serialized(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (t.Namespace == "UnityEngine" || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.Namespace == "UnityEngine" && t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialized(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				// A null field stays null in the clone, while Unity's serializer gives the clone
				// an empty array or list or a new instance of a serializable class.
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object n) ? n : o;
				case string _: case ValueType _: return v;
				case Array a:
					Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
					return copy;
				case IList l when v.GetType().IsGenericType:
					IList list = (IList)Activator.CreateInstance(v.GetType());
					foreach (object x in l) list.Add(CopyValue(x, map));
					return list;
			}
			if (!Serializable(v.GetType())) return v;
			object c = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, c, map);
			return c;
		}

		// a component type by its class name, in every loaded assembly (those beside the program too)
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static bool scanned;
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			if (t == null && !scanned)
			{
				scanned = true;
				foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
					try { Assembly.LoadFrom(dll); } catch (Exception) { }
				return FindType(name);
			}
			return t == null ? null : types[name] = t;
		}
	}
}
