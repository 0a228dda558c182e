/*
 * Spawns copies of an ObjectIndustry prefab at a spawn point with random rotation and scale. In
 * CONSTANTLY mode a coroutine spawns on a timer and pickup-point calls are ignored. In
 * ON_MAIN_VEHICLE_ENTER mode only Spawn calls with the default argument produce objects.
 */
using UnityEngine;
using System.Collections;

public class IndustryBase : MonoBehaviour 
{
	public enum SpawnStatus
	{
		CONSTANTLY,
		ON_MAIN_VEHICLE_ENTER,
	}

	public ObjectIndustry	m_objToSpawn;
	public bool				m_spawnOnStart;
	public float 			m_delayBeforeSpawn;
	public Transform		m_spawnPos;
	public float			m_delayTillNextSpawn = 2.0f;
	public SpawnStatus		m_spawnStatus = SpawnStatus.ON_MAIN_VEHICLE_ENTER;

	private void Start () 
	{
		if( m_spawnPos == null )
		{
			m_spawnPos = transform;
		}

		if( m_spawnOnStart == true )
		{
			ConstantlySpawnObject();
		}
	}

	public void ConstantlySpawnObject()
	{
		StartCoroutine(ProcessSpawnObject());
	}

	private IEnumerator ProcessSpawnObject()
	{
		if( m_spawnStatus == SpawnStatus.CONSTANTLY )
		{
			// The status is checked again at the start of each cycle, so switching away from
			// CONSTANTLY ends the loop. With delays of 0 and 2, an object appears every 2 seconds.
			while( m_spawnStatus == SpawnStatus.CONSTANTLY )
			{
				yield return new WaitForSeconds(m_delayBeforeSpawn);
				Spawn(false);
				yield return new WaitForSeconds(m_delayTillNextSpawn);
			}
		}
		
		yield return null;
	}

	public void Spawn( bool a_fromPickupPoint = true )
	{
		if( a_fromPickupPoint == true && m_spawnStatus == SpawnStatus.CONSTANTLY )
		{
			return;
		}

		if( m_objToSpawn != null && m_spawnPos != null )
		{
			ObjectIndustry o = Instantiate(m_objToSpawn, m_spawnPos.position, m_objToSpawn.transform.rotation) as ObjectIndustry;
			o.RandomRotate();
			o.RandomScale();
		}
	}
}
