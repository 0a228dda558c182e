/*
 * Base for NGUI panels that fade with TweenAlpha: Awake hides panels that should not start visible
 * and sets the active state, Show activates and fades in, and Hide fades out, then optionally
 * deactivates after m_fadeOutSpeed seconds.
 */
using UnityEngine;
using System.Collections;

public class PanelBase : MonoBehaviour
{
	public UIPanel m_panel;
	public UISprite m_background;
	public bool m_startEnabled = false;
	public float m_fadeOutSpeed;
	public float m_fadeInSpeed = 0.5f;
	
	public virtual void Awake()
	{
		if (!m_panel && GetComponent<UIPanel>())
		{
			m_panel = GetComponent<UIPanel>();
		}
		
		if (m_startEnabled == false)
		{
			Hide(true);
		}
		
		gameObject.SetActive(m_startEnabled);
	}
	
	public virtual void Show()
	{
		gameObject.SetActive(true);
		
		if (m_background)
		{
			// With a background, the panel turns opaque at once while the background fades from 0
			// up to the global background opacity.
			TweenAlpha.Begin(m_panel.gameObject, 0f, 1f);
			TweenAlpha.Begin(m_background.gameObject, 0f, 0f);
			TweenAlpha.Begin(m_background.gameObject, m_fadeInSpeed, ConstantObj.Instance.m_globalBackgroundOpacity);
		}
		else if (m_panel)
		{
			TweenAlpha.Begin(m_panel.gameObject, m_fadeInSpeed, 1f);
		}
	}
	
	public virtual void Hide(bool a_disableObj = true)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		TweenAlpha.Begin(m_panel.gameObject, m_fadeOutSpeed, 0f);
		
		StartCoroutine(ProcessHide(a_disableObj));
	}

	IEnumerator ProcessHide(bool a_disableObj)
	{
		yield return new WaitForSeconds(m_fadeOutSpeed);
		if (a_disableObj)
		{
			gameObject.SetActive(false);
		}
	}
}
