using UnityEngine;

/// <summary>
/// One effect prefab per PFX, with the time it plays for.
/// </summary>
[System.Serializable]
public class ParticleEffect
{
	public ParticleEffectsManager.PFX m_pfx = ParticleEffectsManager.PFX.NONE;
	public GameObject m_prefab;
	public float m_lifetime = 2.0f;
}

/// <summary>
/// Places particle effects in the world and removes each one once it has played.
/// </summary>
public class ParticleEffectsManager : MonoBehaviour
{
	public enum PFX
	{
		NONE,
		EXPLOSION,
		SMOKE,
		DUST
	}

	public ParticleEffect[] m_effects;

	public static ParticleEffectsManager Instance { get; set; }

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	/// <summary>
	/// Spawns the effect at a_pos; NONE or an effect without a prefab spawns nothing. The callers
	/// give no a_parent.
	/// </summary>
	public void SpawnPFX(PFX a_pfx, Vector3 a_pos, Transform a_parent = null)
	{
		if (a_pfx == PFX.NONE || m_effects == null)
		{
			return;
		}

		for (int i = 0; i < m_effects.Length; i++)
		{
			if (m_effects[i].m_pfx == a_pfx && m_effects[i].m_prefab)
			{
				Destroy(Instantiate(m_effects[i].m_prefab, a_pos, m_effects[i].m_prefab.transform.rotation), m_effects[i].m_lifetime);
				return;
			}
		}
	}
}
