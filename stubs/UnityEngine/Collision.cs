// Stand-in for the Unity engine (not rebuilt): Collision and ContactPoint passed to OnCollisionEnter.
namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
	}
}
