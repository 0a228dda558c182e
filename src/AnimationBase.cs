/*
 * Plays Animator states on this object, picked at random from a still list or a move list,
 * optionally after a random delay. Awake falls back to an Animator on the same object. Start stops
 * playback, then launches at most one sequence, with still taking priority over move.
 * PlayStillAnimation and PlayMoveAnimation start the same coroutines from outside.
 */
using UnityEngine;
using System.Collections;

public class AnimationBase : MonoBehaviour
{
	public bool m_playStillAnimOnStart;
	public bool m_playMoveAnimOnStart;

	public float m_minStillAnimDelay;
	public float m_maxStillAnimDelay;
	public float m_minMoveAnimDelay;
	public float m_maxMoveAnimDelay;

	public Animator m_animator;
	public string[]	m_animStillStates;
	public string[]	m_animMoveStates;

	public int m_animStillStateIndexToPlay = -1;
	public int m_animMoveStateIndexToPlay = -1;

	public bool m_onAnimChangeResetToOrigin;
	
	void Awake()
	{
		if(!m_animator && gameObject.GetComponent<Animator>())
		{
			m_animator = gameObject.GetComponent<Animator>();
		}
	}

	void Start()
	{
		if(m_animator)
		{
			m_animator.StopPlayback();
		}
		
		if(m_playStillAnimOnStart)
		{
			StartCoroutine(ProcessStillAnimation(true));
			return;
		}
		else if(m_playMoveAnimOnStart)
		{
			StartCoroutine(ProcessMoveAnimation(true));
		}

	}

	///////////////////// STILL ANIMATIONS //////////////////////////////////

	public void PlayStillAnimation(bool a_playInstant = false)
	{
		StartCoroutine(ProcessStillAnimation(a_playInstant));
	}
	
	IEnumerator ProcessStillAnimation(bool a_playInstant = false)
	{
		//wait random delay
		if(!a_playInstant)
		{
			// Float Random.Range includes both ends, so a min of 1 and a max of 3 waits anywhere
			// from 1 to 3 seconds.
			yield return new WaitForSeconds(Random.Range(m_minStillAnimDelay,m_maxStillAnimDelay));
		}
		
		if(m_animator && m_animStillStates.Length > 0)
		{
			// -1 means no state has been fixed yet. The random pick is written back, so later
			// plays reuse it instead of rerolling. The int Random.Range excludes its top, so 3
			// states gives 0, 1 or 2.
			if(m_animStillStateIndexToPlay == -1)
			{
				m_animStillStateIndexToPlay = Random.Range(0,m_animStillStates.Length);
			}

			//if new anim so reset position so all animations get same result
			if(m_onAnimChangeResetToOrigin && transform.parent)
			{
				transform.position = transform.parent.position;
			}
	
			m_animator.Play(m_animStillStates[m_animStillStateIndexToPlay]);
		}

		yield return null;
	}

	///////////////////// MOVE ANIMATIONS //////////////////////////////////
	
	public void PlayMoveAnimation(bool a_playInstant = false)
	{
		StartCoroutine(ProcessMoveAnimation(a_playInstant));
	}
	
	IEnumerator ProcessMoveAnimation(bool a_playInstant = false)
	{
		//wait random delay
		if(!a_playInstant)
		{
			yield return new WaitForSeconds(Random.Range(m_minMoveAnimDelay,m_maxMoveAnimDelay));
		}
		
		if(m_animator && m_animMoveStates.Length > 0)
		{
			// Same as the still case: the first random pick is stored and reused by every later
			// move play.
			if(m_animMoveStateIndexToPlay == -1)
			{
				m_animMoveStateIndexToPlay = Random.Range(0,m_animMoveStates.Length);
			}
			
			//if new anim so reset position so all animations get same result
			if(m_onAnimChangeResetToOrigin && transform.parent)
			{
				transform.position = transform.parent.position;
			}
			
			m_animator.Play(m_animMoveStates[m_animMoveStateIndexToPlay]);
		}
		
		yield return null;
	}
}
