using UnityEngine;

/// <summary>
/// A car that a vehicle pulls (ObjectVehicle.m_childrenPrefabVehicles): its prefab, its distance
/// along the track, and an optional material that replaces the prefab's.
/// </summary>
[System.Serializable]
public class ObjectVehicleChild
{
	public ObjectVehicle m_childrenPrefabVehicle;
	public float m_childrenVehiclesSeparation = 4;
	public Material m_replaceMaterial;
}
