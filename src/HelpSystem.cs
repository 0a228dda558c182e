/*
 * Shows context help in a single panel. Awake keeps the label text it starts with as the default
 * help, and Show either restores that default or copies the heading, text and sprite of the
 * HelpItem whose target matches the given object. Whether help is switched on is stored under the
 * "activate_help" key in EncryptedPlayerPrefs, while m_active only tracks the last Active call.
 */
using UnityEngine;

[System.Serializable]
public class HelpItem
{
	public GameObject m_itemToHelpWith;
	public string m_spriteName = string.Empty;
	public string m_heading = string.Empty;
	public string m_text = string.Empty;
}

public class HelpSystem : MonoBehaviour
{
	public static HelpSystem Instance { get; set; }

	public PanelBase m_panelHelp;
	public UILabel m_mainText;
	public UILabel m_mainHeading;
	public UISprite m_mainImage;

	/// <summary>
	/// Show searches these in order, so when two entries share a target only the first is used.
	/// </summary>
	public HelpItem[] m_itemsToHelpWith;
	
	private bool m_active= false;
	private HelpItem m_originalHelp = new HelpItem();

	public bool IsActive()
	{
		return m_active;
	}

	private void Awake ()
	{
		// A second copy destroys its whole GameObject, so only the first instance keeps the
		// captured default text.
		if( HelpSystem.Instance != null )
		{
			Destroy(gameObject);
			return;
		}

		HelpSystem.Instance = this;

		m_originalHelp.m_heading = m_mainHeading.text;
		m_originalHelp.m_text = m_mainText.text;
	}

	public void Active( bool a_value )
	{
		m_active = a_value;

		ActivateHelp(a_value);

		if( m_active == true )
		{
			Show();
		}
	}

	private void ActivateHelp(bool a_activate)
	{
		if(a_activate == true)
		{
			EncryptedPlayerPrefs.SetInt("activate_help", 1);
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("activate_help", 0);
		}
	}

	public bool IsHelpActivated()
	{
		// A missing key counts as 1, so help reads as on until Active(false) stores 0.
		int c = EncryptedPlayerPrefs.GetInt("activate_help", 1);
		
		if(c == 1)
		{
			return true;
		}
		
		return false;
	}

	public void Show( GameObject a_item = null )
	{
		if( a_item != null )
		{
			bool itemFound = false;

			for( int i=0; i<m_itemsToHelpWith.Length; i++ )
			{
				if( m_itemsToHelpWith[i].m_itemToHelpWith == a_item )
				{
					HelpItem item = m_itemsToHelpWith[i];

					if( m_mainText != null )
					{
						m_mainText.text = item.m_text;
					}
					
					if( m_mainHeading != null )
					{
						m_mainHeading.text = item.m_heading;
					}

					if( m_mainImage != null )
					{
						// An empty sprite name hides the image instead of leaving the previous
						// sprite visible.
						if( item.m_spriteName != string.Empty )
						{
							m_mainImage.gameObject.SetActive(true);
							m_mainImage.spriteName = item.m_spriteName;
						}
						else
						{
							m_mainImage.gameObject.SetActive(false);
						}
					}

					itemFound = true;	
					break;
				}
			}

			// With no entry for the object the panel is hidden rather than showing the previous
			// help.
			if( itemFound == false )
			{
				if( m_panelHelp != null )
				{
					m_panelHelp.Hide(true);
				}
			}
			else
			{
				if( m_panelHelp != null )
				{
					m_panelHelp.Show();
				}
			}
		}
		else
		{
			if( m_originalHelp != null )
			{
				m_mainHeading.text = m_originalHelp.m_heading;
				m_mainText.text = m_originalHelp.m_text;
				m_mainImage.gameObject.SetActive(false);
			}
		}
	}
}
