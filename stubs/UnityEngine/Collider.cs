// Stand-in for the Unity engine (not rebuilt): Box and Sphere colliders as shapes for Physics queries and overlap events.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		static int s_nextId;
		internal readonly int m_id = ++s_nextId;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}

		public abstract Bounds bounds { get; }
		internal abstract Vector3 ClosestPoint(Vector3 p);
		// Sweeps a sphere of radius a_radius (0: a ray) from o along unit direction d; no hit when it starts inside.
		internal abstract bool Cast(Vector3 o, Vector3 d, float a_radius, out float t, out Vector3 point);

		internal static Bounds BoundsOf(Vector3[] pts)
		{
			Vector3 a = pts[0], b = pts[0];
			foreach (Vector3 p in pts) { a = Vector3.Min(a, p); b = Vector3.Max(b, p); }
			return new Bounds((a + b) * 0.5f, b - a);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal Vector3 Scale => transform.lossyScale;
		internal Vector3 ToLocal(Vector3 p) { Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position), s = Scale; return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z); }
		internal Vector3 ToWorld(Vector3 l) => transform.position + transform.rotation * Vector3.Scale(l, Scale);
		Vector3 Half => new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
		internal Vector3 WorldHalf { get { Vector3 s = Scale; return Vector3.Scale(Half, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); } }
		internal Vector3 WorldCenter => ToWorld(center);
		internal Vector3 Axis(int i) => transform.rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);

		public override Bounds bounds
		{
			get
			{
				Vector3 h = Half; Vector3[] c = new Vector3[8];
				for (int i = 0; i < 8; i++) c[i] = ToWorld(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z));
				return BoundsOf(c);
			}
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 s = Scale;
			if (s.x == 0f || s.y == 0f || s.z == 0f) return WorldCenter;
			Vector3 l = ToLocal(p) - center, h = Half;
			return ToWorld(center + new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
		}

		internal override bool Cast(Vector3 o, Vector3 d, float a_radius, out float t, out Vector3 point)
		{
			t = 0f; point = Vector3.zero;
			Vector3 s = Scale;
			if (s.x == 0f || s.y == 0f || s.z == 0f) return false;
			Vector3 lo = ToLocal(o) - center, ld = Quaternion.Inverse(transform.rotation) * d;
			ld = new Vector3(ld.x / s.x, ld.y / s.y, ld.z / s.z);
			Vector3 h = Half + new Vector3(a_radius / Math.Abs(s.x), a_radius / Math.Abs(s.y), a_radius / Math.Abs(s.z));
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < -h[i] || lo[i] > h[i]) return false; continue; }
				float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tMin) { tMin = near; axis = i; }
				if (far < tMax) tMax = far;
				if (tMin > tMax) return false;
			}
			if (axis < 0 || tMin < 0f) return false;
			t = tMin;
			if (a_radius > 0f)
			{
				// The widened box has square edges, where the sphere would not yet touch: the gap to the box shrinks and grows
				// along the way, so find its least, then where it first closes.
				Func<float, float> gap = u => (ClosestPoint(o + d * u) - (o + d * u)).magnitude - a_radius;
				float least = tMin, hi = tMax;
				for (int i = 0; i < 60; i++) { float m1 = least + (hi - least) / 3f, m2 = hi - (hi - least) / 3f; if (gap(m1) < gap(m2)) hi = m2; else least = m1; }
				if (gap(least) > 1e-4f) return false;
				float from = tMin;
				for (int i = 0; i < 40; i++) { float m = (from + least) * 0.5f; if (gap(m) > 0f) from = m; else least = m; }
				t = least;
			}
			point = a_radius > 0f ? ClosestPoint(o + d * t) : o + d * t;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 WorldCenter => transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale);
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); } }

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 c = WorldCenter, v = p - c; float r = WorldRadius;
			return v.magnitude <= r ? p : c + v.normalized * r;
		}

		internal override bool Cast(Vector3 o, Vector3 d, float a_radius, out float t, out Vector3 point)
		{
			t = 0f; point = Vector3.zero;
			Vector3 c = WorldCenter, m = o - c; float r = WorldRadius, rr = r + a_radius;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - rr * rr;
			if (cc < 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) return false;
			point = c + (o + d * t - c).normalized * r;
			return true;
		}
	}
}
