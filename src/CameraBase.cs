using UnityEngine;

public class CameraBase : MonoBehaviour
{
	private Vector3 m_originalPos = Vector3.zero;
	private Vector3 m_originalStartPos = Vector3.zero;
	
	public bool m_onStartEnabled = false;

	public bool m_repositionPosX = true;
	public bool m_repositionPosY = true;
	public bool m_repositionPosZ = true;

	public bool m_followTarget = false;
	public Transform m_target;
	public float m_offsetBehind = 0;
	public Vector3 m_targetOffset = Vector3.zero;

	private TBDragViewEdit	m_tBDragViewEdit;

	// Use this for initialization
	public virtual void Awake ()
	{
		//grab the drag view component on this camera if there is one
		if(gameObject.GetComponent<TBDragViewEdit>())
		{
			m_tBDragViewEdit = gameObject.GetComponent<TBDragViewEdit>();
		}
	}
	
	// Use this for initialization
	public virtual void Start ()
	{

		//store original pos
		m_originalStartPos = transform.position;
		m_originalPos = transform.position;
	
		// The camera stays hidden after start unless m_onStartEnabled is set, and its position is
		// stored first so relative moves have a base.
		gameObject.SetActive(m_onStartEnabled);
	}

	public virtual void Hide()
	{
		//store original pos
		m_originalPos = transform.position;

		gameObject.SetActive(false);
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);

		//store original pos
		m_originalPos = transform.position;
	}

	public virtual void RePosition(Vector3 a_pos, bool a_absolute = true)
	{
		Vector3 newpos = Vector3.zero;
		if(a_absolute)
		{
			newpos = a_pos;
		}
		else
		{
			// A relative move is added to the last stored position, not the current one, so
			// repeated calls do not add up.
			newpos = m_originalPos + a_pos;
		}

		// Axes whose flag is off keep the current position.
		Vector3 finalPos =  transform.position;

		//set which position is changed - if all change then set as is
		if(m_repositionPosX)
		{
			finalPos.x = newpos.x;
		}
		if(m_repositionPosY)
		{
			finalPos.y = newpos.y;
		}
		if(m_repositionPosZ)
		{
			finalPos.z = newpos.z;
		}

		transform.position = finalPos;
	}

	// Update is called once per frame
	void Update ()
	{
		if(m_followTarget && m_target && m_target.GetComponent<ObjectVehicle>())
		{
			ObjectVehicle vehicle = m_target.GetComponent<ObjectVehicle>();
			// The offset runs along the vehicle's forward direction, so a negative m_offsetBehind
			// places the camera behind it; m_targetOffset is added in world space.
			RePosition(m_target.position + vehicle.transform.forward.normalized * m_offsetBehind + m_targetOffset, true);
		}
	}
}
