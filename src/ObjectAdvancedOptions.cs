/*
 * Keeps a single instance of this sub-menu by destroying later copies in Awake, and switches it
 * between shown and hidden on request.
 */
using UnityEngine;

public class ObjectAdvancedOptions : UISubMenu
{
	public static ObjectAdvancedOptions Instance { get; set; }

	public override void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		base.Awake();
	}
	
	public override void Show()
	{
		base.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
	public void ToggleDisplay()
	{
		if (IsShowing())
			Hide();
		else
			Show();
	}
}
