// Stand-in for the Unity engine (not rebuilt): Vector2 value type.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 one => new Vector2(1, 1);
	}
}
