using UnityEngine;

/// <summary>
/// The overhead map camera: keeps its height and orientation and moves over its target
/// (CameraBase's follow, with m_targetOffset added).
/// </summary>
public class MapCamera : CameraBase
{
	public static MapCamera Instance { get; set; }

	public override void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		m_repositionPosY = false;
		base.Awake();
	}

	public void SetTarget(Transform a_target)
	{
		m_target = a_target;
		m_followTarget = true;

		if (m_target)
		{
			RePosition(m_target.position + m_targetOffset, true);
		}
	}
}
