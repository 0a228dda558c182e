using UnityEngine;
using System.Collections;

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
	/// Spawns the effect at a_pos (under a_parent when given); NONE or an effect without a prefab
	/// spawns nothing and returns null.
	/// </summary>
	public GameObject SpawnPFX(PFX a_pfx, Vector3 a_pos, Transform a_parent = null)
	{
		if (a_pfx == PFX.NONE || m_effects == null)
		{
			return null;
		}

		for (int i = 0; i < m_effects.Length; i++)
		{
			if (m_effects[i].m_pfx == a_pfx && m_effects[i].m_prefab)
			{
				GameObject obj = Instantiate(m_effects[i].m_prefab, a_pos, m_effects[i].m_prefab.transform.rotation) as GameObject;

				if (a_parent)
				{
					obj.transform.parent = a_parent;
				}

				StartCoroutine(RemoveAfter(obj, m_effects[i].m_lifetime));
				return obj;
			}
		}

		return null;
	}

	private IEnumerator RemoveAfter(GameObject a_obj, float a_lifetime)
	{
		yield return new WaitForSeconds(a_lifetime);

		if (a_obj)
		{
			Destroy(a_obj);
		}
	}
}
