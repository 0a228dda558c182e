// Stand-in for the Unity engine (not rebuilt): ray, sphere-cast and overlap queries against Box/Sphere colliders, rigidbody steps and trigger/collision-enter messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		internal static readonly Vector3 s_gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		internal static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			}
			return list;
		}

		internal static Collider[] CollidersOf(Rigidbody rb) => LiveColliders().FindAll(c => c.attachedRigidbody == rb).ToArray();

		static bool InMask(Collider c, int mask) => ((1 << c.gameObject.layer) & mask) != 0;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, 0f, out hitInfo, maxDistance, layerMask);

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, radius, out hitInfo, maxDistance, layerMask);

		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, layerMask) || !c.Cast(ray.origin, ray.direction, radius, out float t, out Vector3 p)) continue;
				if (t > maxDistance || (found && t >= hitInfo.distance)) continue;
				hitInfo = new RaycastHit { point = p, distance = t, collider = c };
				found = true;
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
			=> LiveColliders().FindAll(c => InMask(c, layerMask) && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

		// Shape test; callers check that the bounds intersect first.
		static bool Overlap(Collider a, Collider b)
		{
			if (a is BoxCollider ba && b is BoxCollider bb) return BoxBox(ba, bb);
			if (a is SphereCollider sa) return (b.ClosestPoint(sa.WorldCenter) - sa.WorldCenter).magnitude <= sa.WorldRadius;
			if (b is SphereCollider sb) return (a.ClosestPoint(sb.WorldCenter) - sb.WorldCenter).magnitude <= sb.WorldRadius;
			return true;
		}

		// Separating-axis test of two oriented boxes.
		static bool BoxBox(BoxCollider a, BoxCollider b)
		{
			Vector3[] ax = { a.Axis(0), a.Axis(1), a.Axis(2) }, bx = { b.Axis(0), b.Axis(1), b.Axis(2) };
			Vector3 ha = a.WorldHalf, hb = b.WorldHalf, d = b.WorldCenter - a.WorldCenter;
			List<Vector3> axes = new List<Vector3>(ax); axes.AddRange(bx);
			foreach (Vector3 u in ax) foreach (Vector3 v in bx) { Vector3 c = Vector3.Cross(u, v); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
			foreach (Vector3 l in axes)
			{
				float ra = 0f, rb = 0f;
				for (int i = 0; i < 3; i++) { ra += ha[i] * Math.Abs(Vector3.Dot(ax[i], l)); rb += hb[i] * Math.Abs(Vector3.Dot(bx[i], l)); }
				if (Math.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
			}
			return true;
		}

		internal static void StepFrame(float dt)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody rb = o as Rigidbody;
				if (rb && rb.gameObject.activeInHierarchy) rb.Step(dt);
			}

			// As in Unity, an object destroyed during this frame takes no part in the next physics step.
			List<Collider> all = LiveColliders().FindAll(c => !DestroyedThisFrame(c));
			Rigidbody[] bodies = all.ConvertAll(c => c.attachedRigidbody).ToArray();
			Bounds[] bounds = all.ConvertAll(c => c.bounds).ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> started = new List<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j])) continue;
					if (!bounds[i].Intersects(bounds[j]) || !Overlap(all[i], all[j])) continue;
					var key = all[i].m_id < all[j].m_id ? (all[i], all[j]) : (all[j], all[i]);
					now.Add(key);
					if (!s_touching.Contains(key)) started.Add(key);
				}
			s_touching = now;

			foreach (var (a, b) in started)
			{
				if (!a || !b) continue;
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter", b);
					if (a && b) Send(b, "OnTriggerEnter", a);
				}
				else if (Dynamic(a) || Dynamic(b))
				{
					// Unity reports contact points found by its physics engine; this stub gives
					// one point, the midpoint of each collider's closest point to the other's
					// bounds center.
					Vector3 point = (a.ClosestPoint(b.bounds.center) + b.ClosestPoint(a.bounds.center)) * 0.5f;
					Collision toA = Make(b, point), toB = Make(a, point);
					Send(a, "OnCollisionEnter", toA);
					if (a && b) Send(b, "OnCollisionEnter", toB);
				}
			}
		}

		// As in Unity: collision messages need a non-kinematic body on one side; trigger messages any body.
		static bool Dynamic(Collider c) { Rigidbody rb = c.attachedRigidbody; return rb && !rb.isKinematic; }

		static bool DestroyedThisFrame(Collider c)
		{
			if (Simulation.s_destroyQueue.Count == 0) return false;
			if (Simulation.s_destroyQueue.Contains(c)) return true;
			for (Transform t = c.transform; t; t = t.parent) if (Simulation.s_destroyQueue.Contains(t.gameObject)) return true;
			return false;
		}

		static Collision Make(Collider other, Vector3 point) => new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } };

		static void Send(Collider c, string message, object arg)
		{
			GameObject go = c.gameObject;
			Rigidbody rb = c.attachedRigidbody;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb && rb.gameObject != go && rb.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
