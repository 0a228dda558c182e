/*
 * Save and load buttons for LevelSerializer. Start fills the popup list with the current player's
 * saved game names. Saving adds a new entry to both the serializer and the list, and loading
 * matches the popup selection against saved names.
 */
using UnityEngine;

public class LoadSaveManager : MonoBehaviour 
{
	public UIButton m_saveBtn;
	public UIButton m_loadBtn;
	public UIPopupList m_saveGameList;

	void Start () 
	{
		if( m_saveBtn != null )
		{
			UIEventListener.Get(m_saveBtn.gameObject).onClick += OnClick;
		}

		if( m_loadBtn != null )
		{
			UIEventListener.Get(m_loadBtn.gameObject).onClick += OnClick;
		}

		if( m_saveGameList != null && LevelSerializer.SavedGames.Count > 0 )
		{
			foreach( LevelSerializer.SaveEntry saveGame in LevelSerializer.SavedGames[LevelSerializer.PlayerName] )
			{
				m_saveGameList.items.Add(saveGame.Name);
			}
		}
	}

	private void AddSaveGameToList( string a_saveGameName )
	{
		if( m_saveGameList != null )
		{
			m_saveGameList.items.Add(a_saveGameName);
		}
	}

	private void OnClick(GameObject a_gameObject)
	{
		if( m_saveBtn != null && a_gameObject == m_saveBtn.gameObject )
		{
			// Names each save with the current local time down to ten-millionths of a second.
			string saveGameName = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
			LevelSerializer.SaveGame(saveGameName);
			AddSaveGameToList(saveGameName);
		}
		else
		if( a_gameObject == m_loadBtn.gameObject )
		{
			if( LevelSerializer.SavedGames.Count > 0 )
			{
				foreach( LevelSerializer.SaveEntry saveGame in LevelSerializer.SavedGames[LevelSerializer.PlayerName] )
				{
					// Every entry whose name equals the selection is loaded.
					if( m_saveGameList.selection == saveGame.Name )
					{
						saveGame.Load();
					}
				}
			}
		}
	}
}
