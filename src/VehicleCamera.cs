using UnityEngine;

/// <summary>
/// The driver's camera: follows the vehicle it is attached to (m_target, set by
/// ObjectVehicle.AttachCamera) and looks the way the vehicle faces.
/// </summary>
public class VehicleCamera : CameraBase
{
	public static VehicleCamera Instance { get; set; }

	public override void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		m_followTarget = true;
		base.Awake();
	}

	void LateUpdate()
	{
		if (m_target)
		{
			transform.forward = m_target.forward;
		}
	}
}
