// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public Type type; public RequireComponent(Type type) { this.type = type; } }

	public class Object
	{
		static int ids;
		[NonSerialized] internal readonly int id = ++ids;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName;
		public virtual string name { get => objName; set => objName = value; }

		// a destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Engine.Clone(original, null, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add((obj, Engine.now + t));
		public static void DontDestroyOnLoad(Object target) => ((target as GameObject) ?? ((Component)target).gameObject).transform.root.gameObject.keep = true;
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool scene, keep, active = true;
		[NonSerialized] readonly Transform trans;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			trans = new Transform { go = this };
			components.Add(trans);
			scene = inScene;
			if (inScene) Engine.roots.Add(this);
		}

		public Transform transform => trans;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (trans.p == null || trans.p.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (scene) Engine.Refresh(this);
		}

		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy) return null;
			T c = GetComponent<T>();
			if (c != null) return c;
			foreach (Transform t in trans.children)
				if ((c = t.gameObject.GetComponentInChildren<T>()) != null) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T t) list.Add(t);
			foreach (Transform t in trans.children) t.gameObject.Collect(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null) Debug.LogError("AddComponent: no script named " + className);
			return t == null ? null : AddComponent(t);
		}
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (scene)
			{
				Engine.Register(c);
				if (c is MonoBehaviour b) Engine.Sync(b);
			}
			return c;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		// active scene objects only; a name with '/' is a path from a root
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/', 2);
				foreach (GameObject r in Engine.roots)
					if (r.name == parts[0] && r.activeSelf)
					{
						Transform t = r.trans.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject r in Engine.roots)
			{
				GameObject g = r.FindActive(name);
				if (g != null) return g;
			}
			return null;
		}
		GameObject FindActive(string n)
		{
			if (!active) return null;
			if (name == n) return this;
			foreach (Transform t in trans.children)
			{
				GameObject g = t.gameObject.FindActive(n);
				if (g != null) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public Collider collider => go.collider;
		public Renderer renderer => go.renderer;
		public Animation animation => go.animation;
		public ParticleSystem particleSystem => go.particleSystem;
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public Component GetComponent(string type) => go.GetComponent(type);
		public T GetComponentInChildren<T>() where T : Component => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour b) Engine.Sync(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; live: OnEnable ran without a later OnDisable; routines: running coroutines
		[NonSerialized] internal bool awoken, started, live;
		[NonSerialized] internal int routines;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopAllCoroutines()
		{
			if (routines > 0) foreach (Coroutine c in Engine.routines) if (c.owner == this) Engine.Finish(c);
		}
	}
}
