using UnityEngine;
using System.Collections;

/// <summary>
/// Road snapping. Sits on a road (at its root's origin) with its snap points (ObjectSnapChild,
/// trigger colliders). While the road is selected, a point touching a free point of another road
/// links the two and moves the road so the points meet (ObjectBase.Move reads the pair). Linked
/// points also form the path that traversing objects follow. Moving a selected road away breaks its
/// links.
/// </summary>
public class ObjectSnap : MonoBehaviour
{
	public ObjectBase m_rootObj;
	public ObjectSnapChild[] m_snapObjects;
	public float m_breakDistance = 0.5f;

	private bool m_findingASnap = false;
	private bool m_processing = false;
	private ObjectSnapChild m_snapTo = null;
	private ObjectSnapChild m_snapFrom = null;

	void Start()
	{
		// The root is the nearest ObjectBase up the hierarchy; it learns its snap object here.
		for (Transform t = transform; !m_rootObj && t; t = t.parent)
		{
			m_rootObj = t.GetComponent<ObjectBase>();
		}

		if (m_rootObj && !m_rootObj.GetSnapObj())
		{
			m_rootObj.SetSnapObj(this);
		}

		for (int i = 0; i < m_snapObjects.Length; i++)
		{
			m_snapObjects[i].m_snapParent = this;
		}
	}

	/// <summary>
	/// While the road is selected, a point moved further than m_breakDistance from its partner
	/// loses the link on both sides.
	/// </summary>
	void Update()
	{
		if (!m_findingASnap)
		{
			return;
		}

		for (int i = 0; i < m_snapObjects.Length; i++)
		{
			ObjectSnapChild child = m_snapObjects[i];

			if (child && child.m_attachedToChild
				&& (child.transform.position - child.m_attachedToChild.transform.position).magnitude > m_breakDistance)
			{
				child.ClearConnection();
			}
		}
	}

	public ObjectSnapChild GetSnapToObject()
	{
		return m_snapTo;
	}

	public ObjectSnapChild GetSnapFromObject()
	{
		return m_snapFrom;
	}

	public bool IsSelectedObj()
	{
		return m_findingASnap;
	}

	public bool IsProcessing()
	{
		return m_processing;
	}

	/// <summary>
	/// Links a_from (a point of this road) to a_to (a point of another road) and moves the road
	/// onto it; the move clears the selection, which ends the finding.
	/// </summary>
	public void SnapToObject(ObjectSnapChild a_from, ObjectSnapChild a_to)
	{
		if (m_processing || !m_findingASnap)
		{
			return;
		}

		m_processing = true;
		m_snapFrom = a_from;
		m_snapTo = a_to;
		a_from.Connect(a_to);

		if (m_rootObj)
		{
			m_rootObj.TrySnap();
		}

		DisableFindingASnap();
	}

	/// <summary>
	/// Starts looking for snaps after a_delay seconds, so a road just selected where it lies keeps
	/// its links.
	/// </summary>
	public void EnableFindingASnap(float a_delay)
	{
		StopAllCoroutines();
		m_snapTo = null;
		m_snapFrom = null;
		StartCoroutine(ProcessEnableFindingASnap(a_delay));
	}

	private IEnumerator ProcessEnableFindingASnap(float a_delay)
	{
		yield return new WaitForSeconds(a_delay);

		m_findingASnap = true;
	}

	public void DisableFindingASnap()
	{
		StopAllCoroutines();
		m_findingASnap = false;
		m_processing = false;
		m_snapTo = null;
		m_snapFrom = null;
	}

	/// <summary>
	/// Drops every link of this road (it is being removed).
	/// </summary>
	public void ClearAll()
	{
		DisableFindingASnap();

		for (int i = 0; i < m_snapObjects.Length; i++)
		{
			if (m_snapObjects[i])
			{
				m_snapObjects[i].ClearConnection();
			}
		}
	}
}
