/*
 * Group entry that, on Awake, creates one ListItemObject per prefab in m_objects under
 * GameController's container parent and sets each one's lock state from the prefab's pack.
 * Clicking its button hands the whole array of created entries to GameController.
 */
using UnityEngine;

public class ListItemContainer : ListItem 
{
	public ObjectBase[] m_objects;
	private ListItemObject[] m_listItemObjects;

	void Awake()
	{
		// Without GameController, m_listItemObjects stays null.
		if( GameController.Instance == null )
		{
			return;
		}

		m_listItemObjects = new ListItemObject[m_objects.Length];

		for( int i=0; i<m_objects.Length; i++ )
		{
			ListItemObject lio = Instantiate(GameController.Instance.m_listItemObjectPrefab) as ListItemObject;
			lio.transform.position = transform.position;
			lio.transform.parent = GameController.Instance.m_containerParent;
			lio.transform.localScale = Vector3.one;
			lio.m_prefabToSpawn = m_objects[i];
			lio.m_sprite.spriteName = m_objects[i].m_iconSpriteName;
			// Names are the index plus the object name, so the third object gets a name starting
			// "2.".
			lio.name = i + "." + m_objects[i].m_name;
			lio.m_label.text = m_objects[i].m_name;

			ObjectBase ob = m_objects[i];

			// Objects with no pack are unlocked. Pack objects are locked in the pack colour until
			// purchased, and are registered with PurchaseController either way.
			if( ob.m_packID == Purchasable.PackID.NONE )
			{
				lio.Unlock();
			}
			else
			if( PurchaseController.Instance != null )
			{
				if( PurchaseController.Instance.IsPurchased(ob.m_packID) == true )
				{
					lio.Unlock();
				}
				else
				{
					lio.Lock(PurchaseController.Instance.GetPackColor(ob.m_packID));
				}

				PurchaseController.Instance.RegisterObject(ob.m_packID, lio);
			}

			m_listItemObjects[i] = lio;
		}
	}

	private void Start ()
	{
		if( m_btn != null )
		{
			UIEventListener.Get(m_btn.gameObject).onClick += BtnOnClick;
		}
	}

	private void BtnOnClick(GameObject a_obj)
	{
		if( a_obj == m_btn.gameObject )
		{
			if( SoundManager.Instance != null )
			{
				SoundManager.Instance.PlayButtonSound();
			}
		
			AddItemToObjectsList();
		}
	}

	public void AddItemToObjectsList()
	{
		if( GameController.Instance != null )
		{
			GameController.Instance.AddItemsToObjectList(m_listItemObjects);
		}
	}

	public ObjectBase.ObjectID GetObjectID()
	{
		// The group's ID comes from its first object, or is NONE when the group has no objects.
		if( m_objects.Length > 0 )
		{
			return m_objects[0].m_objectID;
		}
	
		return ObjectBase.ObjectID.NONE;
	}

	public ListItemObject GetListItem( int a_index )
	{
		if( a_index < m_listItemObjects.Length )
		{
			return m_listItemObjects[a_index];
		}
	
		return null;
	}
}
