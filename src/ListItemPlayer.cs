/*
 * List entry for one Player. The first button makes it the current player in ConstantObj and
 * switches the main menu to its BUILD status. The second opens a delete confirmation that receives
 * the player and this entry.
 */
using UnityEngine;

public class ListItemPlayer : ListItem 
{
	public Player m_player;

	void Awake()
	{
		if( m_btn != null )
		{
			UIEventListener.Get(m_btn.gameObject).onClick += OnClickBtn;
		}

		if( m_btn2 != null )
		{
			UIEventListener.Get(m_btn2.gameObject).onClick += OnClickBtn;
		}
	}

	private void OnClickBtn(GameObject a_obj)
	{
		if( SoundManager.Instance != null )
		{
			SoundManager.Instance.PlayButtonSound();
		}

		if( a_obj == m_btn.gameObject ) // did we click the play button?
		{
			if( ConstantObj.Instance != null )
			{
				// The menu only changes when ConstantObj exists, so the player is set before the
				// switch.
				ConstantObj.Instance.SetCurrentPlayer(m_player);

				if( MainMenu.Instance != null )
				{
					MainMenu.Instance.ChangeMenuStatus(MainMenu.MenuStatus.BUILD);
				}
			}
		}
		else
		if( a_obj == m_btn2.gameObject ) // did we click the delete button?
		{
			if( PanelMainMenuCheck.Instance != null )
			{
				PanelMainMenuCheck.Instance.Show(PanelMainMenuCheck.Status.DELETE_PLAYER, m_player, null, this, null);
			}
		}
	}
	
	public void Kill()
	{
		Destroy(this.gameObject);
	}
	
	private void OnDestroy()
	{
		if( m_btn != null )
		{
			UIEventListener.Get(m_btn.gameObject).onClick -= OnClickBtn;
		}
	}
}
