// Stand-in for the Curvy spline plug-in (not rebuilt): control points are child objects, the curve is a sampled Catmull-Rom through them.
using System.Collections.Generic;
using UnityEngine;

namespace Curvy
{
	public class CurvySpline : MonoBehaviour
	{
		const int Samples = 16;
		// Handle object shown on each control point (the game's SplineControlPoint prefab), set by whoever builds the scene.
		public GameObject m_controlPointHandlePrefab;
		public bool Closed;
		List<CurvySplineSegment> m_points;
		Vector3[] m_pos;
		bool m_closedCached;
		Vector3[] m_samples;
		float[] m_cum;
		bool m_handlesShown;

		public List<CurvySplineSegment> ControlPoints { get { Sync(); return m_points; } }
		public int ControlPointCount { get { return ControlPoints.Count; } }
		/// <summary>
		/// Always true in this stub, which rebuilds its curve on demand whenever a member is read;
		/// in Curvy the flag stays false until the spline has finished initializing, and scripts
		/// wait on it before using the curve.
		/// </summary>
		public bool IsInitialized { get { Sync(); return true; } }
		public float Length { get { Sync(); return m_cum[m_cum.Length - 1]; } }
		int SegmentCount { get { return m_pos.Length < 2 ? 0 : (m_closedCached ? m_pos.Length : m_pos.Length - 1); } }

		void Init()
		{
			if (m_points != null) return;
			m_points = new List<CurvySplineSegment>();
			for (int i = 0; i < transform.childCount; i++)
			{
				CurvySplineSegment s = transform.GetChild(i).GetComponent<CurvySplineSegment>();
				if (s) { s.m_spline = this; m_points.Add(s); }
			}
		}

		void Sync()
		{
			Init();
			m_points.RemoveAll(p => !p);
			bool dirty = m_pos == null || m_pos.Length != m_points.Count || m_closedCached != Closed;
			for (int i = 0; !dirty && i < m_points.Count; i++) dirty = m_pos[i] != m_points[i].transform.position;
			if (dirty) Rebuild();
		}

		public void Refresh()
		{
			Init();
			m_points.RemoveAll(p => !p);
			Rebuild();
		}

		void Rebuild()
		{
			m_pos = new Vector3[m_points.Count];
			for (int i = 0; i < m_pos.Length; i++) m_pos[i] = m_points[i].transform.position;
			m_closedCached = Closed;
			int n = SegmentCount * Samples;
			m_samples = new Vector3[n + 1];
			m_cum = new float[n + 1];
			for (int k = 0; k <= n; k++)
			{
				m_samples[k] = Eval(n == 0 ? 0 : k / (float)n);
				if (k > 0) m_cum[k] = m_cum[k - 1] + (m_samples[k] - m_samples[k - 1]).magnitude;
			}
		}

		Vector3 P(int i)
		{
			int c = m_pos.Length;
			return m_pos[m_closedCached ? ((i % c) + c) % c : Mathf.Clamp(i, 0, c - 1)];
		}

		float Wrap(float tf)
		{
			if (!m_closedCached || (tf >= 0 && tf <= 1)) return Mathf.Clamp(tf, 0, 1);
			return tf - (float)System.Math.Floor(tf);
		}

		Vector3 Eval(float tf)
		{
			int segs = SegmentCount;
			if (segs == 0) return m_pos.Length > 0 ? m_pos[0] : transform.position;
			float x = Wrap(tf) * segs;
			int i = Mathf.Min((int)x, segs - 1);
			float t = x - i, t2 = t * t, t3 = t2 * t;
			Vector3 p0 = P(i - 1), p1 = P(i), p2 = P(i + 1), p3 = P(i + 2);
			return 0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3);
		}

		public Vector3 Interpolate(float tf)
		{
			Sync();
			return Eval(tf);
		}

		public Vector3 GetTangent(float tf)
		{
			Sync();
			return (Eval(tf + 0.001f) - Eval(tf - 0.001f)).normalized;
		}

