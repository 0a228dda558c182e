using UnityEngine;

/// <summary>
/// Orbit camera (edited for the builder): looks at its target from m_pitch degrees up,
/// m_distance away, following the target as it moves.
/// </summary>
public class TBOrbitEdit : MonoBehaviour
{
	public Transform target;
	public float m_distance = 20.0f;
	public float m_pitch = 40.0f;

	void LateUpdate()
	{
		if (target)
		{
			transform.rotation = Quaternion.Euler(m_pitch, 0, 0);
			transform.position = target.position - transform.forward * m_distance;
		}
	}
}
