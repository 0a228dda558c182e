using UnityEngine;

/// <summary>
/// The camera above the selected vehicle; its TBOrbitEdit keeps it on the vehicle that
/// ObjectVehicle.AttachCamera gives as target.
/// </summary>
public class SkyCamera : CameraBase
{
	public static SkyCamera Instance { get; set; }

	public override void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		base.Awake();
	}
}
