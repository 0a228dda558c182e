// Stand-in for the Unity engine (not rebuilt): Component, Behaviour and MonoBehaviour (lifecycle driven by Simulation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject.m_transform;
		public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

		public Rigidbody rigidbody => m_gameObject.rigidbody;
		public Collider collider => m_gameObject.collider;
		public Renderer renderer => m_gameObject.renderer;
		public Camera camera => m_gameObject.camera;

		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb) Simulation.EnabledChanged(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_onEnabled, m_started;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}
		public void StopAllCoroutines() => Coroutine.StopAll(this);
	}
}
