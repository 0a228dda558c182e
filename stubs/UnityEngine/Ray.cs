// Stand-in for the Unity engine (not rebuilt): Ray and RaycastHit.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_direction;
		public Vector3 origin;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_direction = direction.normalized; }
		public Vector3 direction => m_direction;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}
}
