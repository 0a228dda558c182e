/*
 * Vehicle variant of ListItemObject. An unlocked click spawns a new vehicle and registers it with
 * GameController instead of placing an object. A locked click opens the vehicle try panel and logs
 * a stats event.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemVehicle : ListItemObject 
{
	public override void BtnOnClick(GameObject a_obj)
	{
		if( a_obj == m_btn.gameObject )
		{
			if( SoundManager.Instance != null )
			{
				SoundManager.Instance.PlayButtonSound();
			}

			if( m_isLocked == false )
			{
				if( GameController.Instance != null && m_prefabToSpawn != null )
				{
					SetVehicleToUse();
				}
			}
			else
			{
				if( PurchaseController.Instance != null && m_prefabToSpawn != null )
				{
					if( GameController.Instance != null )
					{
						GameController.Instance.ShowTryVehiclePanel(m_prefabToSpawn, this);
					}

					if( StatsController.Instance != null )
					{
						Dictionary<string, string> op = new Dictionary<string, string>();
						op.Add("Locked Train Tapped", m_prefabToSpawn.m_name);
						StatsController.Instance.LogEventWithParameters("Purchase", op);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the base Reparent with the same body, so calls through a ListItemObject reference run
	/// the base version.
	/// </summary>
	public new void Reparent(bool a_updatePosToParents = true)
	{
		if( m_parent != null )
		{
			transform.parent = m_parent;
			
			if( a_updatePosToParents == true )
			{
				transform.position = m_parent.position;
			}
		}
	}

	/// <summary>
	/// Expects GameController.Instance to exist and m_prefabToSpawn to be an ObjectVehicle. The
	/// click path checks that both are non-null before calling.
	/// </summary>
	public void SetVehicleToUse()
	{
		if( StatsController.Instance != null )
		{
			ObjectVehicle v = (ObjectVehicle)m_prefabToSpawn;
			Dictionary<string, string> op = new Dictionary<string, string>();

			// Vehicles with child vehicles are logged with a "-wagons" suffix, so they count apart
			// from the bare vehicle.
			if( v.m_childrenPrefabVehicles.Length > 0 )
			{
				op.Add("Selected", m_prefabToSpawn.m_name + "-wagons");	
			}
			else
			{
				op.Add("Selected", m_prefabToSpawn.m_name);
			}

			StatsController.Instance.LogEventWithParameters("Objects", op);
		}

		ObjectVehicle vehicle = Instantiate(m_prefabToSpawn) as ObjectVehicle;

		GameController.Instance.RegisterVehicle(vehicle, true, false);
	}
}