		public float GetNearestPointTF(Vector3 a_point)
		{
			Sync();
			int n = m_samples.Length - 1;
			if (n == 0) return 0;
			int best = 0;
			for (int k = 1; k <= n; k++) if ((m_samples[k] - a_point).magnitude < (m_samples[best] - a_point).magnitude) best = k;
			float tf = best / (float)n, d = (m_samples[best] - a_point).magnitude;
			for (float step = 0.5f / n; step > 1e-6f; step *= 0.5f)
			{
				foreach (float c in new[] { Mathf.Clamp(tf - step, 0, 1), Mathf.Clamp(tf + step, 0, 1) })
				{
					float dc = (Eval(c) - a_point).magnitude;
					if (dc < d) { d = dc; tf = c; }
				}
			}
			return tf;
		}

		public CurvySplineSegment TFToSegment(float tf)
		{
			float f;
			return TFToSegment(tf, out f);
		}

		public CurvySplineSegment TFToSegment(float tf, out float localF)
		{
			Sync();
			localF = 0;
			int segs = SegmentCount;
			if (m_points.Count == 0) return null;
			if (segs == 0) return m_points[0];
			float x = Wrap(tf) * segs;
			int i = Mathf.Min((int)x, segs - 1);
			localF = x - i;
			return m_points[i];
		}

		public float DistanceToTF(float a_distance)
		{
			float len = Length;
			int n = m_cum.Length - 1;
			if (len <= 0) return 0;
			a_distance = Closed ? a_distance - (float)System.Math.Floor(a_distance / len) * len : Mathf.Clamp(a_distance, 0, len);
			int lo = 0, hi = n;
			while (hi - lo > 1) { int mid = (lo + hi) / 2; if (m_cum[mid] <= a_distance) lo = mid; else hi = mid; }
			float span = m_cum[hi] - m_cum[lo];
			return (lo + (span > 0 ? (a_distance - m_cum[lo]) / span : 0)) / n;
		}

		public float TFToDistance(float tf)
		{
			Sync();
			int n = m_cum.Length - 1;
			if (n == 0) return 0;
			float x = Wrap(tf) * n;
			int k = Mathf.Min((int)x, n - 1);
			return m_cum[k] + (x - k) * (m_cum[k + 1] - m_cum[k]);
		}

		// Appends control points at world positions; the newest shows its handle (the others keep theirs only while all are shown).
		public CurvySplineSegment[] Add(params Vector3[] a_worldPoints)
		{
			Init();
			CurvySplineSegment[] added = new CurvySplineSegment[a_worldPoints.Length];
			for (int i = 0; i < a_worldPoints.Length; i++)
			{
				if (!m_handlesShown && m_points.Count > 0) ShowHandle(m_points[m_points.Count - 1], false);
				added[i] = NewPoint(m_points.Count, a_worldPoints[i], true);
			}
			Refresh();
			return added;
		}

		// Inserts a control point after (or before) a_segment, placed halfway along the curve to its neighbour.
		public CurvySplineSegment Add(CurvySplineSegment a_segment, bool a_insertAfter)
		{
			Sync();
			int i = a_segment ? m_points.IndexOf(a_segment) : -1;
			if (i < 0) i = a_insertAfter ? m_points.Count - 1 : 0;
			int at = a_insertAfter ? i + 1 : i;
			Vector3 pos = m_points.Count == 0 ? transform.position : m_points[Mathf.Clamp(i, 0, m_points.Count - 1)].transform.position;
			int segs = SegmentCount, seg = a_insertAfter ? i : i - 1;
			if (m_closedCached && seg < 0) seg = segs - 1;
			if (segs > 0 && seg >= 0 && seg < segs) pos = Eval((seg + 0.5f) / segs);
			CurvySplineSegment s = NewPoint(at, pos, m_handlesShown);
			Refresh();
			return s;
		}

