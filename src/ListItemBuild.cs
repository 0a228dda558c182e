/*
 * List entry for one saved build. The first button selects and displays the build, and the second
 * opens a delete confirmation. SetupAsOnline and SetupAsOnlineLocal switch the icon to the online
 * sprite and show the vote count.
 */
using UnityEngine;

public class ListItemBuild : ListItem 
{
	public Build 			m_build;
	public Transform		m_starContainer;
	public UILabel			m_labelStars;
	public string			m_localSpriteName = string.Empty;
	public string			m_onlineSpriteName = string.Empty;
	/// <summary>
	/// Vote counts above this show as "99+": 150 votes gives "99+", 42 gives "42".
	/// </summary>
	private int				m_votesMax = 99;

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

		if( m_starContainer != null )
		{
			// Stars stay hidden until one of the online setup methods turns them back on.
			m_starContainer.gameObject.SetActive(false);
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
				ConstantObj.Instance.SetCurrentBuild(m_build);
			}

			if( MainMenu.Instance != null )
			{
				MainMenu.Instance.DisplayBuild(m_build);
			}
		}
		else
		if( a_obj == m_btn2.gameObject ) // did we click the delete button?
		{
			if( PanelMainMenuCheck.Instance != null )
			{
				// Passes this entry along with the build, so the panel receives the row as well as
				// the build.
				PanelMainMenuCheck.Instance.Show(PanelMainMenuCheck.Status.DELETE_BUILD, null, m_build, null, this);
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

	public void SetupAsOnline()
	{
		if( m_sprite != null )
		{
			m_sprite.spriteName = m_onlineSpriteName;
		}

		// With no local save there is nothing to delete, so the delete button is unsubscribed and
		// destroyed.
		if( ConstantObj.Instance.CheckBuildSaveExists(m_build) == false )
		{
			if( m_btn2 != null )
			{
				UIEventListener.Get(m_btn2.gameObject).onClick -= OnClickBtn;
				Destroy(m_btn2.gameObject);
			}
		}

		if( m_starContainer != null )
		{
			m_starContainer.gameObject.SetActive(true);
		}

		string v = m_build.GetVotes().ToString();

		if( m_build.GetVotes() > m_votesMax )
		{
			v = m_votesMax + "+";
		}

		if( m_labelStars != null )
		{
			m_labelStars.text = v;
		}
	}

	public void SetupAsOnlineLocal()
	{
		if( m_sprite != null )
		{
			m_sprite.spriteName = m_onlineSpriteName;
		}

		if( m_starContainer != null )
		{
			m_starContainer.gameObject.SetActive(true);
		}

		string v = m_build.GetVotes().ToString();
		
		if( m_build.GetVotes() > m_votesMax )
		{
			v = m_votesMax + "+";
		}
		
		if( m_labelStars != null && m_build != null )
		{
			m_labelStars.text = v;
		}
	}
}
