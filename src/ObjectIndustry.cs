using UnityEngine;
using System.Collections;

/// <summary>
/// Goods an industry (IndustryBase) spawns at its spawn point. They are deliveries by default, so
/// vehicles push them without derailing, and each is removed after m_lifeTime seconds so a
/// constantly spawning industry does not fill the town (0 keeps them).
/// </summary>
public class ObjectIndustry : ObjectBase
{
	public float m_lifeTime = 30.0f;

	public override void Awake()
	{
		if (m_objectID == ObjectID.NONE)
		{
			m_objectID = ObjectID.DELIVERY;
		}

		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		if (m_lifeTime > 0)
		{
			StartCoroutine(ProcessLifeTime());
		}
	}

	private IEnumerator ProcessLifeTime()
	{
		yield return new WaitForSeconds(m_lifeTime);

		Kill();
	}
}
