/*
 * Acts as one snap point on an object: when its trigger touches another snap point, and the other
 * point's root object has the same ID (or either ID is ALL), it asks its own parent to snap the
 * two together. Snapping is only attempted while its parent is the selected object. A connection
 * is stored on both snap points, and each change recolours them with the connected or unconnected
 * material from GameController.
 */
using UnityEngine;
using System.Collections;

public class ObjectSnapChild : MonoBehaviour {

	public ObjectSnap m_snapParent;
	public Vector3 m_dirFromParent = Vector3.zero;

	public ObjectSnapChild m_attachedToChild;

	// Use this for initialization
	void Start () {
		StartCoroutine(ProcessStartDelay());
	}

	private IEnumerator ProcessStartDelay () {
		// Waits 0.05 seconds; AutoSetMaterial does nothing until GameController.Instance exists.
		yield return new WaitForSeconds (0.05f);
		AutoSetMaterial ();
	}
	
	void OnTriggerEnter (Collider a_obj){
		FindConnection(a_obj);
	}

	// Attempt to find and connect to another object
	// This is the main logic of object snap; make any modifications/additions here
	void FindConnection (Collider a_obj){
		// Both points must be free, the other point's parent must not be processing, and both root
		// objects must exist.
		if (!m_attachedToChild && m_snapParent && m_snapParent.IsSelectedObj()
		    && a_obj.GetComponent<ObjectSnapChild>()
		    && a_obj.GetComponent<ObjectSnapChild>().m_snapParent
		    && !a_obj.GetComponent<ObjectSnapChild>().m_snapParent.IsProcessing()
		    && !a_obj.GetComponent<ObjectSnapChild>().m_attachedToChild 
		    && m_snapParent.m_rootObj 
		    && a_obj.GetComponent<ObjectSnapChild>().m_snapParent.m_rootObj
		    && (m_snapParent.m_rootObj.m_objectID == a_obj.GetComponent<ObjectSnapChild>().m_snapParent.m_rootObj.m_objectID
		    || m_snapParent.m_rootObj.m_objectID == ObjectBase.ObjectID.ALL
		    || a_obj.GetComponent<ObjectSnapChild>().m_snapParent.m_rootObj.m_objectID == ObjectBase.ObjectID.ALL)) {

			// Object matches, attempt to link to its snap
			m_dirFromParent = m_snapParent.transform.position - transform.position;
			// The recorded offset points from this snap point to its parent's centre.
			m_snapParent.SnapToObject(this, a_obj.GetComponent<ObjectSnapChild>());
		}
	}

	public void Show () {
		gameObject.SetActive (true);
	}
	public void Hide () {
		gameObject.SetActive (false);
	}

	public void SetMaterial (Material a_mat) {
		if (renderer){
			renderer.material = a_mat;
		}
	}
	public void ClearConnection (bool a_clearAttachedValues=true){
		if (m_attachedToChild && a_clearAttachedValues){
			// With false, the partner keeps its link back to this point.
			m_attachedToChild.m_attachedToChild = null;
			m_attachedToChild.AutoSetMaterial();
		}
		m_attachedToChild = null;
		AutoSetMaterial ();
	}

	public void Connect (ObjectSnapChild a_snapChild) {
		if (a_snapChild && a_snapChild.m_snapParent) {
			m_attachedToChild = a_snapChild;
			// The link is mutual, so each side can clear the other later.
			m_attachedToChild.m_attachedToChild = this;

			m_attachedToChild.AutoSetMaterial();

			AutoSetMaterial ();
		}
	}

	public void AutoSetMaterial () {
		if (!GameController.Instance) {
			return;
		}
		Material mat = GameController.Instance.m_snapChildMaterial;
		
		// An attached point gets the connected material; if the chosen material is null, the
		// renderer is left as it was.
		if (m_attachedToChild) {
			mat = GameController.Instance.m_snapChildConnectedMaterial;
		}
		if (mat) {
			SetMaterial (mat);
		}
	}
}
