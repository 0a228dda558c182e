/*
 * Singleton that holds the world camera and a list of Player objects, with m_playerIndex selecting
 * the current one.
 */
using System.Collections;
using UnityEngine;

public class LevelData : MonoBehaviour {

	public static LevelData Instance { get; set; }

	public enum Level
	{
		WORLD_0,
	}
	
	public Camera m_worldCamera;
	public int m_playerIndex = 0;
	public ArrayList m_players = new ArrayList();
	
	private void Awake ()
	{
		if( Instance != null )
		{
			Destroy(this);
			return;
		}

		Instance = this;

		LoadPlayers();
	}

	private void Start ()
	{
		if( Instance != this )
		{
			return;
		}

		if( m_worldCamera == null )
		{
			m_worldCamera = Camera.main;
		}
	}

	private void LoadPlayers()
	{
		// A new Player is added only when the list is empty and ConstantObj.Instance exists.
		// Otherwise the list stays empty and GetCurrentPlayer returns null.
		if( m_players.Count <= 0 )
		{
			m_playerIndex = 0;

			Player player = new Player();
			
			if( ConstantObj.Instance != null )
			{
				m_players.Add(player);
			}
		}
	}

	public Player GetCurrentPlayer()
	{
		if( m_players.Count > m_playerIndex )
		{
			return (Player)m_players[m_playerIndex];
		}
		
		return null;
	}
}
