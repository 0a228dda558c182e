using UnityEngine;

/// <summary>
/// Goods an industry (IndustryBase) spawns at its spawn point. They are deliveries by default, so
/// vehicles push them without derailing.
/// </summary>
public class ObjectIndustry : ObjectBase
{
	public override void Awake()
	{
		if (m_objectID == ObjectID.NONE)
		{
			m_objectID = ObjectID.DELIVERY;
		}

		base.Awake();
	}
}
