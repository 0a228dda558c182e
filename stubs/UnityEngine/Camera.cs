// Stand-in for the Unity engine (not rebuilt): Camera projection from its transform and fieldOfView on the 1024x768 Screen; Render draws nothing.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public RenderTexture targetTexture;

		float aspect => (float)Screen.width / Screen.height;
		public void ResetAspect() { }
		public void Render() { }

		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		// Camera-space point (x right, y up, z along forward) of a screen point at view depth z.
		Vector3 ScreenToLocal(Vector3 p)
		{
			float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
			float h = p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(nx * h * aspect, ny * h, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * ScreenToLocal(position);

		public Ray ScreenPointToRay(Vector3 position)
		{
			position.z = nearClipPlane;
			Vector3 origin = ScreenToWorldPoint(position);
			return new Ray(origin, origin - transform.position);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Math.Abs(l.z) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (h == 0f) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, l.z);
			return new Vector3((l.x / (h * aspect) + 1f) * 0.5f * Screen.width, (l.y / h + 1f) * 0.5f * Screen.height, l.z);
		}
	}
}
