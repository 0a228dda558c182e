/*
 * Shakes this object's rotation with iTween, either at Start, after a delay counted in Update, or
 * when EnableiTween is called. The iTween completion callback, PathingEnded, issues the same shake
 * again while m_loopForever is set, so looping depends on that flag. Update also removes a
 * BoxCollider once, if m_removeButtonCollision asks for it.
 */
using UnityEngine;

public class ObjShakeRotation : MonoBehaviour
{
	public Vector3 m_shakeRotation = new Vector3(0.0f, 0.0f, 0.0f);
	public float m_time = 2;
	/// <summary>
	/// Cleared only after a BoxCollider has been found and destroyed, so Update keeps checking
	/// every frame until one exists.
	/// </summary>
	bool m_lateInit = true;
	public bool m_removeButtonCollision;
	
	public float m_delayBetween;
	
	public string m_loopOption = "loop";
	
	public bool m_loopOnStart;
	public bool m_loopForever;
	
	public bool m_delayStart;
	public float m_delayStartTimerMax;
	float  m_delayStartTimer;
	
	void Start()
	{
		if(!m_delayStart)
		{
			StartSequence();
		}
	}
	
	
	/// <summary>
	/// Used by both Start and the delayed path in Update, and does nothing unless m_loopOnStart is
	/// set.
	/// </summary>
	void StartSequence()
	{
		if(m_loopOnStart)
		{
			iTween.ShakeRotation(this.gameObject, iTween.Hash("name", "shakeRotation", "amount", m_shakeRotation, "time", m_time, "delay", m_delayBetween, "looptype", m_loopOption, "oncomplete", "PathingEnded"));
		}
	}
	
	
	void Update()
	{
		if(m_lateInit)
		{
			if(m_removeButtonCollision)
			{
				if(GetComponent<BoxCollider>())
				{
					Destroy(GetComponent<BoxCollider>());
					m_lateInit = false;
				}
			}
		}

		if(m_delayStart)
		{
			m_delayStartTimer += Time.deltaTime;
			if(m_delayStartTimer > m_delayStartTimerMax)
			{
				StartSequence();
				// Clearing the flag stops the timer, so the delayed start runs only once.
				m_delayStart = false;
			}
		}
	}
	
	
	/// <summary>
	/// iTween calls this by its "oncomplete" name, and issuing the tween again keeps the shake
	/// going.
	/// </summary>
	void PathingEnded()
	{
		if(m_loopForever)
		{
			iTween.ShakeRotation(this.gameObject, iTween.Hash("name", "shakeRotation", "amount", m_shakeRotation, "time", m_time, "delay", m_delayBetween, "looptype", m_loopOption, "oncomplete", "PathingEnded"));
		}
	}
	
	public void SetDisabled(bool a_disabled, bool a_shakeRotation = false)
	{
		if(a_shakeRotation)
		{
			// A plain shake with no name, delay or callback, so it does not chain into
			// PathingEnded.
			iTween.ShakeRotation(this.gameObject, m_shakeRotation, m_time);
		}
	}
	
	public void EnableiTween(bool a_loopForever)
	{
		m_loopForever = a_loopForever;
		iTween.ShakeRotation(this.gameObject, iTween.Hash("name", "shakeRotation", "amount", m_shakeRotation, "time", m_time, "delay", m_delayBetween, "looptype", m_loopOption, "oncomplete", "PathingEnded"));
	}
	
	public void DisableiTween()
	{
		// Stops every iTween on this object, not just the shake.
		iTween.Stop(this.gameObject);
	}
}
