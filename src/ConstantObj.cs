using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's persistent state, kept across scenes: players and towns (in PlayerPrefs), town save
/// files, coins, scene changes and the talk with the game server.
/// </summary>
public class ConstantObj : MonoBehaviour
{
	public bool m_debug = false;
	public float m_currentContentVersion = 1.0f;
	public float m_globalBackgroundOpacity = 0.75f;
	public int m_voteToIncBy = 1;
	public bool m_autoSaveOnStart = true;
	public string m_defaultPlayerName = "Player";

	// Server (set by the start from its setting)
	public string m_appScripts = string.Empty;
	public string m_appLayouts = string.Empty;

	// Files under Application.persistentDataPath
	public string m_buildFolder = "builds";
	public string m_onlineFolder = "online";
	public string m_screenshotsFolder = "screenshots";
	public string m_buildExt = ".twb";
	public string m_localCacheExt = ".json";

	// Scenes
	public string m_menuSceneName = "MainMenu";
	public string m_loadingSceneName = "Loading";
	public string m_gameSceneName = "Game";

	private Player m_currentPlayer;
	private Build m_currentBuild;
	private int m_brandNewPlayerID = -1;
	private bool m_layoutNew;
	private bool m_loadFromFile;
	private bool m_loadFromFileIsOnline;
	private bool m_disableBetaBuilds;
	private string m_nextSceneName;

	public static ConstantObj Instance { get; set; }

	public static string MenuSceneName
	{
		get { return Instance ? Instance.m_menuSceneName : "MainMenu"; }
	}

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
		m_nextSceneName = m_gameSceneName;

