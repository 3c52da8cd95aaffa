// Stand-in for the Unity engine: colliders, layers and physics queries (no physics engine: boxes and rays).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Queries run by brute force over the Engine's collider list, using box shapes only and no
	/// simulation. Triggers are checked once per Frame, not on Unity's fixed physics step.
	/// </summary>
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Enemy", "Block" };
		public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider.transform;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// A collider type that overrides none of these has zero-size bounds, is never hit by a
		/// cast and touches nothing, so it takes no part in queries or triggers.
		/// </summary>
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal virtual bool Cast(Vector3 o, Vector3 d, float radius, out float t) { t = 0; return false; }
		internal virtual bool Touches(Collider other) => false;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		static readonly Vector3[] unit = { Vector3.right, Vector3.up, Vector3.forward };

		// the world box: centre, unit axes and half lengths
		internal void Box(out Vector3 c, out Vector3[] u, out float[] e)
		{
			Transform t = transform;
			t.World();
			Vector3 scale = t.lossyScale;
			Quaternion rot = t.rotation;
			c = t.TransformPoint(center);
			u = new[] { rot * unit[0] * (scale.x < 0 ? -1 : 1), rot * unit[1] * (scale.y < 0 ? -1 : 1), rot * unit[2] * (scale.z < 0 ? -1 : 1) };
			e = new[] { Math.Abs(scale.x * size.x / 2), Math.Abs(scale.y * size.y / 2), Math.Abs(scale.z * size.z / 2) };
		}

		static bool Same(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		[NonSerialized] int seen = -1;
		[NonSerialized] Vector3 seenCenter, seenSize;
		[NonSerialized] Bounds box;
		public override Bounds bounds
		{
			get
			{
				Transform t = transform;
				t.World();
				if (t.stamp == seen && Same(center, seenCenter) && Same(size, seenSize)) return box;
				Vector3 h = Vector3.Scale(t.lossyScale, size) / 2;
				Quaternion rot = t.rotation;
				Vector3 x = rot * new Vector3(h.x, 0, 0), y = rot * new Vector3(0, h.y, 0), z = rot * new Vector3(0, 0, h.z);
				seen = t.stamp; seenCenter = center; seenSize = size;
				return box = new Bounds(t.TransformPoint(center), new Vector3(
					Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z)) * 2);
			}
		}

		// a ray (swept sphere when radius > 0) against the box grown by the radius; a start inside is no hit
		internal override bool Cast(Vector3 o, Vector3 d, float radius, out float t)
		{
			Box(out Vector3 c, out Vector3[] u, out float[] e);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			bool inside = true;
			t = 0;
			for (int i = 0; i < 3; i++)
			{
				// Growing the box by the radius on each axis leaves its edges and corners square,
				// so a sphere cast can hit near a corner where Unity's rounded sweep would miss.
				float h = e[i] + radius, po = Vector3.Dot(o - c, u[i]), pd = Vector3.Dot(d, u[i]);
				if (Math.Abs(po) > h) inside = false;
				if (Math.Abs(pd) < 1e-9f)
				{
					if (Math.Abs(po) > h) return false;
					continue;
				}
				float t1 = (-h - po) / pd, t2 = (h - po) / pd;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far) return false;
			}
			t = near;
			return !inside && far >= 0;
		}

		internal override bool Touches(Collider other)
		{
			if (!(other is BoxCollider b)) return false;
			Box(out Vector3 ca, out Vector3[] ua, out float[] ea);
			b.Box(out Vector3 cb, out Vector3[] ub, out float[] eb);
			List<Vector3> axes = new List<Vector3>(ua);
			axes.AddRange(ub);
			foreach (Vector3 a in ua) foreach (Vector3 x in ub) axes.Add(Vector3.Cross(a, x));
			Vector3 d = cb - ca;
			foreach (Vector3 l in axes)
			{
				if (l.sqrMagnitude < 1e-10f) continue;
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += Math.Abs(Vector3.Dot(ua[i], l)) * ea[i]; rb += Math.Abs(Vector3.Dot(ub[i], l)) * eb[i]; }
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
			}
			return true;
		}
	}

	public static class Physics
	{
		public const int AllLayers = -1, DefaultRaycastLayers = ~4;

		static List<Collider> Live(int mask)
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Engine.colliders)
				if (c.enabled && (mask & 1 << c.gameObject.layer) != 0 && c.gameObject.activeInHierarchy) live.Add(c);
			return live;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float distance, int mask)
		{
			Vector3 d = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live(mask))
				if (c.Cast(origin, d, radius, out float t) && t <= distance)
					hits.Add(new RaycastHit { point = origin + d * t, distance = t, collider = c });
			return hits;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
		{
			hit = default;
			foreach (RaycastHit h in hits) if (hit.collider == null || h.distance < hit.distance) hit = h;
			return hit.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Nearest(Cast(origin, direction, 0, distance, layerMask), out hitInfo);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, 0, distance, layerMask).ToArray();
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
			Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Nearest(Cast(origin, direction, radius, distance, layerMask), out hitInfo);
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, radius, distance, layerMask).ToArray();

		// as Unity 4 documents it: against the colliders' bounding boxes
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Engine.colliders)
				if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.bounds.SqrDistance(position) <= radius * radius && c.gameObject.activeInHierarchy) found.Add(c);
			return found.ToArray();
		}

		// each frame: OnTriggerEnter the first frame two colliders (one a trigger) overlap, OnTriggerStay after
		static HashSet<long> touching = new HashSet<long>();
		internal static void Triggers()
		{
			List<Collider> live = Live(AllLayers);
			HashSet<long> now = new HashSet<long>();
			List<(Collider, Collider, string)> events = new List<(Collider, Collider, string)>();
			foreach (Collider a in live)
			{
				if (!a.isTrigger) continue;
				foreach (Collider b in live)
				{
					if (b.gameObject == a.gameObject || b.isTrigger && b.id < a.id || Apart(a.bounds, b.bounds) || !a.Touches(b)) continue;
					long key = (long)Math.Min(a.id, b.id) << 32 | (uint)Math.Max(a.id, b.id);
					now.Add(key);
					events.Add((a, b, touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter"));
				}
			}
			// A pair that separates just drops out of the set, so no OnTriggerExit is sent.
			// Neither object needs a Rigidbody here, both unlike Unity.
			touching = now;
			foreach ((Collider a, Collider b, string m) in events)
			{
				if (a != null && b != null) Engine.Send(a.gameObject, m, b);
				if (a != null && b != null) Engine.Send(b.gameObject, m, a);
			}
		}
		internal static void Reset() => touching.Clear();
		static bool Apart(Bounds a, Bounds b) => Math.Abs(a.center.x - b.center.x) > a.extents.x + b.extents.x
			|| Math.Abs(a.center.y - b.center.y) > a.extents.y + b.extents.y || Math.Abs(a.center.z - b.center.z) > a.extents.z + b.extents.z;
	}
}
