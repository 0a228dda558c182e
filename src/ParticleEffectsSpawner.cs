using UnityEngine;

/// <summary>
/// A vehicle's running effect (smoke or steam): while this object is active it spawns m_pfx at
/// its position every m_interval seconds. ObjectVehicle turns it on above a speed and off on a
/// crash.
/// </summary>
public class ParticleEffectsSpawner : MonoBehaviour
{
	public ParticleEffectsManager.PFX m_pfx = ParticleEffectsManager.PFX.SMOKE;
	public float m_interval = 0.5f;
	private float m_timer = 0;

	void Update()
	{
		m_timer += Time.deltaTime;

		if (m_timer >= m_interval)
		{
			m_timer = 0;

			if (ParticleEffectsManager.Instance)
			{
				ParticleEffectsManager.Instance.SpawnPFX(m_pfx, transform.position);
			}
		}
	}
}
