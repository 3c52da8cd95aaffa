// Stand-in for the Unity engine: Transform (the object tree, local and world position, rotation and scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Transform p;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		// the world position, rotation and scale, kept until this or a parent moves
		[NonSerialized] bool clean;
		[NonSerialized] Vector3 wp, ws;
		[NonSerialized] Quaternion wr;
		[NonSerialized] internal int stamp;

		internal Transform() { }

		// setting the parent keeps the world position, rotation and scale, as Unity's `parent =` does
		public Transform parent
		{
			get => p;
			set
			{
				if (value == p) return;
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				Detach();
				Attach(value);
				position = wp;
				rotation = wr;
				localScale = value == null ? ws : new Vector3(ws.x / value.lossyScale.x, ws.y / value.lossyScale.y, ws.z / value.lossyScale.z);
				if (gameObject.scene && wasActive != gameObject.activeInHierarchy) Engine.Refresh(gameObject);
			}
		}
		internal void Detach()
		{
			if (p != null) p.children.Remove(this);
			else if (gameObject.scene) Engine.roots.Remove(gameObject);
			p = null;
		}
		internal void Attach(Transform parent)
		{
			Moved();
			p = parent;
			if (p != null) p.children.Add(this);
			else if (gameObject.scene) Engine.roots.Add(gameObject);
		}

		public Vector3 localPosition { get => lp; set { lp = value; Moved(); } }
		public Quaternion localRotation { get => lr; set { lr = value; Moved(); } }
		public Vector3 localScale { get => ls; set { ls = value; Moved(); } }
		public Vector3 position { get { World(); return wp; } set => localPosition = p == null ? value : p.InverseTransformPoint(value); }
		public Quaternion rotation { get { World(); return wr; } set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale { get { World(); return ws; } }
		public Vector3 forward => rotation * Vector3.forward;
		public Transform root => p == null ? this : p.root;

		public Vector3 TransformPoint(Vector3 v) { World(); return wp + wr * Vector3.Scale(ws, v); }
		public Vector3 InverseTransformPoint(Vector3 v)
		{
			World();
			v = Quaternion.Inverse(wr) * (v - wp);
			return new Vector3(v.x / ws.x, v.y / ws.y, v.z / ws.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		internal void Moved()
		{
			if (!clean) return;
			clean = false;
			foreach (Transform c in children) c.Moved();
		}
		internal void World()
		{
			if (clean) return;
			if (p == null) { wp = lp; wr = lr; ws = ls; }
			else
			{
				p.World();
				wp = p.wp + p.wr * Vector3.Scale(p.ws, lp);
				wr = p.wr * lr;
				ws = Vector3.Scale(p.ws, ls);
			}
			clean = true;
			stamp++;
		}

		public int childCount => children.Count;
		public int GetChildCount() => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string n in name.Split('/'))
			{
				t = t.children.Find(c => c.name == n);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);

		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}
		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = lr * Quaternion.Euler(eulerAngles);
			else rotation = Quaternion.Euler(eulerAngles) * rotation;
		}
		public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
	}
}