		CurvySplineSegment NewPoint(int a_index, Vector3 a_pos, bool a_showHandle)
		{
			GameObject go = new GameObject("CP");
			go.transform.parent = transform;
			go.transform.position = a_pos;
			CurvySplineSegment s = go.AddComponent<CurvySplineSegment>();
			s.m_spline = this;
			m_points.Insert(a_index, s);
			AddHandle(s, a_showHandle);
			return s;
		}

		void AddHandle(CurvySplineSegment s, bool a_show)
		{
			if (!s.m_handle && m_controlPointHandlePrefab)
			{
				s.m_handle = Instantiate(m_controlPointHandlePrefab, s.transform.position, s.transform.rotation) as GameObject;
				s.m_handle.transform.parent = s.transform;
			}
			ShowHandle(s, a_show);
		}

		void ShowHandle(CurvySplineSegment s, bool a_show)
		{
			if (s.m_handle) s.m_handle.SetActive(a_show);
		}

		internal void Remove(CurvySplineSegment s)
		{
			Init();
			m_points.Remove(s);
			Refresh();
		}

		public void EnableSplineControlPoints(bool a_enable)
		{
			Init();
			m_handlesShown = a_enable;
			foreach (CurvySplineSegment s in m_points) if (s) ShowHandle(s, a_enable);
		}

		public void EnableSplineControlPoint(bool a_enable, int a_index)
		{
			Init();
			if (a_index >= 0 && a_index < m_points.Count && m_points[a_index]) ShowHandle(m_points[a_index], a_enable);
		}

		// Gives every control point that lacks one a handle (shown or hidden), then optionally refreshes the curve.
		public void AddSplineControlPointsIfRequired(bool a_show, bool a_refresh)
		{
			Init();
			foreach (CurvySplineSegment s in m_points) if (s && !s.m_handle) AddHandle(s, a_show);
			if (a_refresh) Refresh();
		}
	}

	public class CurvySplineSegment : MonoBehaviour
	{
		internal CurvySpline m_spline;
		internal GameObject m_handle;

		CurvySpline Spline { get { return m_spline ? m_spline : (transform.parent ? transform.parent.GetComponent<CurvySpline>() : null); } }

		public CurvySplineSegment NextControlPoint
		{
			get
			{
				CurvySpline sp = Spline;
				if (!sp) return null;
				List<CurvySplineSegment> l = sp.ControlPoints;
				int i = l.IndexOf(this);
				if (i < 0) return null;
				if (i + 1 < l.Count) return l[i + 1];
				return sp.Closed && l.Count > 1 ? l[0] : null;
			}
		}

		public void Delete()
		{
			CurvySpline sp = Spline;
			if (sp) sp.Remove(this);
			Destroy(gameObject);
		}
	}
}

namespace Curvy.Controller
{
	// Moves its object along Spline at Speed (world units per second), starting at InitialF; wraps round a closed spline, stops at the ends of an open one.
	public class SplineWalker : MonoBehaviour
	{
		public CurvySpline Spline;
		public float InitialF;
		public float Speed;
		public bool Forward = true;
		CurvySpline m_placedOn;
		float m_distance;

		void Update()
		{
			if (!Spline) return;
			float len = Spline.Length;
			if (len <= 0) return;
			if (Spline != m_placedOn)
			{
				m_placedOn = Spline;
				m_distance = Spline.TFToDistance(InitialF);
			}
			m_distance += Speed * Time.deltaTime * (Forward ? 1 : -1);
			m_distance = Spline.Closed ? m_distance - (float)System.Math.Floor(m_distance / len) * len : Mathf.Clamp(m_distance, 0, len);
			float tf = Spline.DistanceToTF(m_distance);
			transform.position = Spline.Interpolate(tf);
			Vector3 dir = Spline.GetTangent(tf) * (Forward ? 1 : -1);
			if (dir.magnitude > 0) transform.forward = dir;
		}
	}
}
