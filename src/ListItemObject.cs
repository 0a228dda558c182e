/*
 * List entry for one placeable prefab. Awake caches the button colours and finds an icon sprite.
 * Start links the prefab back to this entry, applies a server coin price, and shows or removes the
 * price label. A click places the object when unlocked, or opens the try panel and logs a stats
 * event when locked. Lock tints every button state with a pack colour, and Unlock restores the
 * cached colours.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemObject : ListItem 
{
	public ObjectBase 		m_prefabToSpawn;
	public Transform 		m_parent;
	public UISprite			m_prefabToSpawnIcon;
	/// <summary>
	/// Starts locked, and ListItemContainer calls Unlock or Lock right after creating the entry.
	/// </summary>
	public bool				m_isLocked = true;

	private Color			m_colorNormal = Color.white;
	private Color			m_colorHover = Color.white;
	private Color			m_colorPressed = Color.white;
	private Color			m_colorDisabled = Color.white;

	void Awake()
	{
		FindIcon();
		
		        // Captured here because Lock overwrites all four button colours, and Unlock copies
		        // these values back.
		        if( GetComponent<UIButton>() != null )
        {
            m_colorNormal = GetComponent<UIButton>().defaultColor;
            m_colorHover = GetComponent<UIButton>().hover;
            m_colorPressed = GetComponent<UIButton>().pressed;
            m_colorDisabled = GetComponent<UIButton>().disabledColor;
        }
	}

	public virtual void Start()
	{
		if( transform.parent != null && m_parent == null )
		{
			// Keeps the first parent so Reparent can later return the entry to it.
			m_parent = transform.parent;
		}
		
		if( m_btn != null )
		{
			UIEventListener.Get(m_btn.gameObject).onClick += BtnOnClick;
		}

		if( m_prefabToSpawn != null && ServerData.Instance != null )
		{
			int v = ServerData.Instance.GetCoinValueOnObject(m_prefabToSpawn.m_id);

			// A server value of -1 means no override, so the prefab keeps its own price.
			if( v != -1 )
			{
				m_prefabToSpawn.m_VCAmount = v;
			}
		}

		if( m_prefabToSpawn != null )
		{
			m_prefabToSpawn.m_listItem = this;
		}

		if( m_prefabToSpawn != null && m_labelVC != null )
		{
			if( m_prefabToSpawn.m_VCAmount > 0 )
			{
				// Formats with group separators, so 1234567 shows as 1,234,567 and 5 shows as 5.
				m_labelVC.text = string.Format("{0:###,###,##0}", m_prefabToSpawn.m_VCAmount );
			}
			else
			if( m_VCContainer != null )
			{
				// A price of zero or less removes the price display entirely.
				Destroy(m_VCContainer);
			}
		}
	}

	public virtual void BtnOnClick(GameObject a_obj)
	{
		if( a_obj == m_btn.gameObject )
		{
			if( SoundManager.Instance != null )
			{
				SoundManager.Instance.PlayButtonSound();
			}

			if( m_isLocked == false )
			{
				SetObjectToPlace();
			}
			else
			{
				// Locked taps do nothing unless PurchaseController exists.
				if( PurchaseController.Instance != null && m_prefabToSpawn != null )
				{
					if( GameController.Instance != null )
					{
						GameController.Instance.ShowTryObjectPanel(m_prefabToSpawn, this);
					}

					if( StatsController.Instance != null )
					{
						Dictionary<string, string> op = new Dictionary<string, string>();
						op.Add("Locked Object Tapped", m_prefabToSpawn.m_name);
						StatsController.Instance.LogEventWithParameters("Purchase", op);
					}
				}
			}
		}
	}

	public void SetObjectToPlace()
	{
		if( GameController.Instance != null && m_prefabToSpawn != null )
		{
			if( StatsController.Instance != null )
			{
				Dictionary<string, string> op = new Dictionary<string, string>();
				op.Add("Selected", m_prefabToSpawn.m_name);
				StatsController.Instance.LogEventWithParameters("Objects", op);
			}

			GameController.Instance.SetObjectToPlace(m_prefabToSpawn, this, false);
		}
	}

	public void Reparent(bool a_updatePosToParents = true)
	{
		if( m_parent != null )
		{
			transform.parent = m_parent;

			if( a_updatePosToParents == true )
			{
				transform.position = m_parent.position;
			}
		}
	}

	private void FindIcon()
	{
		for( int i=0; i<transform.childCount; i++ )
		{
			Transform child = transform.GetChild(i);

			if( child != null )
			{
				if( child.GetComponent<UISprite>() != null )
				{
					// Each child with a UISprite overwrites the previous one, so the last such
					// child becomes the icon.
					m_prefabToSpawnIcon = child.GetComponent<UISprite>();
				}
			}
		}
	}

	public void Unlock()
	{
		m_isLocked = false;

		if( GetComponent<UISprite>() != null )
		{
			GetComponent<UISprite>().color = m_colorNormal;
		}

		if( GetComponent<UIButton>() != null )
		{
			GetComponent<UIButton>().defaultColor = m_colorNormal;
			GetComponent<UIButton>().hover = m_colorHover;
			GetComponent<UIButton>().pressed = m_colorPressed;
			GetComponent<UIButton>().disabledColor = m_colorDisabled;
		}

		if( m_VCContainer != null )
		{
			// Unlocked entries show no coin price, so the price container is removed.
			Destroy(m_VCContainer);
		}
	}

	public void Lock( Color a_packColor )
	{
		m_isLocked = true;

		if( GetComponent<UISprite>() != null )
		{
			GetComponent<UISprite>().color = a_packColor;
		}

		if( GetComponent<UIButton>() != null )
		{
			GetComponent<UIButton>().defaultColor = a_packColor;
			GetComponent<UIButton>().hover = a_packColor;
			GetComponent<UIButton>().pressed = a_packColor;
			GetComponent<UIButton>().disabledColor = a_packColor;
		}
	}
}
