// Stand-in for the Unity engine (not rebuilt): renderers, materials, lights, audio, animators and gizmos as plain state; nothing is drawn or played.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}

		public Texture mainTexture { get; set; }
	}

	public class Renderer : Component
	{
		Material m_shared;
		[NonSerialized] bool m_instanced;

		public Material sharedMaterial
		{
			get => m_shared;
			set { m_shared = value; m_instanced = false; }
		}

		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (!m_instanced && m_shared != null)
				{
					m_shared = new Material(m_shared) { name = m_shared.name + " (Instance)" };
					m_instanced = true;
				}
				return m_shared;
			}
			set { m_shared = value; m_instanced = true; }
		}
	}

	public class Light : Behaviour { }

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		[field: NonSerialized] public bool isPlaying { get; private set; }
		public void Play() => isPlaying = clip != null;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
		public void StopPlayback() { }
	}

	public class Animation : Behaviour
	{
		public void Play(string animation) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
