/*
 * On start, optionally plays a randomly picked clip from m_animations on the legacy Animation
 * component; an empty list or a missing component plays nothing.
 */
using UnityEngine;

public class AnimationOldBase : MonoBehaviour
{
	public bool m_playRandomAnimationOnStart;
	public string[] m_animations;

	void Start()
	{
		if(m_playRandomAnimationOnStart)
		{
			PlayRandomAnimation();
		}
	}

	void PlayRandomAnimation()
	{
		if(m_animations.Length <= 0)
		{
			return ;
		}

		int randomAnim = Random.Range(0,m_animations.Length);
		if(GetComponent<Animation>())
		{
			GetComponent<Animation>().Play(m_animations[randomAnim]);
		}
	}
}