		// The first start's downloads write town files and screenshots straight into these folders.
		GetBuildFolder(true);
		Directory.CreateDirectory(Application.persistentDataPath + "/" + m_screenshotsFolder);
	}

	public void DebugPrint(string a_msg)
	{
		if(m_debug)
		{
			Debug.Log(a_msg);
		}
	}

	#region GENERAL
	public string GetUserID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public bool IsConnectedToInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool GetAutoSaveOnStart(){return m_autoSaveOnStart;}

	public bool GetDisableBetaBuilds(){return m_disableBetaBuilds;}

	public void SetDisableBetaBuilds(bool a_disable){m_disableBetaBuilds = a_disable;}

	/// <summary>
	/// No push notification service exists here, so there is nothing to fetch.
	/// </summary>
	public void GetAllNotifications()
	{
		DebugPrint("GetAllNotifications: no push notification service");
	}

	/// <summary>
	/// Puts an existing object under a parent as NGUI's AddChild does: local transform reset and
	/// the parent's layer.
	/// </summary>
	public void AddChild(GameObject a_parent, GameObject a_child)
	{
		if(!a_parent || !a_child)
		{
			return;
		}
		Transform t = a_child.transform;
		t.parent = a_parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		a_child.layer = a_parent.layer;
	}
	#endregion

	#region CURRENCY
	public int GetCurrency()
	{
		return EncryptedPlayerPrefs.GetInt("Currency");
	}

	public bool CanPurchase(int a_amount)
	{
		return GetCurrency() >= a_amount;
	}

	public void RemoveCurrency(int a_amount)
	{
		EncryptedPlayerPrefs.SetInt("Currency", Mathf.Max(0, GetCurrency() - a_amount));
		UpdateCurrencyLabels();
	}

	public void AddCurrency(int a_amount)
	{
		EncryptedPlayerPrefs.SetInt("Currency", GetCurrency() + a_amount);
		UpdateCurrencyLabels();
	}

	public void UpdateCurrencyLabels()
	{
		if(MainMenu.Instance)
		{
			MainMenu.Instance.UpdateCurrency();
		}
		if(GameController.Instance)
		{
			GameController.Instance.UpdateCurrency();
		}
	}
	#endregion

	#region PLAYERS
	public int GetPlayerIndexCount(){return PlayerPrefs.GetInt("PlayerCount", 0);}

	public int GetNextPlayerID(){return GetPlayerIndexCount();}

	public bool IsPlayerHidden(int a_playerID)
	{
		return PlayerPrefs.GetInt("Player" + a_playerID + "_Hidden", 0) == 1;
	}

	public void SavePlayerAttributes(Player a_player)
	{
		int id = a_player.GetID();
		if(id >= GetPlayerIndexCount())
		{
			// a player made during this run is brand new until the next run
			m_brandNewPlayerID = id;
			PlayerPrefs.SetInt("PlayerCount", id + 1);
		}
		PlayerPrefs.SetString("Player" + id + "_Name", a_player.GetName());
		PlayerPrefs.SetInt("Player" + id + "_Hidden", 0);
	}

	public void LoadPlayerAttributes(Player a_player)
	{
		a_player.SetName(PlayerPrefs.GetString("Player" + a_player.GetID() + "_Name", m_defaultPlayerName));
	}

	/// <summary>
	/// Makes the stored current player current again (or the newest one not deleted); makes a
	/// first player when there is none.
	/// </summary>
	public void CreatePlayer()
	{
		int current = PlayerPrefs.GetInt("CurrentPlayer", -1);
		if(current < 0 || current >= GetPlayerIndexCount() || IsPlayerHidden(current))
		{
			current = -1;
			for(int i = GetPlayerIndexCount() - 1; i >= 0 && current < 0; i--)
			{
				if(!IsPlayerHidden(i))
				{
					current = i;
				}
			}
		}

		Player player = new Player();
		if(current >= 0)
		{
			player.SetID(current);
			LoadPlayerAttributes(player);
		}
		else
		{
			player.SetID(GetNextPlayerID());
			player.SetName(m_defaultPlayerName);
			SavePlayerAttributes(player);
		}
		SetCurrentPlayer(player);
	}

	public void SetCurrentPlayer(Player a_player)
	{
		m_currentPlayer = a_player;
		if(a_player != null)
		{
			PlayerPrefs.SetInt("CurrentPlayer", a_player.GetID());
		}
	}

	public Player GetCurrentPlayer()
	{
		if(m_currentPlayer == null)
		{
			CreatePlayer();
		}
		return m_currentPlayer;
	}

	public bool IsPlayerBrandNew()
	{
		return m_currentPlayer != null && m_currentPlayer.GetID() == m_brandNewPlayerID;
	}

	/// <summary>
	/// Hides the player and deletes its towns; another player becomes current if it was.
	/// </summary>
	public void DeletePlayer(Player a_player)
	{
		if(a_player == null)
		{
			return;
		}
		int id = a_player.GetID();
		PlayerPrefs.SetInt("Player" + id + "_Hidden", 1);
		for(int i = 0; i < GetBuildIndexCount(a_player); i++)
		{
			if(!IsBuildHidden(id, i))
			{
				Build build = new Build();
				build.SetBuildStatus(Build.BuildStatus.LOCAL);
				build.SetID(i);
				DeleteBuild(build, a_player, false);
			}
		}
		if(m_currentPlayer == null || m_currentPlayer.GetID() == id)
		{
			m_currentPlayer = null;
			CreatePlayer();
		}
	}
	#endregion

	#region BUILDS
	private string BuildKey(Player a_player, int a_buildID)
	{
		return "Player" + (a_player != null ? a_player.GetID() : 0) + "_Build" + a_buildID;
	}

	public int GetBuildIndexCount(Player a_player)
	{
		return PlayerPrefs.GetInt("Player" + (a_player != null ? a_player.GetID() : 0) + "_BuildCount", 0);
	}

	public int GetBuildIndexCountOnCurrentPlayer(){return GetBuildIndexCount(GetCurrentPlayer());}

	public int GetNextBuildID(Player a_player){return GetBuildIndexCount(a_player);}

	public bool IsBuildHidden(int a_playerID, int a_buildID)
	{
		return PlayerPrefs.GetInt("Player" + a_playerID + "_Build" + a_buildID + "_Hidden", 0) == 1;
	}

	public int GetLocalBuildsOnlineID(Player a_player, Build a_build)
	{
		return PlayerPrefs.GetInt(BuildKey(a_player, a_build.GetID()) + "_OnlineID", 0);
	}

	public void SaveBuildAttributes(Player a_player, Build a_build)
	{
		string key = BuildKey(a_player, a_build.GetID());
		if(a_build.GetID() >= GetBuildIndexCount(a_player))
		{
			PlayerPrefs.SetInt("Player" + (a_player != null ? a_player.GetID() : 0) + "_BuildCount", a_build.GetID() + 1);
		}
		PlayerPrefs.SetString(key + "_Name", a_build.GetName());
		PlayerPrefs.SetInt(key + "_OnlineID", a_build.GetOnlineID());
		PlayerPrefs.SetFloat(key + "_Version", a_build.GetVersion());
		PlayerPrefs.SetInt(key + "_Hidden", 0);
	}

	public void LoadBuildAttributes(Player a_player, Build a_build)
	{
		string key = BuildKey(a_player, a_build.GetID());
		a_build.SetName(PlayerPrefs.GetString(key + "_Name", a_build.GetName()));
		a_build.SetVersion(PlayerPrefs.GetFloat(key + "_Version", m_currentContentVersion));
	}

	public void SetCurrentBuild(Build a_build){m_currentBuild = a_build;}
	public Build GetCurrentBuild(){return m_currentBuild;}

	public bool IsLayoutNew(){return m_layoutNew;}

	/// <summary>
	/// Local towns are removed from the list (hidden) with their save; an online town loses its
	/// local copy and its cached listing entry only. The screenshot goes too unless kept.
	/// </summary>
	public void DeleteBuild(Build a_build, Player a_player, bool a_keepScreenshot)
	{
		if(a_build == null)
		{
			return;
		}
		if(a_player == null)
		{
			a_player = GetCurrentPlayer();
		}

		string screenshot;
		if(a_build.IsLocal())
		{
			PlayerPrefs.SetInt(BuildKey(a_player, a_build.GetID()) + "_Hidden", 1);
			DeleteFile(GetBuildFolder(false) + "/" + BuildNameString(a_player, a_build.GetID()) + m_buildExt);
			screenshot = BuildNameString(a_player, a_build.GetID()) + ".png";
		}
		else
		{
			DeleteFile(GetBuildFolder(false) + "/" + GetLayoutOnlineFilename(a_build));
			DeleteFile(GetBuildFolder(true) + "/" + a_build.GetOnlineID() + m_localCacheExt);
			screenshot = GetLayoutScreenshotOnlineFilename(a_build);
		}

		if(!a_keepScreenshot)
		{
			DeleteFile(Application.persistentDataPath + "/" + m_screenshotsFolder + "/" + screenshot);
		}
	}

	private void DeleteFile(string a_path)
	{
		if(File.Exists(a_path))
		{
			File.Delete(a_path);
		}
	}
	#endregion

	#region FILES
	/// <summary>
	/// Local town saves and downloaded towns live in m_buildFolder; the cached listing entries of
	/// downloaded towns in its m_onlineFolder subfolder.
	/// </summary>
	public string GetBuildFolder(bool a_online)
	{
		string folder = Application.persistentDataPath + "/" + m_buildFolder;
		if(a_online)
		{
			folder += "/" + m_onlineFolder;
		}
		Directory.CreateDirectory(folder);
		return folder;
	}

	private string BuildNameString(Player a_player, int a_buildID)
	{
		return "P" + (a_player != null ? a_player.GetID() : 0) + "_B" + a_buildID;
	}

	public string BuildNameString()
	{
		return BuildNameString(m_currentBuild != null ? m_currentBuild.GetID() : 0);
	}

	public string BuildNameString(Build a_build)
	{
		return BuildNameString(a_build != null ? a_build.GetID() : 0);
	}

	public string BuildNameString(int a_buildID)
	{
		return BuildNameString(GetCurrentPlayer(), a_buildID);
	}

	public string GetCurrentBuildFilename(bool a_isOnlineBuild)
	{
		if(a_isOnlineBuild)
		{
			return GetBuildFolder(false) + "/" + GetLayoutOnlineFilename();
		}
		return GetBuildFolder(false) + "/" + BuildNameString() + m_buildExt;
	}

	public bool CheckCurrentBuildSaveExists(bool a_isOnlineBuild)
	{
		return m_currentBuild != null && File.Exists(GetCurrentBuildFilename(a_isOnlineBuild));
	}

	public bool CheckBuildSaveExists(Build a_build)
	{
		if(a_build == null)
		{
			return false;
		}
		if(a_build.IsLocal())
		{
			return File.Exists(GetBuildFolder(false) + "/" + BuildNameString(a_build) + m_buildExt);
		}
		return File.Exists(GetBuildFolder(false) + "/" + GetLayoutOnlineFilename(a_build));
	}

	/// <summary>
	/// Parts of an online town's file location, e.g. "../layouts/52/52.twb": folder "52", file
	/// "52.twb", screenshot "52.png". Without a location the online id names them.
	/// </summary>
	private string[] LayoutLocationParts(Build a_build)
	{
		string location = a_build != null ? a_build.GetFileLocation() : string.Empty;
		string[] parts = location.Split('/', '\\');
		if(parts.Length < 2 || parts[parts.Length - 1] == string.Empty)
		{
			int id = a_build != null ? a_build.GetOnlineID() : 0;
			return new string[] {id.ToString(), id + m_buildExt};
		}
		return new string[] {parts[parts.Length - 2], parts[parts.Length - 1]};
	}

	public string GetLayoutOnlineFolder(){return LayoutLocationParts(m_currentBuild)[0];}

	public string GetLayoutOnlineFilename(){return GetLayoutOnlineFilename(m_currentBuild);}

	public string GetLayoutOnlineFilename(Build a_build){return LayoutLocationParts(a_build)[1];}

	public string GetLayoutScreenshotOnlineFilename(){return GetLayoutScreenshotOnlineFilename(m_currentBuild);}

	public string GetLayoutScreenshotOnlineFilename(Build a_build)
	{
		return Path.GetFileNameWithoutExtension(LayoutLocationParts(a_build)[1]) + ".png";
	}

	/// <summary>
	/// Writes the listing entry of a_build, in the server's listing shape, so the downloaded towns
	/// can be listed offline.
	/// </summary>
	public void CacheOnlineLayoutInfoLocally(Build a_build)
	{
		if(a_build == null || !a_build.HasOnlineID())
		{
			return;
		}
		Dictionary<string, object> entry = new Dictionary<string, object>();
		entry["id"] = a_build.GetOnlineID();
		entry["user_id"] = a_build.GetOwnerID();
		entry["file_dir"] = a_build.GetFileLocation();
		entry["name"] = a_build.GetName();
		entry["version"] = a_build.GetVersion();
		entry["votes"] = a_build.GetVotes();
		Dictionary<string, object> layouts = new Dictionary<string, object>();
		layouts["count"] = 1;
		layouts["layout0"] = new object[] {entry};
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["layouts"] = new object[] {layouts};
		Dictionary<string, object> root = new Dictionary<string, object>();
		root["data"] = data;
		File.WriteAllText(GetBuildFolder(true) + "/" + a_build.GetOnlineID() + m_localCacheExt, MiniJSON.Json.Serialize(root));
	}
	#endregion

	#region SAVE AND LOAD
	/// <summary>
	/// Takes the screenshot from the build camera, then writes the scene; the serializer's
	/// Progress reaches 1 when the file is written.
	/// </summary>
	public void SaveCurrentBuild(bool a_isLocal)
	{
		if(m_currentBuild == null)
		{
			return;
		}

		if(a_isLocal)
		{
			m_currentBuild.SetVersion(m_currentContentVersion);
			SaveBuildAttributes(GetCurrentPlayer(), m_currentBuild);
		}

		Camera cam = WorldCamera.Instance ? WorldCamera.Instance.camera : Camera.main;
		if(ScreenshotUtils.Instance && cam)
		{
			ScreenshotUtils.Instance.TakeScreenshot(cam);
		}

		string path = GetCurrentBuildFilename(!a_isLocal);
		DebugPrint("SaveCurrentBuild: " + path);
		LevelSerializer.SerializeLevelToFile(path);
	}

	/// <summary>
	/// A new town opens the builder empty; a saved town is loaded from its file; both through the
	/// loading scene unless told otherwise.
	/// </summary>
	public void LoadCurrentBuild(bool a_isNew, bool a_useLoadingScene = true)
	{
		m_layoutNew = a_isNew;
		bool online = m_currentBuild != null && !m_currentBuild.IsLocal();
		if(a_isNew)
		{
			SetLoadFromFile(false);
			LoadLevel(m_gameSceneName, a_useLoadingScene);
		}
		else if(a_useLoadingScene)
		{
			SetLoadFromFile(true, online);
			LoadLevel(m_gameSceneName, true);
		}
		else
		{
			LoadBuildFromFile(GetCurrentBuildFilename(online));
		}
	}

	/// <summary>
	/// Empties the town: the builder opens without the save (which stays until saved over).
	/// </summary>
	public void RestartCurrentBuild()
	{
		m_layoutNew = true;
		SetLoadFromFile(false);
		LoadLevel(m_gameSceneName, false);
	}

	public void SetLoadFromFile(bool a_loadFromFile, bool a_isOnlineBuild = false)
	{
		m_loadFromFile = a_loadFromFile;
		// Loading clears the flag before it asks whether the build is online, so that answer stays.
		if(a_loadFromFile)
		{
			m_loadFromFileIsOnline = a_isOnlineBuild;
		}
	}

	public bool LoadFromFile(){return m_loadFromFile;}
	public bool LoadFromFileIsOnlineBuild(){return m_loadFromFileIsOnline;}

	public void LoadBuildFromFile(string a_filename)
	{
		DebugPrint("LoadBuildFromFile: " + a_filename);
		if(File.Exists(a_filename))
		{
			LevelSerializer.LoadSavedLevelFromFile(a_filename);
		}
		else
		{
			Debug.LogWarning("No save file " + a_filename + ", opening an empty town");
			Application.LoadLevel(m_gameSceneName);
		}
	}

	/// <summary>
	/// Opens a scene, or the loading scene which then opens it (LoadNextScene).
	/// </summary>
	public void LoadLevel(string a_sceneName, bool a_useLoadingScene)
	{
		if(a_useLoadingScene)
		{
			m_nextSceneName = a_sceneName;
			Application.LoadLevel(m_loadingSceneName);
		}
		else
		{
			Application.LoadLevel(a_sceneName);
		}
	}

	public void LoadNextScene()
	{
		Application.LoadLevel(string.IsNullOrEmpty(m_nextSceneName) ? m_gameSceneName : m_nextSceneName);
	}
	#endregion

	#region ONLINE
	public bool HasVotedOnLayout(int a_onlineID)
	{
		return PlayerPrefs.GetInt("Voted_" + a_onlineID, 0) == 1;
	}

	public void VoteOnLayoutOnline(int a_onlineID)
	{
		if(IsConnectedToInternet())
		{
			StartCoroutine(ProcessVoteOnLayoutOnline(a_onlineID));
		}
	}

	private IEnumerator ProcessVoteOnLayoutOnline(int a_onlineID)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", a_onlineID.ToString());
		form.AddField("votes", m_voteToIncBy.ToString());
		WWW www = new WWW(m_appScripts + "layout_vote.php", form);
		yield return www;

		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Vote failed: " + www.error);
			yield break;
		}
		PlayerPrefs.SetInt("Voted_" + a_onlineID, 1);
		DebugPrint("Votes of " + a_onlineID + ": " + www.text);
	}

	/// <summary>
	/// Searches the server's towns by name, at most a_maxResults in a_listing's order; the results
	/// go to MainMenu.LoadOnlineLayouts.
	/// </summary>
	public void SearchLayoutOnline(string a_name, MainMenu.OnlineLayoutListing a_listing, int a_maxResults)
	{
		StartCoroutine(ProcessSearchLayoutOnline(a_name, a_listing, a_maxResults));
	}

	private IEnumerator ProcessSearchLayoutOnline(string a_name, MainMenu.OnlineLayoutListing a_listing, int a_maxResults)
	{
		if(MainMenu.Instance)
		{
			MainMenu.Instance.ShowOnlineSearchingProgress(true);
		}
		if(!IsConnectedToInternet())
		{
			if(MainMenu.Instance)
			{
				MainMenu.Instance.ShowOnlineSearchingProgress(false);
			}
			yield break;
		}

		string url = m_appScripts + "layout_search.php?name=" + System.Uri.EscapeDataString(a_name ?? string.Empty)
			+ "&listing=" + a_listing.ToString().ToLowerInvariant() + "&max=" + a_maxResults;
		DebugPrint("URL: " + url);
		WWW www = new WWW(url);
		yield return www;

		if(!MainMenu.Instance)
		{
			yield break;
		}
		if(!string.IsNullOrEmpty(www.error))
		{
			DebugPrint("www.error: " + www.error);
			MainMenu.Instance.ShowOnlineSearchingProgress(false);
		}
		else
		{
			MainMenu.Instance.LoadOnlineLayouts(www.text, Build.BuildStatus.ONLINE);
		}
	}

	/// <summary>
	/// Uploads the current town (save and screenshot) made on this device; the server's new id
	/// becomes its online id.
	/// </summary>
	public void UploadLayoutFile()
	{
		StartCoroutine(ProcessUploadLayoutFile(m_currentBuild));
	}

	private IEnumerator ProcessUploadLayoutFile(Build a_build)
	{
		bool online = !a_build.IsLocal();
		string layoutPath = GetCurrentBuildFilename(online);
		string screenshotPath = ScreenshotUtils.Instance ? ScreenshotUtils.Instance.GetScreenshotLocation(a_build, online) : string.Empty;

		WWWForm form = new WWWForm();
		form.AddField("user_id", GetUserID());
		form.AddField("name", a_build.GetName());
		form.AddField("version", m_currentContentVersion.ToString(CultureInfo.InvariantCulture));
		form.AddBinaryData("layout", File.ReadAllBytes(layoutPath), Path.GetFileName(layoutPath), "application/octet-stream");
		if(screenshotPath != string.Empty && File.Exists(screenshotPath))
		{
			form.AddBinaryData("screenshot", File.ReadAllBytes(screenshotPath), Path.GetFileName(screenshotPath), "image/png");
		}

		WWW www = new WWW(m_appScripts + "layout_upload.php", form);
		while(!www.isDone)
		{
			if(MainMenu.Instance)
			{
				MainMenu.Instance.ShowUploadProgress(true, (www.progress * 100.0f).ToString("f0") + "%");
			}
			yield return null;
		}

		int newID;
		if(!string.IsNullOrEmpty(www.error) || !int.TryParse(www.text.Trim(), out newID))
		{
			Debug.Log("Upload failed: " + www.error + " " + www.text);
			ShowUploadResult("Town upload failed", false);
			yield break;
		}

		a_build.SetOnlineID(newID);
		a_build.SetVersion(m_currentContentVersion);
		if(a_build.IsLocal())
		{
			SaveBuildAttributes(GetCurrentPlayer(), a_build);
		}
		ShowUploadResult("Town upload successful", true);
	}

	private void ShowUploadResult(string a_msg, bool a_success)
	{
		if(MainMenu.Instance)
		{
			MainMenu.Instance.ShowUploadProgress(false);
		}
		if(Notification.Instance)
		{
			Notification.Instance.Show(a_msg, a_success ? Notification.NotificationStatus.SUCCESS : Notification.NotificationStatus.ERROR, -1f, false, true);
		}
	}
	#endregion
}
