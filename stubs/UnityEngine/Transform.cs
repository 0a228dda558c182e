// Stand-in for the Unity engine (not rebuilt): Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
		public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
		public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
		public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
			set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 forward { get => rotation * Vector3.forward; set { if (value.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(value); } }

		public Transform parent
		{
			get => m_parent;
			set
			{
				if (value == m_parent) return;
				for (Transform t = value; t != null; t = t.m_parent) if (t == this) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool was = gameObject.activeInHierarchy;
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				if (value != null && value.gameObject.m_asset) Simulation.MarkAsset(gameObject);
				Simulation.ActivityChanged(gameObject, was);
			}
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		/// <summary>
		/// A bad index throws the list's ArgumentOutOfRangeException; Unity throws its own
		/// exception saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) => m_children[index];

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_children) if (c.gameObject.m_name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
	}
}
