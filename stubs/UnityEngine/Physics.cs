// Stand-in for the Unity engine: rigidbodies moved by their velocity, box colliders, collision
// messages on overlap, and raycasts against the colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		internal override void CopyFrom(Component src) { velocity = ((Rigidbody)src).velocity; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return transform.position + center - size / 2; } }
		internal Vector3 Max { get { return transform.position + center + size / 2; } }
		internal bool Live { get { return enabled && !IsDead && gameObject.activeInHierarchy; } }
		internal override void CopyFrom(Component src)
		{
			var c = (Collider)src;
			enabled = c.enabled; center = c.center; size = c.size;
		}
	}

	public class BoxCollider : Collider { }

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders()
		{
			foreach (GameObject go in Engine.Objects)
				foreach (Collider c in go.components.OfType<Collider>())
					if (c.Live) yield return c;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 a0 = a.Min, a1 = a.Max, b0 = b.Min, b1 = b.Max;
			return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
		}

		static bool Within(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		internal static void Step(float dt)
		{
			var bodies = Engine.Objects.Where(g => !g.destroyed && g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
			// Velocity is only added to position. There is no gravity, and nothing stops a body at
			// a collider, unlike Unity's rigidbodies.
			foreach (Rigidbody rb in bodies) rb.transform.position += rb.velocity * dt;
			var all = Colliders().ToList();
			var now = new HashSet<(Collider, Collider)>();
			foreach (Rigidbody rb in bodies)
				foreach (Collider own in rb.gameObject.components.OfType<Collider>().Where(c => c.Live))
					foreach (Collider other in all)
					{
						if (Within(other.transform, rb.transform) || !Overlap(own, other)) continue;
						now.Add((own, other));
						if (!touching.Contains((own, other)))
							Engine.SendMessage(rb.gameObject, "OnCollisionEnter", new Collision { collider = other });
					}
			touching.Clear();
			touching.UnionWith(now);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t = Enter(ray, c.Min, c.Max);
				if (t >= 0 && t <= distance && t < best)
				{
					best = t;
					hit = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
				}
			}
			return hit.collider != null;
		}

		// Distance along the ray to where it enters the box, or -1.
		static float Enter(Ray r, Vector3 min, Vector3 max)
		{
			float tmin = 0, tmax = float.MaxValue;
			float[] o = { r.origin.x, r.origin.y, r.origin.z }, d = { r.direction.x, r.direction.y, r.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return -1; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return -1;
			}
			// A ray that starts inside a box gives 0 and hits it. Unity's raycasts skip colliders
			// that contain the origin.
			return tmin;
		}
	}
}
