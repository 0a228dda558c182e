using UnityEngine;

/// <summary>
/// Punches this object's local position (a pointing finger): a wobble of m_punchAmount that fades
/// over m_time, then a pause of m_delayBetween, repeated while the object is active.
/// </summary>
public class ObjPunchPosition : MonoBehaviour
{
	public Vector3 m_punchAmount = new Vector3(0.0f, 10.0f, 0.0f);
	public float m_time = 1.0f;
	public float m_delayBetween = 0.5f;
	private Vector3 m_startPos = Vector3.zero;
	private float m_timer = 0;
	private bool m_started = false;

	void Start()
	{
		m_startPos = transform.localPosition;
		m_started = true;
	}

	void OnEnable()
	{
		m_timer = 0;
	}

	void Update()
	{
		m_timer = (m_timer + Time.deltaTime) % (m_time + m_delayBetween);

		float k = 0;

		if (m_timer < m_time)
		{
			float t = m_timer / m_time;
			k = (float)System.Math.Sin(t * System.Math.PI * 2.0) * (1.0f - t);
		}

		transform.localPosition = m_startPos + m_punchAmount * k;
	}

	void OnDisable()
	{
		if (m_started)
		{
			transform.localPosition = m_startPos;
		}
	}
}
