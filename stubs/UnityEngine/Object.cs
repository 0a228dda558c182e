// Stand-in for the Unity engine (not rebuilt): Object base with Unity's null semantics, Destroy, Instantiate and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get { return this is Component c ? c.gameObject.m_name : m_name; }
			set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
		}

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) Simulation.s_timedDestroys.Add((obj, Time.time + t));
			else if (!Simulation.s_destroyQueue.Contains(obj)) Simulation.s_destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this stub keeps its whole root, while Unity only warns that
			// DontDestroyOnLoad works for root objects.
			if (go != null) go.transform.root.gameObject.m_keep = true;
		}

		public static Object Instantiate(Object original) => Simulation.Clone(original, null, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Simulation.Clone(original, position, rotation);

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Simulation.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}
}
