using UnityEngine;

/// <summary>
/// A sub menu that opens and closes over the panel it belongs to; it starts closed unless
/// m_startShown is set.
/// </summary>
public class UISubMenu : MonoBehaviour
{
	public bool m_startShown = false;

	public virtual void Awake()
	{
		gameObject.SetActive(m_startShown);
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsShowing()
	{
		return gameObject.activeSelf;
	}
}
