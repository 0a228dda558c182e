// Stand-in for the Unity engine (not rebuilt): LayerMask (bit per GameObject.layer).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}
}
