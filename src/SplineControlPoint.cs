using UnityEngine;

/// <summary>
/// The handle shown on a track control point (GameController.m_splineControlPointPrefab); the
/// spline places one as a child of each control point and shows or hides it.
/// </summary>
public class SplineControlPoint : MonoBehaviour
{
}
