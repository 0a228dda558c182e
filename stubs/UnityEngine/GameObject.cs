// Stand-in for the Unity engine (not rebuilt): GameObject with components, activation, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_asset;
		internal bool m_keep;
		internal string m_prefabPath;
		internal Transform m_transform;

		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Simulation.s_objects.Add(this);
		}

		public Transform transform => m_transform;
		/// <summary>
		/// Any int is taken as a layer and any string as a tag in this stub, while Unity rejects
		/// layers outside 0 to 31 and tags not defined in the project.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && !m_asset && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			Simulation.ActivityChanged(this, was);
		}

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (c is MonoBehaviour mb) Simulation.s_behaviours.Add(mb);
			if (!m_asset && !Simulation.s_building) Simulation.Activate(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
		{
			foreach (Component c in go.m_components) if (!c.m_destroyed && c is T t) list.Add(t);
			foreach (Transform child in go.m_transform.m_children)
				if (includeInactive || child.gameObject.m_activeSelf) Collect(child.gameObject, list, includeInactive);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed && Simulation.CallMessage(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

	}
}
