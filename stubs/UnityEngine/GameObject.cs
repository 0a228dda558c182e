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

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Simulation.s_objects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) => tag == t;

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
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_components) if (!c.m_destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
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

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed && Simulation.CallMessage(mb, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
				if (!mb.m_destroyed) Simulation.CallMessage(mb, methodName, value);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Simulation.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains('/'))
				{
					string path = name.TrimStart('/');
					Transform t = go.transform.parent == null ? go.transform : null;
					int slash = path.IndexOf('/');
					if (t != null && path.Substring(0, slash) == go.m_name)
					{
						Transform f = t.Find(path.Substring(slash + 1));
						if (f != null && f.gameObject.activeInHierarchy) return f.gameObject;
					}
				}
				else if (go.m_name == name) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Simulation.LiveObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}
}
