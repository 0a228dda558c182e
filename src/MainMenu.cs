/*
 * Runs the main menu as one scene-wide instance. Every button feeds a single click handler, and
 * that handler works with ChangeMenuStatus to move between the player, town, create, online,
 * display and options panels. ChangeMenuStatus also remembers the previous panel so Back buttons
 * can return to it. Town lists come from three sources: local builds by index from ConstantObj,
 * cached JSON files on disk, and JSON fetched from the server. All three pass through
 * LoadOnlineLayouts and AddBuildToList into scroll grids, which are re-laid out a tenth of a
 * second later. Layout and screenshot downloads run as coroutines that report back through the
 * Show...Progress setters; the screenshot flag kept there is what ProcessLoadScreenshot polls
 * before it reads the image file.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The buttons compared in OnClick and the grids cleared by the ClearScrollView methods are used
/// without null checks, so they must be assigned in the scene for those paths to run.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public UIButton m_btnDrive;
	public UIButton m_btnCreate;
	public UIButton m_btnExit;
	public UILabel m_labelVersion;
	public UIButton m_btnCoins;
	public UILabel m_labelCoins;

	public UIButton m_btnCreatePlayer;
	public UIInput m_inputFieldPlayerName;
	public UIScrollView m_scrollViewPlayer;
	public UIScrollBar m_scrollBarPlayer;
	public UIGrid m_scrollViewPlayerGrid;
	public ListItem m_listItemPlayerPrefab;

	public UIButton m_btnCreateBuild;
	public UIButton m_btnBackBuild;
	public UIButton m_btnBuildOnline;
	public UIInput m_inputFieldBuildName;
	public UIScrollView m_scrollViewBuild;
	public UIScrollBar m_scrollBarBuild;
	public UIGrid m_scrollViewBuildGrid;
	public ListItem m_listItemBuildPrefab;

	public GameObject m_containerBuildOnlineSearch;
	public GameObject m_containerBuildOnlineListing;
	public UIButton m_btnSearchBuildOnline;
	public UIButton m_btnBackBuildOnline;
	public UIButton m_btnBuildOnlineNotDownloaded;
	public UIButton m_btnBuildOnlineDownloaded;
	public UIButton m_btnBuildOnlineListNewest;
	public UIButton m_btnBuildOnlineListBest;
	public UIInput m_inputFieldBuildOnlineSearch;
	public UIScrollView m_scrollViewBuildOnline;
	public UIScrollBar m_scrollBarBuildOnline;
	public UIGrid m_scrollViewBuildOnlineGrid;
	public UISprite m_spriteScrollViewBuildOnlineLoading;

	public GameObject m_containerBuildLocalSearch;
	public GameObject m_containerBuildLocalListing;
	public UIButton m_btnSearchBuildLocal;
	public UIInput m_inputFieldBuildLocalSearch;
	public UIScrollView m_scrollViewBuildLocal;
	public UIScrollBar m_scrollBarBuildLocal;
	public UIGrid m_scrollViewBuildLocalGrid;
	public UISprite m_spriteFocusBuildOnlineSection;

	public UIButton m_btnBuildDisplayBack;
	public UIButton m_btnBuildDisplayPlay;
	public UIButton m_btnBuildDisplayDownload;
	public UIButton m_btnBuildDisplayDelete;
	public UISprite m_spriteBuildDisplayDeleteProgress;
	public UIButton m_btnBuildDisplayUpload;
	public UIButton m_btnBuildDisplayVote;
	public UISprite m_spriteBuildDisplayDLP;
	public UILabel m_labelBuildDisplayDLP;
	public UISprite m_spriteBuildDisplayULP;
	public UILabel m_labelBuildDisplayULP;
	public UILabel m_labelBuildDisplayVotes;
	public UITexture m_textureBuildDisplayScreenshot;
	public UISprite m_spriteBuildDisplayScreenshotDLP;
	public UILabel m_labelBuildDisplayScreenshotDLP;
	public UILabel m_labelBuildDisplayLayout;
	public GameObject m_constainerBuildDisplayVotes;

	public UIButton m_btnOptions;
	public UIButton m_btnOptionsBack;

	public PanelBase m_panelPlayer;
	public PanelBase m_panelBuild;
	public PanelBase m_panelBuildOnline;
	public PanelBase m_panelBuildDisplay;
	public PanelBase m_panelCreate;
	public PanelBase m_panelRateApp;
	public PanelBase m_panelCoins;
	public PanelOptions m_panelOptions;

	/// <summary>
	/// Panel currently shown. Every ChangeMenuStatus call copies it into m_menuStatusPrevious
	/// before overwriting it.
	/// </summary>
	private MenuStatus m_menuStatus;
	/// <summary>
	/// Panel shown before the current one. Back in options and in the town display return to it,
	/// and the download routines compare against it to decide which buttons to re-enable.
	/// </summary>
	private MenuStatus m_menuStatusPrevious;
	/// <summary>
	/// Which half of the online panel is showing; written only by ChangeMenuSectionStatus.
	/// </summary>
	private MenuSectionStatus m_menuSectionStatus;
	/// <summary>
	/// Sort order for the server listing. It is reset to BEST each time the online panel is
	/// entered, and reused by the Not Downloaded tab and by online search.
	/// </summary>
	private OnlineLayoutListing m_onlineLayoutListing = OnlineLayoutListing.BEST;
	/// <summary>
	/// True while a screenshot download is running. It is set only through
	/// ShowDownloadScreenshotProgress and polled through IsScreenshotDownloaded by
	/// ProcessLoadScreenshot.
	/// </summary>
	private bool m_screenshotDownloadInProgress;

	public Transform m_logo;

	#region STATUS ENUMS

	public enum MenuStatus
	{
		PLAYER,
		BUILD,
		BUILD_ONLINE,
		BUILD_DISPLAY,
		OPTIONS,
		CREATE
	}

	public enum MenuSectionStatus
	{
		BUILD_ONLINE_NOT_DOWNLOADED,
		BUILD_ONLINE_DOWNLOADED
	}

	public enum OnlineLayoutListing
	{
		NEWEST,
		BEST
	}
	#endregion

	/// <summary>
	/// Set by the first instance to wake. Later instances remove their component, and the click
	/// handler and listing coroutines return early unless they run on this object.
	/// </summary>
	public static MainMenu Instance { get; set; }

	#region PUBLIC FUNS.
	public MenuStatus GetPreviousMenuStatus()
	{
		return m_menuStatusPrevious;
	}
	/// <summary>
	/// Also reads true before any screenshot download has ever started.
	/// </summary>
	public bool IsScreenshotDownloaded()
	{
		return (!m_screenshotDownloadInProgress);
	}
	#endregion

	/// <summary>
	/// Claims the singleton slot, starts the one-time default town download and fills the version
	/// text. For example, a content version of 3 shows "V3".
	/// </summary>
	void Awake()
	{
		if(Instance != null)
		{
			// Destroys only this component, not its GameObject, so a duplicate menu object stays
			// in the scene without this behaviour.
			Destroy(this);
			return;
		}

		Instance = this;

		//initial download
		DownloadInitialLayouts();

		//hide extras in android build
		if(m_logo)
		{
			m_logo.gameObject.SetActive(true);
		}

		if(m_btnExit)
		{
			m_btnExit.gameObject.SetActive(true);
		}

		if(m_btnCoins)
		{
			m_btnCoins.gameObject.SetActive(false);
		}

		if(m_labelVersion && ConstantObj.Instance)
		{
			m_labelVersion.text = "V" + ConstantObj.Instance.m_currentContentVersion;
		}
	}

	/// <summary>
	/// Hooks up the buttons, creates the player through ConstantObj and picks the opening panel:
	/// the town list if there is anything to show, otherwise the create panel.
	/// </summary>
	void Start()
	{
		//main
		if(Instance != this)
		{
			return;
		}

		// Without ConstantObj or the player list prefab and grid, nothing below runs, so no button
		// gets a listener.
		if(!ConstantObj.Instance || !m_listItemPlayerPrefab || !m_scrollViewPlayerGrid)
		{
			return;
		}

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(SoundManager.Instance.m_mainMenuMusic);
		}

		//hide
		if(m_spriteBuildDisplayDLP)
		{
			m_spriteBuildDisplayDLP.gameObject.SetActive(false);
		}

		if(m_spriteBuildDisplayULP)
		{
			m_spriteBuildDisplayULP.gameObject.SetActive(false);
		}

		if(m_spriteBuildDisplayScreenshotDLP)
		{
			m_spriteBuildDisplayScreenshotDLP.gameObject.SetActive(false);
		}

		if(m_spriteBuildDisplayDeleteProgress)
		{
			m_spriteBuildDisplayDeleteProgress.gameObject.SetActive(false);
		}

		if(m_spriteScrollViewBuildOnlineLoading)
		{
			m_spriteScrollViewBuildOnlineLoading.gameObject.SetActive(false);
		}

		//button listeners
		if(m_btnCreate)
		{
			// Every button routes to the same OnClick, which tells buttons apart by comparing the
			// clicked GameObject with the assigned fields.
			UIEventListener.Get(m_btnCreate.gameObject).onClick += OnClick;
		}

		if(m_btnDrive)
		{
			UIEventListener.Get(m_btnDrive.gameObject).onClick += OnClick;
		}

		if(m_btnCoins)
		{
			UIEventListener.Get(m_btnCoins.gameObject).onClick += OnClick;
		}

		if(m_btnExit)
		{
			UIEventListener.Get(m_btnExit.gameObject).onClick += OnClick;
		}

		if(m_btnCreatePlayer)
		{
			UIEventListener.Get(m_btnCreatePlayer.gameObject).onClick += OnClick;
		}

		if(m_btnCreateBuild)
		{
			UIEventListener.Get(m_btnCreateBuild.gameObject).onClick += OnClick;
		}

		if(m_btnBackBuild)
		{
			UIEventListener.Get(m_btnBackBuild.gameObject).onClick += OnClick;
		}

		if(m_btnBuildOnline)
		{
			UIEventListener.Get(m_btnBuildOnline.gameObject).onClick += OnClick;
		}

		if(m_btnSearchBuildOnline)
		{
			UIEventListener.Get(m_btnSearchBuildOnline.gameObject).onClick += OnClick;
		}

		if(m_btnBackBuildOnline)
		{
			UIEventListener.Get(m_btnBackBuildOnline.gameObject).onClick += OnClick;
		}

		if(m_btnSearchBuildLocal)
		{
			UIEventListener.Get(m_btnSearchBuildLocal.gameObject).onClick += OnClick;
		}

		if(m_btnBuildOnlineNotDownloaded)
		{
			UIEventListener.Get(m_btnBuildOnlineNotDownloaded.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildOnlineDownloaded)
		{
			UIEventListener.Get(m_btnBuildOnlineDownloaded.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildOnlineListBest)
		{
			UIEventListener.Get(m_btnBuildOnlineListBest.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildOnlineListNewest)
		{
			UIEventListener.Get(m_btnBuildOnlineListNewest.gameObject).onClick += OnClick;
		}

		if(m_btnBuildDisplayBack)
		{
			UIEventListener.Get(m_btnBuildDisplayBack.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildDisplayPlay)
		{
			UIEventListener.Get(m_btnBuildDisplayPlay.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildDisplayDownload)
		{
			UIEventListener.Get(m_btnBuildDisplayDownload.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildDisplayDelete)
		{
			UIEventListener.Get(m_btnBuildDisplayDelete.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildDisplayVote)
		{
			UIEventListener.Get(m_btnBuildDisplayVote.gameObject).onClick += OnClick;
		}
		
		if(m_btnBuildDisplayUpload)
		{
			UIEventListener.Get(m_btnBuildDisplayUpload.gameObject).onClick += OnClick;
		}

		if(m_btnOptions)
		{
			UIEventListener.Get(m_btnOptions.gameObject).onClick += OnClick;
		}

		if(m_btnOptionsBack)
		{
			UIEventListener.Get(m_btnOptionsBack.gameObject).onClick += OnClick;
		}

		if(ConstantObj.Instance)
		{
			//create player
			ConstantObj.Instance.CreatePlayer();

			//sets menu var
			if(ConstantObj.Instance.GetBuildIndexCountOnCurrentPlayer() > 0)
			{
				// Scans from the highest index down and stops at the first visible build. With
				// three builds where only index 0 is visible, indices 2 and 1 are passed over and
				// the loop ends at 0 with isHidden false.
				int buildCount = ConstantObj.Instance.GetBuildIndexCountOnCurrentPlayer();
				bool isHidden = true;
				for(int i = buildCount - 1; i >= 0; i--)
				{
					if(!ConstantObj.Instance.IsBuildHidden(ConstantObj.Instance.GetCurrentPlayer().GetID(), i))
					{
						isHidden = false;
						break;
					}
				}

				// Any cached downloaded town in the online build folder also counts as something
				// to show, even when every local build is hidden.
				string[] files = System.IO.Directory.GetFiles(ConstantObj.Instance.GetBuildFolder(true), "*" + ConstantObj.Instance.m_localCacheExt);		
				if(files.Length > 0)
				{
					isHidden = false;
				}

				// Three hidden builds and no cache files leave isHidden true, so CREATE is chosen.
				// A player with no builds at all also gets CREATE.
				if(!isHidden)
				{
					ChangeMenuStatus(MenuStatus.BUILD);
				}
				else
				{
					ChangeMenuStatus(MenuStatus.CREATE);
				}
			}
			else
			{
				ChangeMenuStatus(MenuStatus.CREATE);
			}
		}

		//popups
		if (m_panelRateApp)
		{
			m_panelRateApp.Show();
		}

		// The coins label is filled only after the player has been created above; notifications
		// are requested last.
		UpdateCurrency();
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.GetAllNotifications();
		}
	}

	#region INPUT
	/// <summary>
	/// General buttons are matched first, whatever m_menuStatus is. The per-panel branches are
	/// reached only when none of those buttons matched, and then only the branch for the current
	/// panel runs.
	/// </summary>
	private void OnClick(GameObject a_obj)
	{
		//main
		if(Instance != this)
		{
			return;
		}

		//sound
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}

		//analytics
		if(StatsController.Instance)
		{
			// Logs the clicked object's name as the event parameter, so renaming a button
			// GameObject changes what is recorded.
			Dictionary<string, string> flurryParams = new Dictionary<string, string>();
			flurryParams.Add("OnClick", a_obj.name);
			StatsController.Instance.LogEventWithParameters("Main Menu", flurryParams);
		}

		//options - general
		if(a_obj == m_btnOptions.gameObject && m_menuStatus != MenuStatus.OPTIONS)
		{
			// Clicking Options while already in options falls through to the chain below instead
			// of reopening it. That keeps m_menuStatusPrevious pointing at the panel before
			// options, so Back still leads somewhere else.
			ChangeMenuStatus(MenuStatus.OPTIONS);
		}

		//general clicks
		else if(a_obj == m_btnCreate.gameObject)
		{
			ChangeMenuStatus(MenuStatus.CREATE);
		}
		else if(a_obj == m_btnExit.gameObject)
		{
			Application.Quit();
		}
		else if(a_obj == m_btnCoins.gameObject)
		{
			if (m_panelCoins)
			{
				m_panelCoins.Show();
			}
		}

		//drive - general
		else if(a_obj == m_btnDrive.gameObject)
		{
			ChangeMenuStatus(MenuStatus.BUILD);
		}
		else if(a_obj == m_btnBuildOnline.gameObject)
		{
			ChangeMenuStatus(MenuStatus.BUILD_ONLINE);
		}

		//options
		else if(m_menuStatus == MenuStatus.OPTIONS)
		{
			if(a_obj == m_btnOptionsBack.gameObject)
			{
				// Returns to the panel open before options; this call in turn records OPTIONS as
				// the previous status.
				ChangeMenuStatus(m_menuStatusPrevious);
			}
		}

		//player
		else if(m_menuStatus == MenuStatus.PLAYER)
		{
			//info
			if(string.IsNullOrEmpty(m_inputFieldPlayerName.label.text) ||
				m_inputFieldPlayerName.label.text.ToLower() == "enter name here")
			{
				// The name check comes before the button test, so any click in the player panel
				// that reaches here with an empty name shows this error. The placeholder
				// comparison is case-insensitive, so "Enter Name Here" also counts as empty.
				if(Notification.Instance)
				{
					Notification.Instance.Show("You need to enter a name to create an account",
						Notification.NotificationStatus.ERROR);
				}
			}

			//create new player
			else if(a_obj == m_btnCreatePlayer.gameObject && ConstantObj.Instance)
			{
				//player
				int playerID = ConstantObj.Instance.GetNextPlayerID();
				// The new player takes the next ID from ConstantObj and is saved and made current
				// before it is listed and the town panel opens.
				Player player = new Player();
				player.SetName(m_inputFieldPlayerName.label.text);
				player.SetID(playerID);
				ConstantObj.Instance.SavePlayerAttributes(player);
				ConstantObj.Instance.SetCurrentPlayer(player);
				AddPlayerToList(player);
				ChangeMenuStatus(MenuStatus.BUILD);
			}
		}

		//create
		else if(m_menuStatus == MenuStatus.CREATE)
		{
			// Back from the create panel always goes to the player panel, not to the previous
			// status.
			if(a_obj == m_btnBackBuild.gameObject)
			{
				ChangeMenuStatus(MenuStatus.PLAYER);
			}

			//info
			else if(string.IsNullOrEmpty(m_inputFieldBuildName.label.text) || 
				m_inputFieldBuildName.label.text.ToLower() == "enter name here")
			{
				// Same case-insensitive placeholder check as for player names, and it is tested
				// before the Create button itself.
				if(Notification.Instance)
				{
					Notification.Instance.Show("You need to enter a name to create a Town",
						Notification.NotificationStatus.ERROR);
				}
			}

			//create
			else if(a_obj == m_btnCreateBuild.gameObject && ConstantObj.Instance)
			{
				//build
				int buildID = ConstantObj.Instance.GetNextBuildID(ConstantObj.Instance.GetCurrentPlayer());
				Build build = new Build();
				build.SetBuildStatus(Build.BuildStatus.LOCAL);
				// Runs of whitespace become one underscore, so "My  New Town" is stored as
				// "My_New_Town".
				build.SetName( Regex.Replace(m_inputFieldBuildName.label.text, @"\s+", "_") );
				build.SetID(buildID);
				// The online ID lookup receives the build after SetID, so the ID must be set
				// first.
				build.SetOnlineID(ConstantObj.Instance.GetLocalBuildsOnlineID(
					ConstantObj.Instance.GetCurrentPlayer(), build));
				string ownerID = ConstantObj.Instance.GetUserID();
				build.SetOwnerID(ownerID);
				ConstantObj.Instance.SaveBuildAttributes(
					ConstantObj.Instance.GetCurrentPlayer(), build);
				ConstantObj.Instance.SetCurrentBuild(build);
				// Creation passes true to LoadCurrentBuild, while Play on the display panel passes
				// false for an existing build.
				ConstantObj.Instance.LoadCurrentBuild(true);
			}
		}

		//build
		else if(m_menuStatus == MenuStatus.BUILD_ONLINE)
		{
			if(a_obj == m_btnBackBuildOnline.gameObject)
			{
				ChangeMenuStatus(MenuStatus.BUILD);
			}
			else if(a_obj == m_btnBuildOnlineNotDownloaded.gameObject)
			{
				// Re-fetches the server list in the current sort order each time the tab is
				// clicked.
				ClearScrollViewBuildOnline();
				ListOnlineLayouts(m_onlineLayoutListing);
				ChangeMenuSectionStatus(MenuSectionStatus.BUILD_ONLINE_NOT_DOWNLOADED);
			}
			else if(a_obj == m_btnBuildOnlineDownloaded.gameObject)
			{
				// Rebuilds the Downloaded list from cache files. Because the menu is in
				// BUILD_ONLINE here, AddBuildToList puts these items into the online panel's local
				// grid.
				ListOnlineLocalLayouts();
				ChangeMenuSectionStatus(MenuSectionStatus.BUILD_ONLINE_DOWNLOADED);
			}
			else if(a_obj == m_btnBuildOnlineListNewest.gameObject)
			{
				// Switching sort empties the grid at once and refetches. Results arrive later, and
				// LoadOnlineLayouts clears the grid again before filling it.
				m_onlineLayoutListing = OnlineLayoutListing.NEWEST;
				ClearScrollViewBuildOnline();
				ListOnlineLayouts(m_onlineLayoutListing);
			}
			else if(a_obj == m_btnBuildOnlineListBest.gameObject)
			{
				m_onlineLayoutListing = OnlineLayoutListing.BEST;
				ClearScrollViewBuildOnline();
				ListOnlineLayouts(m_onlineLayoutListing);
			}
			else if(a_obj == m_btnSearchBuildOnline.gameObject)
			{
				if(m_inputFieldBuildOnlineSearch)
				{
					// Placeholder text becomes an empty search string, which is sent with the
					// current sort order and the value 100.
					string searchStr = string.Empty;
					if(m_inputFieldBuildOnlineSearch.label.text.ToLower() != "enter name here")
					{
						searchStr = m_inputFieldBuildOnlineSearch.label.text;
					}
					ClearScrollViewBuildOnline();
					ConstantObj.Instance.SearchLayoutOnline(searchStr, m_onlineLayoutListing, 100);
				}
			}
			else if(a_obj == m_btnSearchBuildLocal.gameObject)
			{
				// Filters the Downloaded list by name, and the placeholder text means no filter.
				string searchStr = string.Empty;
				if(m_inputFieldBuildLocalSearch.label.text.ToLower() != "enter name here")
				{
					searchStr = m_inputFieldBuildLocalSearch.label.text;
				}
				if(m_inputFieldBuildLocalSearch)
				{
					ListOnlineLocalLayouts(searchStr);
				}
			}
		}

		//build view
		else if(m_menuStatus == MenuStatus.BUILD_DISPLAY)
		{
			//back
			if(a_obj == m_btnBuildDisplayBack.gameObject)
			{
				// Returns to whichever list opened the display, BUILD or BUILD_ONLINE, as recorded
				// when the display was entered.
				ChangeMenuStatus(m_menuStatusPrevious);
			}

			//download
			else if(a_obj == m_btnBuildDisplayDownload.gameObject)
			{
				// Download, upload and delete each open PanelMainMenuCheck with a status and the
				// current build instead of acting here.
				if(PanelMainMenuCheck.Instance)
				{
					PanelMainMenuCheck.Instance.Show(
						PanelMainMenuCheck.Status.DOWNLOAD,
						null,
						ConstantObj.Instance.GetCurrentBuild());
				}
			}

			//play
			else if(a_obj == m_btnBuildDisplayPlay.gameObject)
			{
				if(ConstantObj.Instance)
				{
					ConstantObj.Instance.LoadCurrentBuild(false);
				}
			}

			//upload
			else if(a_obj == m_btnBuildDisplayUpload.gameObject)
			{
				if (PanelMainMenuCheck.Instance)
				{
					PanelMainMenuCheck.Instance.Show(
						PanelMainMenuCheck.Status.UPLOAD,
						null,
						ConstantObj.Instance.GetCurrentBuild());
				}
			}

			//vote
			else if(a_obj == m_btnBuildDisplayVote.gameObject)
			{
				if(ConstantObj.Instance)
				{
					// The vote is sent only if none is recorded for this online ID, but the shown
					// count rises by m_voteToIncBy either way. For example, 10 votes with an
					// increment of 1 shows 11 without waiting for the server.
					Build currentBuild = ConstantObj.Instance.GetCurrentBuild();
					if(currentBuild != null)
					{
						int currentBuildOnlineID = currentBuild.GetOnlineID();
						if(!ConstantObj.Instance.HasVotedOnLayout(currentBuildOnlineID))
						{
							ConstantObj.Instance.VoteOnLayoutOnline( currentBuildOnlineID );
						}
						
						//refresh ui
						if(m_btnBuildDisplayVote)
						{
							// The button stays disabled after one click. ChangeMenuStatus derives
							// it again from HasVotedOnLayout the next time the display opens.
							m_btnBuildDisplayVote.isEnabled = false;
						}
						
						int newVote = currentBuild.GetVotes() + ConstantObj.Instance.m_voteToIncBy;
						currentBuild.SetVotes(newVote);
						if(m_labelBuildDisplayVotes)
						{
							m_labelBuildDisplayVotes.text = newVote.ToString();
						}
					}
				}
			}

			//delete
			else if(a_obj == m_btnBuildDisplayDelete.gameObject)
			{
				if (PanelMainMenuCheck.Instance)
				{
					PanelMainMenuCheck.Instance.Show(
						PanelMainMenuCheck.Status.DELETE_BUILD_FROM_DISPLAY, 
						null, 
						ConstantObj.Instance.GetCurrentBuild());
				}
			}
		}
	}
	#endregion

	#region EXTERNAL SETTERS
	/// <summary>
	/// Shows or hides the loading sprite over the online list during server listings and searches.
	/// </summary>
	public void ShowOnlineSearchingProgress(bool a_enabled)
	{
		if(m_spriteScrollViewBuildOnlineLoading)
		{
			m_spriteScrollViewBuildOnlineLoading.gameObject.SetActive(a_enabled);
		}
	}
	
	/// <summary>
	/// Upload ends up enabled only when a current build exists, the device owns it and a_enabled is
	/// false. The progress sprite and label follow a_enabled, and the label text is always replaced
	/// by a_progress.
	/// </summary>
	public void ShowUploadProgress(bool a_enabled, string a_progress = "")
	{
		//build display
		if(m_btnBuildDisplayUpload)
		{
			//allow upload if build active is from the device
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				if(!ConstantObj.Instance.GetCurrentBuild().DeviceOwnsLayout())
				{
					m_btnBuildDisplayUpload.isEnabled = false;
				}
				else
				{
					m_btnBuildDisplayUpload.isEnabled = true;
				}
			}
			else
			{
				m_btnBuildDisplayUpload.isEnabled = false;
			}

			//loading
			if(a_enabled)
			{
				m_btnBuildDisplayUpload.isEnabled = false;
			}
		}

		//loading progress
		if(m_spriteBuildDisplayULP)
		{
			m_spriteBuildDisplayULP.gameObject.SetActive(a_enabled);
		}
		
		if(m_labelBuildDisplayULP)
		{
			m_labelBuildDisplayULP.gameObject.SetActive(a_enabled);
			m_labelBuildDisplayULP.text = a_progress;
		}
	}
	
	/// <summary>
	/// Disables download and play while a download runs, but play stays enabled when the display
	/// was opened from the local town list. Calling with false re-enables both buttons.
	/// </summary>
	public void ShowDownloadProgress(bool a_enabled, string a_progress = "")
	{
		//download and play
		if(m_btnBuildDisplayDownload)
		{
			m_btnBuildDisplayDownload.isEnabled = !a_enabled;
		}
		
		if(m_btnBuildDisplayPlay)
		{
			m_btnBuildDisplayPlay.isEnabled = !a_enabled;
		}

		if(m_menuStatus == MenuStatus.BUILD_DISPLAY && m_menuStatusPrevious == MenuStatus.BUILD)
		{
			if (m_btnBuildDisplayPlay)
			{
				m_btnBuildDisplayPlay.isEnabled = true;
			}
		}
		
		//progress
		if(m_spriteBuildDisplayDLP)
		{
			m_spriteBuildDisplayDLP.gameObject.SetActive(a_enabled);
		}
		
		if(m_labelBuildDisplayDLP)
		{
			m_labelBuildDisplayDLP.gameObject.SetActive(a_enabled);
			m_labelBuildDisplayDLP.text = a_progress;
		}
	}
	
	/// <summary>
	/// Besides the UI, this records the in-progress state that IsScreenshotDownloaded reports, so a
	/// waiting ProcessLoadScreenshot resumes only after a call with false.
	/// </summary>
	public void ShowDownloadScreenshotProgress(bool a_enabled, string a_progress = "")
	{
		//status
		m_screenshotDownloadInProgress = a_enabled;

		//progress
		if(m_spriteBuildDisplayScreenshotDLP)
		{
			m_spriteBuildDisplayScreenshotDLP.gameObject.SetActive(a_enabled);
		}
		
		if(m_labelBuildDisplayScreenshotDLP)
		{
			m_labelBuildDisplayScreenshotDLP.gameObject.SetActive(a_enabled);
			m_labelBuildDisplayScreenshotDLP.text = a_progress;
		}
	}
	#endregion

	#region INTERNAL SETTERS
	/// <summary>
	/// Moves the highlight sprite to the given tab's world position, or hides it when a_obj is null
	/// or destroyed.
	/// </summary>
	private void SetFocusForBuildOnlineSectionSprite(GameObject a_obj)
	{
		if(m_spriteFocusBuildOnlineSection)
		{
			if(!a_obj)
			{
				m_spriteFocusBuildOnlineSection.gameObject.SetActive(false);
			}
			else
			{
				m_spriteFocusBuildOnlineSection.gameObject.SetActive(true);
				m_spriteFocusBuildOnlineSection.transform.position = a_obj.transform.position;
				m_spriteFocusBuildOnlineSection.gameObject.SetActive(true);
			}
		}
	}

	public void RefreshPlayerScrollList()
	{
		StartCoroutine(ProcessRefreshPlayerScrollList());
	}

	/// <summary>
	/// Waits 0.1 s before the re-layout so that items just added are in place and objects destroyed
	/// by a clear are gone; Unity removes destroyed objects only at the end of the frame. Nothing
	/// is re-laid out unless the view, grid and scroll bar are all assigned.
	/// </summary>
	private IEnumerator ProcessRefreshPlayerScrollList()
	{
		//wait
		yield return new WaitForSeconds(0.1f);

		//refresh
		if(m_scrollViewPlayer && m_scrollViewPlayerGrid && m_scrollBarPlayer)
		{
			// Lays out the grid children, then updates the scroll view and scrolls it back to its
			// start.
			m_scrollViewPlayerGrid.Reposition();
			m_scrollViewPlayer.UpdatePosition();
			m_scrollViewPlayer.ResetPosition();
		}
	}

	public void RefreshBuildScrollList()
	{
		StartCoroutine(ProcessRefreshBuildScrollList());
	}
	
	/// <summary>
	/// Same delayed re-layout, for the town list.
	/// </summary>
	private IEnumerator ProcessRefreshBuildScrollList()
	{
		//wait
		yield return new WaitForSeconds(0.1f);

		//refresh
		if(m_scrollViewBuild && m_scrollViewBuildGrid && m_scrollBarBuild)
		{
			m_scrollViewBuildGrid.Reposition();
			m_scrollViewBuild.UpdatePosition();
			m_scrollViewBuild.ResetPosition();
		}
	}

	public void RefreshBuildOnlineScrollList()
	{
		StartCoroutine(ProcessRefreshBuildOnlineScrollList());
	}
	
	/// <summary>
	/// Same delayed re-layout, for the server listing grid.
	/// </summary>
	private IEnumerator ProcessRefreshBuildOnlineScrollList()
	{
		//wait
		yield return new WaitForSeconds(0.1f);

		//refresh
		if(m_scrollViewBuildOnline && m_scrollViewBuildOnlineGrid && m_scrollBarBuildOnline)
		{
			m_scrollViewBuildOnlineGrid.Reposition();
			m_scrollViewBuildOnline.UpdatePosition();
			m_scrollViewBuildOnline.ResetPosition();
		}
	}

	public void RefreshBuildOnlineLocalScrollList()
	{
		StartCoroutine(ProcessRefreshBuildOnlineLocalScrollList());
	}
	
	/// <summary>
	/// Same delayed re-layout, for the Downloaded grid on the online panel.
	/// </summary>
	private IEnumerator ProcessRefreshBuildOnlineLocalScrollList()
	{
		//wait
		yield return new WaitForSeconds(0.1f);

		//refresh
		if(m_scrollViewBuildLocal && m_scrollViewBuildLocalGrid && m_scrollBarBuildLocal)
		{
			m_scrollViewBuildLocalGrid.Reposition();
			m_scrollViewBuildLocal.UpdatePosition();
			m_scrollViewBuildLocal.ResetPosition();
		}
	}
	#endregion

	#region INTERNAL GETTER
	/// <summary>
	/// The prefab must carry a ListItemPlayer component for the cast to succeed. The item is
	/// parented under the grid through ConstantObj.AddChild, and its drag component is pointed at
	/// the player scroll view so that dragging an item scrolls the list.
	/// </summary>
	private void AddPlayerToList(Player a_player)
	{
		//generate
		ListItemPlayer listItem = (ListItemPlayer)Instantiate(m_listItemPlayerPrefab);
		ConstantObj.Instance.AddChild(m_scrollViewPlayerGrid.gameObject, listItem.gameObject);
		
		//drag scroll view
		if(listItem.GetComponent<UIDragScrollView>())
		{
			listItem.GetComponent<UIDragScrollView>().scrollView = m_scrollViewPlayer;
		}

		//set
		listItem.m_label.text = a_player.GetName();
		listItem.m_player = a_player;
	}

	/// <summary>
	/// Places one build item by status. LOCAL goes to the town list and ONLINE to the server
	/// listing grid. ONLINE_LOCAL goes to the online panel's Downloaded grid when that panel is
	/// open, otherwise to the town list.
	/// </summary>
	private void AddBuildToList(Build a_build, Build.BuildStatus a_buildStatus)
	{
		//generate
		ListItemBuild listItem = (ListItemBuild)Instantiate(m_listItemBuildPrefab);
		
		//set
		listItem.m_label.text = a_build.GetName();
		listItem.m_build = a_build;
		if(a_buildStatus == Build.BuildStatus.LOCAL)
		{
			ConstantObj.Instance.AddChild(m_scrollViewBuildGrid.gameObject, listItem.gameObject);

			//drag scroll view
			if(listItem.GetComponent<UIDragScrollView>())
			{
				listItem.GetComponent<UIDragScrollView>().scrollView = m_scrollViewBuild;
			}
		}
		else if(a_buildStatus == Build.BuildStatus.ONLINE)
		{
			//drag scroll view
			ConstantObj.Instance.AddChild(m_scrollViewBuildOnlineGrid.gameObject, listItem.gameObject);
			
			//drag scroll view
			if(listItem.GetComponent<UIDragScrollView>())
			{
				listItem.GetComponent<UIDragScrollView>().scrollView = m_scrollViewBuildOnline;
			}

			//set up
			listItem.SetupAsOnline();
		}
		else if(a_buildStatus == Build.BuildStatus.ONLINE_LOCAL)
		{
			// Downloaded towns join the town list, and the online panel's Downloaded list there.
			bool onlinePanel = m_menuStatus == MenuStatus.BUILD_ONLINE;
			// The target grid is chosen from m_menuStatus at the moment of adding, so callers must
			// switch status before listing cached towns.
			ConstantObj.Instance.AddChild((onlinePanel ? m_scrollViewBuildLocalGrid : m_scrollViewBuildGrid).gameObject, listItem.gameObject);

			//drag scroll view
			if(listItem.GetComponent<UIDragScrollView>())
			{
				listItem.GetComponent<UIDragScrollView>().scrollView = onlinePanel ? m_scrollViewBuildLocal : m_scrollViewBuild;
			}

			//set up
			listItem.SetupAsOnlineLocal();
		}
	}
	#endregion

	#region INTERNAL STATUS CHANGE
	/// <summary>
	/// Shows one half of the online panel and hides the other. Not Downloaded shows the server
	/// listing, its search and the sort buttons; Downloaded shows the local listing and search and
	/// hides the sort buttons. The highlight then moves onto the chosen tab button, which must be
	/// assigned.
	/// </summary>
	private void ChangeMenuSectionStatus(MenuSectionStatus a_menuSectionStatus)
	{
		//status
		m_menuSectionStatus = a_menuSectionStatus;

		switch(a_menuSectionStatus)
		{
		case MenuSectionStatus.BUILD_ONLINE_NOT_DOWNLOADED:
			if(m_containerBuildOnlineListing)
			{
				m_containerBuildOnlineListing.SetActive(true);
			}
			if(m_containerBuildOnlineSearch)
			{
				m_containerBuildOnlineSearch.SetActive(true);
			}
			if(m_containerBuildLocalListing)
			{
				m_containerBuildLocalListing.SetActive(false);
			}
			if(m_containerBuildLocalSearch)
			{
				m_containerBuildLocalSearch.SetActive(false);
			}
			if(m_btnBuildOnlineListNewest)
			{
				m_btnBuildOnlineListNewest.gameObject.SetActive(true);
			}
			if(m_btnBuildOnlineListBest)
			{
				m_btnBuildOnlineListBest.gameObject.SetActive(true);
			}
			SetFocusForBuildOnlineSectionSprite(m_btnBuildOnlineNotDownloaded.gameObject);
			break;
		case MenuSectionStatus.BUILD_ONLINE_DOWNLOADED:
			if(m_containerBuildOnlineListing)
			{
				m_containerBuildOnlineListing.SetActive(false);
			}
			if(m_containerBuildOnlineSearch)
			{
				m_containerBuildOnlineSearch.SetActive(false);
			}
			if(m_containerBuildLocalListing)
			{
				m_containerBuildLocalListing.SetActive(true);
			}
			if(m_containerBuildLocalSearch)
			{
				m_containerBuildLocalSearch.SetActive(true);
			}
			if(m_btnBuildOnlineListNewest)
			{
				m_btnBuildOnlineListNewest.gameObject.SetActive(false);
			}
			if(m_btnBuildOnlineListBest)
			{
				m_btnBuildOnlineListBest.gameObject.SetActive(false);
			}
			SetFocusForBuildOnlineSectionSprite(m_btnBuildOnlineDownloaded.gameObject);
			break;
		}
	}

	/// <summary>
	/// Locks delete and upload and shows the delete progress sprite straight away, then switches
	/// panels after a_delay seconds. Upload stays disabled unless the new status enables it.
	/// </summary>
	public void ChangeMenuStatusDelay(MenuStatus a_menuStatus, float a_delay)
	{
		//refresh build view
		if(m_btnBuildDisplayDelete)
		{
			m_btnBuildDisplayDelete.isEnabled = false;
		}
		if(m_spriteBuildDisplayDeleteProgress)
		{
			m_spriteBuildDisplayDeleteProgress.gameObject.SetActive(true);
		}
		if(m_btnBuildDisplayUpload)
		{
			m_btnBuildDisplayUpload.isEnabled = false;
		}

		StartCoroutine(ProcessChangeMenuStatusDelay(a_menuStatus, a_delay));
	}

	/// <summary>
	/// After the wait, hides the progress sprite, changes status and then re-enables delete.
	/// </summary>
	private IEnumerator ProcessChangeMenuStatusDelay(MenuStatus a_menuStatus, float a_delay)
	{
		//wait
		yield return new WaitForSeconds(a_delay);

		//refresh build view
		if(m_spriteBuildDisplayDeleteProgress)
		{
			m_spriteBuildDisplayDeleteProgress.gameObject.SetActive(false);
		}

		ChangeMenuStatus(a_menuStatus);

		if(m_btnBuildDisplayDelete)
		{
			m_btnBuildDisplayDelete.isEnabled = true;
		}
	}

	/// <summary>
	/// Records the old status as previous, even when the new one is the same. It then shows the
	/// single panel for the new status, hides the others, and refills lists or recomputes button
	/// states for that panel.
	/// </summary>
	public void ChangeMenuStatus(MenuStatus a_menuStatus)
	{
		//previous
		m_menuStatusPrevious = m_menuStatus;

		//main
		m_menuStatus = a_menuStatus;
		switch(m_menuStatus)
		{
		//player
		case MenuStatus.PLAYER:
			if(m_panelPlayer)
			{
				m_panelPlayer.Show();
			}
			if(m_panelBuild)
			{
				m_panelBuild.Hide(true);
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Hide(true);
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Hide(true);
			}
			if(m_panelOptions)
			{
				m_panelOptions.Hide(true);
			}
			if(m_panelCreate)
			{
				m_panelCreate.Hide(true);
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}

			//clear
			foreach(Transform t in m_scrollViewPlayerGrid.transform.GetComponentsInChildren<Transform>())
			{
				if(m_scrollViewPlayerGrid.gameObject != t.gameObject)
				{
					Destroy(t.gameObject);
				}
			}

			//load player list
			int playerCount = ConstantObj.Instance.GetPlayerIndexCount();
			// Walks player indices from highest to lowest, so players 0 to 2 are listed as 2, 1, 0
			// with hidden ones skipped. Each Player is rebuilt from its saved attributes by ID.
			for(int i = playerCount - 1; i >= 0; i--)
			{
				//create builds from file
				if(!ConstantObj.Instance.IsPlayerHidden(i))
				{
					//temp build
					Player player = new Player();
					player.SetID(i);

					//load attributes form file
					ConstantObj.Instance.LoadPlayerAttributes(player);

					//save to attributes
					AddPlayerToList(player);
				}
			}
			RefreshPlayerScrollList();

			//clean up
			if(m_inputFieldBuildName)
			{
				// Clears the town name field so the create panel starts blank next time.
				m_inputFieldBuildName.value = string.Empty;
				m_inputFieldBuildName.RemoveFocus();
			}

			break;

		//build
		case MenuStatus.BUILD:
			if(m_panelPlayer)
			{
				m_panelPlayer.Hide(true);
			}
			if(m_panelBuild)
			{
				m_panelBuild.Show();
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Hide(true);
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Hide(true);
			}
			if(m_panelOptions)
			{
				m_panelOptions.Hide(true);
			}
			if(m_panelCreate)
			{
				m_panelCreate.Hide(true);
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}

			//populate build scroll list
			if(m_scrollViewBuildGrid && m_scrollBarBuild)
			{
				//clear
				foreach(Transform t in m_scrollViewBuildGrid.transform.GetComponentsInChildren<Transform>())
				{
					if(m_scrollViewBuildGrid.gameObject != t.gameObject)
					{
						Destroy(t.gameObject);
					}
				}
				
				//load build list
				int buildCount = ConstantObj.Instance.GetBuildIndexCount(ConstantObj.Instance.GetCurrentPlayer());
				// Same highest-first walk for the current player's builds. Each local build gets
				// its status, ID, online ID and the current user as owner before
				// LoadBuildAttributes fills in the rest.
				for(int i = buildCount - 1; i >= 0; i--)
				{
					//create builds from file
					if(!ConstantObj.Instance.IsBuildHidden(ConstantObj.Instance.GetCurrentPlayer().GetID(), i))
					{
						//temp build
						Build build = new Build();
						build.SetBuildStatus(Build.BuildStatus.LOCAL);
						build.SetID(i);
						build.SetOnlineID(ConstantObj.Instance.GetLocalBuildsOnlineID(
							ConstantObj.Instance.GetCurrentPlayer(), build));
						string ownerID = ConstantObj.Instance.GetUserID();
						build.SetOwnerID(ownerID);

						//load attributes form file
						ConstantObj.Instance.LoadBuildAttributes(
							ConstantObj.Instance.GetCurrentPlayer(), build);

						//save to attributes
						AddBuildToList(build, Build.BuildStatus.LOCAL);
					}
				}
				
				//for cached online builds
				ListOnlineLocalLayouts();
				
				RefreshBuildScrollList();
			}

			//clean up
			if(m_inputFieldPlayerName)
			{
				// Clears the player name field for the next visit to the player panel.
				m_inputFieldPlayerName.value = string.Empty;
				m_inputFieldPlayerName.RemoveFocus();
			}

			break;

		//create
		case MenuStatus.CREATE:
			if(m_panelPlayer)
			{
				m_panelPlayer.Hide(true);
			}
			if(m_panelBuild)
			{
				m_panelBuild.Hide(true);
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Hide(true);
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Hide(true);
			}
			if(m_panelOptions)
			{
				m_panelOptions.Hide(true);
			}
			if(m_panelCreate)
			{
				m_panelCreate.Show();
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}
			break;

		//build
		case MenuStatus.BUILD_ONLINE:
			if(m_panelPlayer)
			{
				m_panelPlayer.Hide(true);
			}
			if(m_panelBuild)
			{
				m_panelBuild.Hide(true);
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Show();
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Hide(true);
			}
			if(m_panelOptions)
			{
				m_panelOptions.Hide(true);
			}
			if(m_panelCreate)
			{
				m_panelCreate.Hide(true);
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}

			//populate build scroll list
			ChangeMenuSectionStatus(MenuSectionStatus.BUILD_ONLINE_NOT_DOWNLOADED);
			if(m_scrollViewBuildOnlineGrid && m_scrollBarBuildOnline)
			{
				ClearScrollViewBuildOnline();
				
				//reset default search
				m_onlineLayoutListing = OnlineLayoutListing.BEST;
				ListOnlineLayouts(m_onlineLayoutListing);
				// Re-lays out the emptied grid at once. Server results arrive later and get their
				// own delayed refresh from LoadOnlineLayouts.
				m_scrollViewBuildOnlineGrid.Reposition();
			}

			//clean up
			if(m_inputFieldBuildOnlineSearch)
			{
				m_inputFieldBuildOnlineSearch.value = string.Empty;
				m_inputFieldBuildOnlineSearch.RemoveFocus();
			}

			break;

		//build view
		case MenuStatus.BUILD_DISPLAY:
			if(m_panelPlayer)
			{
				m_panelPlayer.Hide(true);
			}
			if(m_panelBuild)
			{
				m_panelBuild.Hide(true);
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Hide(true);
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Show();
			}
			if(m_panelOptions)
			{
				m_panelOptions.Hide(true);
			}
			if(m_panelCreate)
			{
				m_panelCreate.Hide(true);
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}

			//check exists
			bool buildClientSaveExists = ConstantObj.Instance.CheckCurrentBuildSaveExists(
					!ConstantObj.Instance.GetCurrentBuild().IsLocal());

			//refresh build view
			if(m_btnBuildDisplayDownload && m_spriteBuildDisplayDLP)
			{
				// buildClientSaveExists, computed just above, says whether a save is on disk,
				// looking in the online location when the current build is not local. It drives
				// upload, delete and play below.
				if(!m_spriteBuildDisplayDLP.gameObject.activeSelf)
				{
					// Download is enabled here only if no download progress is showing; the online
					// branch below may change it again.
					m_btnBuildDisplayDownload.isEnabled = true;
				}
			}

			// Upload needs both a save on disk and device ownership.
			if(m_btnBuildDisplayUpload)
			{
				if(buildClientSaveExists)
				{
					//allow upload if build active is from the device
					if(!ConstantObj.Instance.GetCurrentBuild().DeviceOwnsLayout())
					{
						m_btnBuildDisplayUpload.isEnabled = false;
					}
					else
					{
						m_btnBuildDisplayUpload.isEnabled = true;
					}
				}
				else
				{
					m_btnBuildDisplayUpload.isEnabled = false;
				}
			}

			//online
			if(ConstantObj.Instance)
			{
				// Builds with an online ID show their votes, allow one vote and force a fresh
				// screenshot download. Builds without one hide votes, clear any progress display,
				// disable download and load the screenshot from disk.
				if(ConstantObj.Instance.GetCurrentBuild().HasOnlineID())
				{
					//download
					if(m_btnBuildDisplayDownload && !ConstantObj.Instance.GetCurrentBuild().IsLocal())
					{
						// For a non-local build this enables download regardless of the progress
						// check above.
						m_btnBuildDisplayDownload.isEnabled = true;
					}
					
					//vote
					int currentBuildOnlineID = ConstantObj.Instance.GetCurrentBuild().GetOnlineID();
					if(!ConstantObj.Instance.HasVotedOnLayout(currentBuildOnlineID))
					{
						if(m_btnBuildDisplayVote)
						{
							m_btnBuildDisplayVote.isEnabled = true;
						}
					}
					else
					{
						if(m_btnBuildDisplayVote)
						{
							m_btnBuildDisplayVote.isEnabled = false;
						}
					}
					
					if(m_constainerBuildDisplayVotes)
					{
						m_constainerBuildDisplayVotes.SetActive(true);
					}
					if(m_labelBuildDisplayVotes)
					{
						m_labelBuildDisplayVotes.text =
							ConstantObj.Instance.GetCurrentBuild().GetVotes().ToString();
					}

					//FORCE DOWNLOAD
					LoadScreenshot(true);
				}
				else
				{
					if(m_btnBuildDisplayVote)
					{
						m_btnBuildDisplayVote.isEnabled = false;
					}
					if(m_constainerBuildDisplayVotes)
					{
						m_constainerBuildDisplayVotes.SetActive(false);
					}

					//progress
					ShowDownloadProgress(false, string.Empty);
					ShowDownloadScreenshotProgress(false, string.Empty);

					//remove download
					if(m_btnBuildDisplayDownload)
					{
						m_btnBuildDisplayDownload.isEnabled = false;
					}

					LoadScreenshot(false);
				}
			}

			//refresh - delete
			if(m_btnBuildDisplayDelete)
			{
				// Delete and play both need a save on disk, so an online town that was never
				// downloaded shows neither.
				m_btnBuildDisplayDelete.isEnabled = false;
				if(buildClientSaveExists)
				{
					m_btnBuildDisplayDelete.isEnabled = true;
				}
			}
			
			//play button
			if(m_btnBuildDisplayPlay)
			{
				if(buildClientSaveExists)
				{
					m_btnBuildDisplayPlay.isEnabled = true;
				}
				else
				{
					m_btnBuildDisplayPlay.isEnabled = false;
				}
			}
			break;

		//options
		case MenuStatus.OPTIONS:
			if(m_panelPlayer)
			{
				m_panelPlayer.Hide(true);
			}
			if(m_panelBuild)
			{
				m_panelBuild.Hide(true);
			}
			if(m_panelBuildOnline)
			{
				m_panelBuildOnline.Hide(true);
			}
			if(m_panelBuildDisplay)
			{
				m_panelBuildDisplay.Hide(true);
			}
			if(m_panelOptions)
			{
				m_panelOptions.Show();
			}
			if(m_panelCreate)
			{
				m_panelCreate.Hide(true);
			}
			if (m_panelCoins)
			{
				m_panelCoins.Hide(true);
			}
			break;
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays constant during the loop
	/// and indexing by i reaches every child.
	/// </summary>
	public void ClearScrollViewBuildOnline()
	{
		//clear
		for(int i = 0; i < m_scrollViewBuildOnlineGrid.transform.childCount; i++)
		{
			Destroy(m_scrollViewBuildOnlineGrid.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Same deferred clear, for the Downloaded grid of the online panel.
	/// </summary>
	public void ClearScrollViewBuildOnlineLocal()
	{
		//clear
		for(int i = 0; i < m_scrollViewBuildLocalGrid.transform.childCount; i++)
		{
			Destroy(m_scrollViewBuildLocalGrid.transform.GetChild(i).gameObject);
		}
	}
	#endregion

	#region LAYOUT
	/// <summary>
	/// With a_forceDownload, an online build fetches its screenshot again even when a copy is
	/// already on disk.
	/// </summary>
	public void LoadScreenshot(bool a_forceDownload = false)
	{
		StartCoroutine(ProcessLoadScreenshot(a_forceDownload));
	}
	/// <summary>
	/// For online builds, starts the screenshot download and waits a frame at a time until the
	/// in-progress flag clears, then reads the file at the location ScreenshotUtils gives. Local
	/// builds go straight to reading. Nothing is shown if the location is empty or the file is
	/// missing.
	/// </summary>
	private IEnumerator ProcessLoadScreenshot(bool a_forceDownload = false)
	{
		if(ScreenshotUtils.Instance && ConstantObj.Instance)
		{
			bool isOnlineBuild = true;
			if(ConstantObj.Instance.GetCurrentBuild().IsLocal())
			{
				isOnlineBuild = false;
			}

			if(isOnlineBuild && ConstantObj.Instance)
			{
				DownloadLayoutScreenshotFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutScreenshotOnlineFilename(),
					a_forceDownload);

				// DownloadLayoutScreenshotFromServer raises the flag before its coroutine starts,
				// so this loop does not see a false left over from an earlier download. When a
				// copy exists and no download is forced, the flag clears within that same call.
				while(IsScreenshotDownloaded() == false)
				{
					yield return null;
				}
			}

			string location = ScreenshotUtils.Instance.GetScreenshotLocation(
				ConstantObj.Instance.GetCurrentBuild(), isOnlineBuild);
			
			if(location != string.Empty && File.Exists(location))
			{
				if(m_spriteBuildDisplayScreenshotDLP)
				{
					m_spriteBuildDisplayScreenshotDLP.gameObject.SetActive(true);
				}

				//load from file
				byte[] bytes = System.IO.File.ReadAllBytes(location);
				// LoadImage replaces this size with the decoded image's own dimensions.
				Texture2D texture = new Texture2D(
					ScreenshotUtils.Instance.resWidth, ScreenshotUtils.Instance.resHeight);
				texture.LoadImage(bytes);

				if(m_spriteBuildDisplayScreenshotDLP)
				{
					m_spriteBuildDisplayScreenshotDLP.gameObject.SetActive(false);
				}

				m_textureBuildDisplayScreenshot.mainTexture = texture;
			}
		}

		yield return null;
	}
	#endregion

	#region ONLINE LAYOUT
	/// <summary>
	/// Sets the title from a_build and opens the display. ChangeMenuStatus then reads ConstantObj's
	/// current build, not a_build, for every button decision.
	/// </summary>
	public void DisplayBuild(Build a_build)
	{
		//refresh ui
		if(m_labelBuildDisplayLayout)
		{
			m_labelBuildDisplayLayout.text = a_build.GetName();
		}

		//change menu status
		ChangeMenuStatus(MenuStatus.BUILD_DISPLAY);
	}

	public void ListOnlineLayouts(OnlineLayoutListing a_listingStatus)
	{
		if(ConstantObj.Instance)
		{
			StartCoroutine(ProcessListOnlineLayouts(a_listingStatus));
		}
	}
	
	/// <summary>
	/// Shows the spinner. When offline it hides the spinner and stops; otherwise it fetches the
	/// listing page for the chosen order and hands the text to LoadOnlineLayouts, which hides the
	/// spinner. On a request error only the spinner is hidden.
	/// </summary>
	IEnumerator ProcessListOnlineLayouts(OnlineLayoutListing a_listingStatus)
	{
		//main
		if(Instance != this)
		{
			yield break;
		}

		if(Instance)
		{
			Instance.ShowOnlineSearchingProgress(true);
		}

		if(!ConstantObj.Instance.IsConnectedToInternet())
		{
			if(Instance)
			{
				Instance.ShowOnlineSearchingProgress(false);
			}
			yield break;
		}

		//url
		string layoutListingPage = "layout_listing_newest";
		switch(a_listingStatus)
		{
		case OnlineLayoutListing.NEWEST:
			layoutListingPage = "layout_listing_newest";
			break;
		case OnlineLayoutListing.BEST:
			layoutListingPage = "layout_listing_best";
			break;
		}
		// The URL is m_appScripts followed by the page name and the page extension; with m_debug
		// it is printed.
		string url = ConstantObj.Instance.m_appScripts + layoutListingPage + ".php";
		if(ConstantObj.Instance.m_debug)
		{
			print("URL: " + url);
		}

		WWW www = new WWW(url);
		yield return www;
		
		//check
		if(www.error != null)
		{
			if(Instance)
			{
				Instance.ShowOnlineSearchingProgress(false);
			}
			
			if(ConstantObj.Instance.m_debug)
			{
				print("www.error: " + www.error);
			}
		}
		else
		{
			if(ConstantObj.Instance.m_debug)
			{
				print("ProcessListOnlineLayouts Results = " + www.text);
			}
			
			LoadOnlineLayouts(www.text, Build.BuildStatus.ONLINE);
		}
	}

	/// <summary>
	/// Expects JSON shaped as data.layouts[0] holding a "count" and entries "layout0" to
	/// "layout{count-1}". Each entry is a list whose first element holds the layout's fields, and
	/// only layouts[0] is read. With count 2, "layout0" and "layout1" are read. Every call first
	/// empties the server listing grid, whatever a_buildStatus is.
	/// </summary>
	public void LoadOnlineLayouts(string a_jsonStr, Build.BuildStatus a_buildStatus, string a_nameFilter = "")
	{
		//clear build list
		ClearScrollViewBuildOnline();
		
		//check
		if(ConstantObj.Instance.m_debug)
		{
			print("a_jsonStr: " + a_jsonStr);
		}

		//load
		var dict = Json.Deserialize(a_jsonStr) as Dictionary<string, object>;
		
		object temp;
		List<System.Object> layoutArr;
		// Text that does not parse, or has no "data" key, adds nothing but still hides the spinner
		// at the end.
		if(dict != null && dict.TryGetValue ("data", out temp))
		{
			layoutArr = (List<System.Object>)((Dictionary<string,System.Object>)temp)["layouts"];
			if(layoutArr.Count > 0)
			{
				//count
				Dictionary<string,System.Object> layoutInfo = (Dictionary<string,System.Object>)layoutArr[0];
				object tempCount;
				int count = 0;
				// A missing count leaves it at 0, so no entries are read.
				if(layoutInfo.TryGetValue ("count", out tempCount))
				{
					count = int.Parse(tempCount.ToString());
				}
				
				//list
				for(int i = 0; i < count; i++)
				{
					List<System.Object> layoutArrElement = (List<System.Object>)((Dictionary<string,System.Object>)layoutArr[0])["layout" + i];
					if(layoutArrElement.Count > 0)
					{
						Dictionary<string,System.Object> layoutInfoElement =
							(Dictionary<string,System.Object>)layoutArrElement[0];

						//filter
						if(a_nameFilter != string.Empty)
						{
							// Name filtering is a case-insensitive substring test, so the filter
							// "town" keeps "Train_Town_#1". Entries without a "name" key always
							// pass.
							if(layoutInfoElement.ContainsKey("name"))
							{
								string layoutName = layoutInfoElement["name"].ToString();
								if(!layoutName.ToLower().Contains(a_nameFilter.ToLower()))
								{
									continue;
								}
							}
						}

						//temp build
						Build build = new Build();
						build.SetBuildStatus(a_buildStatus);
						// Every listed build gets local ID -1; each other field is set only when
						// its key is present.
						build.SetID(-1);
						if(layoutInfoElement.ContainsKey("id"))
						{
						   build.SetOnlineID(int.Parse(layoutInfoElement["id"].ToString()));
						}
						if(layoutInfoElement.ContainsKey("user_id"))
						{
							build.SetOwnerID(layoutInfoElement["user_id"].ToString());
						}
						if(layoutInfoElement.ContainsKey("file_dir"))
						{
							build.SetFileLocation(layoutInfoElement["file_dir"].ToString());
						}
						if(layoutInfoElement.ContainsKey("name"))
						{
							build.SetName(layoutInfoElement["name"].ToString());
						}
						if(layoutInfoElement.ContainsKey("version"))
						{
							build.SetVersion(float.Parse(layoutInfoElement["version"].ToString()));
						}

						//online
						if(layoutInfoElement.ContainsKey("votes"))
						{
							build.SetVotes(int.Parse(layoutInfoElement["votes"].ToString()));
						}
						
						//save to attributes
						AddBuildToList(build, a_buildStatus);
					}
				}

				// Both grids are scheduled for re-layout, since ONLINE_LOCAL items may have gone
				// to either.
				RefreshBuildOnlineScrollList();
				RefreshBuildOnlineLocalScrollList();
			}
		}

		//updated
		if(Instance)
		{
			Instance.ShowOnlineSearchingProgress(false);
		}
	}

	public void ListOnlineLocalLayouts(string a_nameFilter = "")
	{
		// The list is made anew each time (a filter shows only its matches).
		ClearScrollViewBuildOnlineLocal();
		StartCoroutine(ProcessListOnlineLocalLayouts(a_nameFilter));
	}

	/// <summary>
	/// Reads every file with the cache extension in the online build folder and feeds each one
	/// through LoadOnlineLayouts as ONLINE_LOCAL with the filter. There is no yield, so all files
	/// are processed within the StartCoroutine call.
	/// </summary>
	private IEnumerator ProcessListOnlineLocalLayouts(string a_nameFilter = "")
	{
		//main
		if(Instance != this)
		{
			yield break;
		}

		//read all files of type
		string[] files = System.IO.Directory.GetFiles(ConstantObj.Instance.GetBuildFolder(true),
		                                              "*" + ConstantObj.Instance.m_localCacheExt);

		//load
		int fIndex = 0;
		while(fIndex < files.Length)
		{
			//create level from file
			LoadOnlineLayouts(System.IO.File.ReadAllText(files[fIndex]),
			                  Build.BuildStatus.ONLINE_LOCAL,
			                  a_nameFilter);

			//increase file number
			fIndex++;
		}
	}

	/// <summary>
	/// Raises the in-progress flag before starting the coroutine; ProcessLoadScreenshot relies on
	/// this when it starts polling.
	/// </summary>
	public void DownloadLayoutScreenshotFromServer(string a_folder, string a_screenshotName, bool a_forceDownload = false)
	{
		//ui
		ShowDownloadScreenshotProgress(true, string.Empty);
		
		//continue
		StartCoroutine(ProcessDownloadLayoutScreenshotFromServer(a_folder, a_screenshotName, a_forceDownload));
	}

	/// <summary>
	/// Saves to persistentDataPath/m_screenshotsFolder/name. An existing copy ends the routine at
	/// once and clears the flag, unless a_forceDownload is set, in which case the copy is deleted
	/// and fetched again.
	/// </summary>
	private IEnumerator ProcessDownloadLayoutScreenshotFromServer(string a_folder, string a_screenshotName, bool a_forceDownload = false)
	{
		//check wether image exits
		string localLocation = Application.persistentDataPath + "/" +
			ConstantObj.Instance.m_screenshotsFolder + "/" + a_screenshotName;
		if(File.Exists(localLocation))
		{
			if(a_forceDownload)
			{
				File.Delete(localLocation);
			}
			else
			{
				if(ConstantObj.Instance.m_debug)
				{
					print("screenshot exists");
				}
				
				//ui
				ShowDownloadScreenshotProgress(false, string.Empty);
				yield break;
			}
		}

		//download
		string layoutScreenshotLocation = ConstantObj.Instance.m_appLayouts + a_folder + "/" + a_screenshotName;
		if(ConstantObj.Instance.m_debug)
		{
			print("layoutScreenshotLocation: " + layoutScreenshotLocation);
		}

		WWW wwwLayoutScreenshot = new WWW(layoutScreenshotLocation);
		while(!wwwLayoutScreenshot.isDone)
		{
			// Progress is shown as a whole percentage, so a progress of 0.456 becomes "46%".
			ShowDownloadScreenshotProgress(true,
			                   (wwwLayoutScreenshot.progress * 100.0f).ToString("f0") + "%");
			
			yield return null;
		}
		
		yield return wwwLayoutScreenshot;

		//check
		if(!string.IsNullOrEmpty(wwwLayoutScreenshot.error))
		{
			// On error the flag stays set for another half second before clearing. A waiting
			// ProcessLoadScreenshot then resumes and finds no file to load.
			Debug.Log(wwwLayoutScreenshot.error);
			
			//wait
			yield return new WaitForSeconds(0.5f);
			
			//ui
			ShowDownloadScreenshotProgress(false, string.Empty);
			yield break;
		}

		//done
		if(wwwLayoutScreenshot.isDone)
		{
			if(ConstantObj.Instance.m_debug)
			{
				print("screenshot downloaded");
			}
			
			//save file locally
			byte[] data = wwwLayoutScreenshot.bytes;
			// The file is written before the half-second wait and the flag clear, so the waiting
			// loader reads a complete image.
			File.WriteAllBytes(localLocation, data);
			
			//wait
			yield return new WaitForSeconds(0.5f);
			
			//ui
			ShowDownloadScreenshotProgress(false, string.Empty);
		}
	}

	/// <summary>
	/// Shows download progress, which also disables download and play, before the coroutine starts.
	/// </summary>
	public void DownloadLayoutFromServer(string a_folder, string a_layoutName, bool a_showNotification = true)
	{
		//ui
		ShowDownloadProgress(true, string.Empty);
		
		//continue
		StartCoroutine(ProcessDownloadLayoutFromServer(a_folder, a_layoutName, a_showNotification));
	}

	
	/// <summary>
	/// Captures the current build before the first yield. After the download, the cached info
	/// therefore belongs to the build that was current when the download began, even if another
	/// build has become current meanwhile, as in the first-launch sequence.
	/// </summary>
	private IEnumerator ProcessDownloadLayoutFromServer(string a_folder, string a_layoutName, bool a_showNotification = true)
	{
		//layout
		string layoutLocation = ConstantObj.Instance.m_appLayouts + a_folder + "/" + a_layoutName;
		Build build = ConstantObj.Instance.GetCurrentBuild();

		WWW wwwLayout = new WWW(layoutLocation);
		while(!wwwLayout.isDone)
		{
			ShowDownloadProgress(true,
			                     (wwwLayout.progress * 100.0f).ToString("f0") + "%");

			yield return null;
		}
		
		//check
		if(!string.IsNullOrEmpty(wwwLayout.error)) 
		{
			Debug.Log(wwwLayout.error);
			ShowDownloadProgress(false, string.Empty);
			yield break;
		}
		
		//done
		if(wwwLayout.isDone)
		{
			//save file locally
			byte[] data = wwwLayout.bytes;
			// Saves under persistentDataPath/m_buildFolder with the server's file name, then
			// caches the captured build's info through ConstantObj.
			string location = Application.persistentDataPath + "/" + 
				ConstantObj.Instance.m_buildFolder + "/" + a_layoutName;
			File.WriteAllBytes(location, data);

			//cache this locally
			ConstantObj.Instance.CacheOnlineLayoutInfoLocally(build);

			//notification
			if(Notification.Instance && a_showNotification)
			{
				Notification.Instance.Show("Town download successful",
				                           Notification.NotificationStatus.SUCCESS, -1, false, true);
			}
		}

		//ui
		ShowDownloadProgress(false, string.Empty);
		// ShowDownloadProgress(false) just above has already re-enabled play. When the display was
		// opened from the server list, play, delete and upload are then recomputed from whether
		// the online save now exists.
		if(m_menuStatus == MenuStatus.BUILD_DISPLAY && m_menuStatusPrevious == MenuStatus.BUILD_ONLINE)
		{
			if (m_btnBuildDisplayPlay)
			{
				if(ConstantObj.Instance.CheckCurrentBuildSaveExists(true))
				{
					//delete
					m_btnBuildDisplayDelete.isEnabled = true;

					//play
					m_btnBuildDisplayPlay.isEnabled = true;
				}
				else
				{
					//delete
					m_btnBuildDisplayDelete.isEnabled = false;

					//play
					m_btnBuildDisplayPlay.isEnabled = false;
				}
			}
			
			//upload - check if this is my build before I let you upload
			if(m_btnBuildDisplayUpload)
			{
				if(ConstantObj.Instance.CheckCurrentBuildSaveExists(true))
				{
					//allow upload if build active is from the device
					if(!ConstantObj.Instance.GetCurrentBuild().DeviceOwnsLayout())
					{
						m_btnBuildDisplayUpload.isEnabled = false;
					}
					else
					{
						m_btnBuildDisplayUpload.isEnabled = true;
					}
				}
				else
				{
					m_btnBuildDisplayUpload.isEnabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Runs at most once per install while online. The PlayerPrefs key is set to 1 before
	/// downloading starts, so later launches skip this whether or not the downloads succeed.
	/// Without ConstantObj the connection check is skipped.
	/// </summary>
	private void DownloadInitialLayouts()
	{
		if(ConstantObj.Instance)
		{
			if(!ConstantObj.Instance.IsConnectedToInternet())
			{
				return;
			}
		}

		//do this only when PlayerPref is 0
		if(PlayerPrefs.GetInt("DownloadDefaultLayouts", 0) == 1)
		{
			return;
		}
		
		//does not exists
		//set playerpref
		PlayerPrefs.SetInt("DownloadDefaultLayouts", 1);

		//download
		StartCoroutine(ProcessDownloadInitialLayouts());
	}

	/// <summary>
	/// Downloads a fixed list of towns one frame apart. Each town is made the current build so that
	/// GetLayoutOnlineFolder and GetLayoutOnlineFilename describe it, then its screenshot and
	/// layout downloads start. Only the last town's download shows the success notification.
	/// </summary>
	private IEnumerator ProcessDownloadInitialLayouts()
	{
		// Waiting a frame lets Awake and Start finish before the current build is replaced.
		yield return null;
		Build build = new Build();
		build.SetBuildStatus(Build.BuildStatus.ONLINE);
		build.SetID(-1);
		build.SetOnlineID(52);
		build.SetOwnerID("1");
		build.SetFileLocation("../layouts/52/52.twb");
		build.SetName("Train_Town_#1");
		build.SetVersion(1.0f);
		build.SetVotes(100);
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.SetCurrentBuild(build);
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				if(Notification.Instance)
				{
					Notification.Instance.Show("Downloading Towns for you to play!",
					                           Notification.NotificationStatus.WARNING, 0.5f, false, true);
				}
				LoadScreenshot(true);
				DownloadLayoutFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutOnlineFilename(), false);
			}
		}

		// The next town is set up a frame later, after the previous downloads have started with
		// their own build.
		yield return null;
		build = new Build();
		build.SetBuildStatus(Build.BuildStatus.ONLINE);
		build.SetID(-1);
		build.SetOnlineID(50);
		build.SetOwnerID("1");
		build.SetFileLocation("../layouts/50/50.twb");
		build.SetName("Spiral");
		build.SetVersion(1.0f);
		build.SetVotes(100);
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.SetCurrentBuild(build);
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				LoadScreenshot(true);
				DownloadLayoutFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutOnlineFilename(), false);
			}
		}

		yield return null;
		build = new Build();
		build.SetBuildStatus(Build.BuildStatus.ONLINE);
		build.SetID(-1);
		build.SetOnlineID(107);
		build.SetOwnerID("1");
		build.SetFileLocation("../layouts/107/107.twb");
		build.SetName("Blow_It_UP!");
		build.SetVersion(1.0f);
		build.SetVotes(100);
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.SetCurrentBuild(build);
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				LoadScreenshot(true);
				DownloadLayoutFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutOnlineFilename(), false);
			}
		}

		yield return null;
		build = new Build();
		build.SetBuildStatus(Build.BuildStatus.ONLINE);
		build.SetID(-1);
		build.SetOnlineID(99);
		build.SetOwnerID("1");
		build.SetFileLocation("../layouts/99/99.twb");
		build.SetName("Rocky_Railroad");
		build.SetVersion(1.0f);
		build.SetVotes(100);
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.SetCurrentBuild(build);
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				LoadScreenshot(true);
				DownloadLayoutFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutOnlineFilename(), false);
			}
		}

		yield return null;
		build = new Build();
		build.SetBuildStatus(Build.BuildStatus.ONLINE);
		build.SetID(-1);
		build.SetOnlineID(174);
		build.SetOwnerID("1");
		build.SetFileLocation("../layouts/174/174.twb");
		build.SetName("Fantasy_Fun");
		build.SetVersion(1.0f);
		build.SetVotes(100);
		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.SetCurrentBuild(build);
			if(ConstantObj.Instance.GetCurrentBuild() != null)
			{
				LoadScreenshot(true);
				DownloadLayoutFromServer(
					ConstantObj.Instance.GetLayoutOnlineFolder(),
					ConstantObj.Instance.GetLayoutOnlineFilename(), true);
			}
		}
	}
	#endregion

	/// <summary>
	/// Formats coins with group separators and at least one digit, so 1234567 shows "1,234,567" and
	/// 0 shows "0". The separator follows the current culture.
	/// </summary>
	public void UpdateCurrency()
	{
		if(m_labelCoins && ConstantObj.Instance)
		{
			m_labelCoins.text = string.Format ("{0:###,###,##0}", ConstantObj.Instance.GetCurrency());
		}
	}
}
