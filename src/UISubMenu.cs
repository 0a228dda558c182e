using UnityEngine;

/// <summary>
/// A sub menu that opens and closes over the panel it belongs to; it starts closed.
/// </summary>
public class UISubMenu : MonoBehaviour
{
	public virtual void Awake()
	{
		gameObject.SetActive(false);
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
