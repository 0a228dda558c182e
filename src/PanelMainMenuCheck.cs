/*
 * Asks the user to confirm a main-menu action (deleting a player or a town, uploading or
 * downloading a town) and carries it out on Yes. Callers go through Show(status, ...), which picks
 * the prompt text, stores the player, build and list items as shared state, and disables Yes for
 * uploads or downloads when there is no internet connection. OnClickBtn then branches on the
 * stored status, calls into ConstantObj and MainMenu, clears the state with Reset and hides the
 * panel. No only hides, leaving the stored state for the next Show to overwrite.
 */
using System;
using UnityEngine;

public class PanelMainMenuCheck : PanelBase
{
	/// <summary>
	/// Selects which branch OnClickBtn runs on Yes; NONE, set by Reset, matches no branch, so Yes
	/// then only hides the panel.
	/// </summary>
	public enum Status
	{
		NONE,
		DELETE_PLAYER,
		DELETE_BUILD,
		DELETE_BUILD_FROM_DISPLAY,
        UPLOAD,
        DOWNLOAD
	}

	/// <summary>
	/// Set by the first instance to wake; later instances remove their own component in Awake.
	/// </summary>
	public static PanelMainMenuCheck Instance { get; set; }

	public UIButton m_btnCheckYes;

	public UIButton m_btnCheckNo;

	public UILabel m_label;

	private Player m_currentPlayer;

	private Build m_currentBuild;

	private ListItemPlayer m_currentListItemPlayer;

	private ListItemBuild m_currentListItemBuild;

	private PanelMainMenuCheck.Status m_status;

	/// <summary>
	/// Label text as authored in the scene, captured in Awake so Show can restore it when no build
	/// is given.
	/// </summary>
	private string m_originalMsg = string.Empty;

	public override void Awake()
	{
		// Destroy(this) removes only this component, not its GameObject, so a duplicate panel
		// object stays in the scene without this script.
		if (PanelMainMenuCheck.Instance != null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		PanelMainMenuCheck.Instance = this;
		if (m_label)
		{
			m_originalMsg = m_label.text;
		}
		base.Awake();
	}

	private void Start()
	{
		// Only the registered instance subscribes, so the buttons never get handlers from a
		// duplicate.
		if (PanelMainMenuCheck.Instance != this)
		{
			return;
		}
		if (m_btnCheckYes)
		{
			UIEventListener.Get(m_btnCheckYes.gameObject).onClick += OnClickBtn;
		}
		if (m_btnCheckNo)
		{
			UIEventListener.Get(m_btnCheckNo.gameObject).onClick += OnClickBtn;
		}
	}

	private void OnClickBtn(GameObject a_obj)
	{
		if (PanelMainMenuCheck.Instance != this)
		{
			return;
		}
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
		if (a_obj == m_btnCheckYes.gameObject)
		{
			if (m_status == PanelMainMenuCheck.Status.DELETE_PLAYER)
			{
				if (ConstantObj.Instance)
				{
					ConstantObj.Instance.DeletePlayer(m_currentPlayer);
					if (MainMenu.Instance)
					{
						MainMenu.Instance.RefreshPlayerScrollList();
					}
					if (m_currentListItemPlayer)
					{
						m_currentListItemPlayer.Kill();
					}
				}
			}
			else if (m_status == PanelMainMenuCheck.Status.DELETE_BUILD)
			{
                if (ConstantObj.Instance && MainMenu.Instance && m_currentBuild != null)
				{
                    // For an online town or a local copy of one, the row is switched to its online
                    // look, a local copy's row is then destroyed outright, and the online list is
                    // rebuilt.
                    if (m_currentBuild.IsOnline() || m_currentBuild.IsOnlineLocal())
					{
                        ConstantObj.Instance.DeleteBuild(m_currentBuild, null, false);
						if (m_currentListItemBuild)
						{
							m_currentListItemBuild.SetupAsOnline();
						}
                        if (m_currentBuild.IsOnlineLocal() && m_currentListItemBuild)
						{
							m_currentListItemBuild.Kill();
						}
						MainMenu.Instance.RefreshBuildOnlineScrollList();
					}
					else
					{
						// A purely local town: delete it, rebuild the local list, then destroy its
						// row.
						ConstantObj.Instance.DeleteBuild(m_currentBuild, null, false);
						MainMenu.Instance.RefreshBuildScrollList();
						if (m_currentListItemBuild)
						{
							m_currentListItemBuild.Kill();
						}
					}
				}
			}
			else if (m_status == PanelMainMenuCheck.Status.DELETE_BUILD_FROM_DISPLAY)
			{
                if (ConstantObj.Instance && MainMenu.Instance)
				{
					if (m_currentBuild != null)
					{
                        // After deleting, an online build returns to the previous menu after a
                        // 4-second delay, a local one returns at once.
                        if (m_currentBuild.IsOnline() || m_currentBuild.IsOnlineLocal())
						{
                            ConstantObj.Instance.DeleteBuild(m_currentBuild, null, false);
							MainMenu.Instance.ChangeMenuStatusDelay(MainMenu.Instance.GetPreviousMenuStatus(), 4f);
						}
						else
						{
                            ConstantObj.Instance.DeleteBuild(m_currentBuild, null, false);
							MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
						}
					}
					else
					{
						// With no build there is nothing to delete, so the panel just goes back to
						// the previous menu.
						MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
					}
				}
			}
            else if (m_status == PanelMainMenuCheck.Status.UPLOAD)
            {
                if (ConstantObj.Instance && MainMenu.Instance)
                {
                    if (m_currentBuild != null)
                    {
                        // The upload call takes no build; m_currentBuild only decides whether it
                        // runs or the menu steps back.
                        ConstantObj.Instance.UploadLayoutFile();
                    }
                    else
                    {
                        MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
                    }
                }
            }
            else if (m_status == PanelMainMenuCheck.Status.DOWNLOAD)
            {
                if (ConstantObj.Instance && MainMenu.Instance)
                {
                    if (m_currentBuild != null)
                    {
                        // A town whose build is not compatible with the app's current content
                        // version is refused with an error notification instead of being
                        // downloaded.
                        if (m_currentBuild.IsBuildVersionCompatible(ConstantObj.Instance.m_currentContentVersion))
                        {
                            MainMenu.Instance.LoadScreenshot(true);
                            MainMenu.Instance.DownloadLayoutFromServer(ConstantObj.Instance.GetLayoutOnlineFolder(), ConstantObj.Instance.GetLayoutOnlineFilename(), true);
                        }
                        else if (Notification.Instance)
                        {
                            Notification.Instance.Show("Application update required to download Town \"" + m_currentBuild.GetName() + "\"", Notification.NotificationStatus.ERROR, 5f, false, true, true);
                        }
                    }
                    else
                    {
                        MainMenu.Instance.ChangeMenuStatus(MainMenu.Instance.GetPreviousMenuStatus());
                    }
                }
            }
			// Every Yes clears the stored target before hiding, so the status is NONE until the
			// next Show.
			this.Reset();
			Hide(true);
		}
		else if (a_obj == m_btnCheckNo.gameObject)
		{
			// No hides without Reset; the fields keep their values until the next Show replaces
			// them.
			this.Hide(true);
		}
	}

	/// <summary>
	/// Without a build (DELETE_PLAYER) the label shows the message as authored.
	/// </summary>
	public void Show(PanelMainMenuCheck.Status a_status, Player a_player = null, Build a_build = null, ListItemPlayer a_currentListItemPlayer = null, ListItemBuild a_currentListItemBuild = null)
	{
        // The label is set in layers, each overriding the last: a delete prompt by build kind,
        // then an upload or download prompt by status, then a no-connection notice. Example:
        // DOWNLOAD with an online build first gets the delete-local-copy text, which the DOWNLOAD
        // branch replaces with the download prompt.
        if (a_build == null)
        {
            m_label.text = m_originalMsg;
        }
        else if (a_build.IsLocal())
        {
            m_label.text = "Delete Town \"" + a_build.GetName() + "\"?";
        }
        else if (a_build.IsOnline() || a_build.IsOnlineLocal())
        {
            m_label.text = "Delete local copy of online Town \"" + a_build.GetName() + "\"?";
        }
        m_status = a_status;

        if (m_status == Status.UPLOAD)
        {
            m_label.text = "Upload your Town \"" + a_build.GetName() + "\" to share with others?";
        }
        else if (m_status == Status.DOWNLOAD)
        {
            m_label.text = "Download Town \"" + a_build.GetName() + "\"?";
        }

		m_currentPlayer = a_player;
		m_currentBuild = a_build;
		m_currentListItemPlayer = a_currentListItemPlayer;
		m_currentListItemBuild = a_currentListItemBuild;

		// Yes is re-enabled on every Show because an earlier offline upload or download may have
		// hidden it.
		if (m_btnCheckYes)
		{
			m_btnCheckYes.gameObject.SetActive(true);
		}

        if (m_status == PanelMainMenuCheck.Status.UPLOAD || m_status == PanelMainMenuCheck.Status.DOWNLOAD)
        {
            // When ConstantObj is missing, the connection is not checked and Yes stays available.
            if (ConstantObj.Instance && !ConstantObj.Instance.IsConnectedToInternet())
            {
                m_label.text = "An internet connection is needed to perform this action.";
                if (m_btnCheckYes)
                {
                    m_btnCheckYes.gameObject.SetActive(false);
                }
            }
        }

		// The parameterless base Show displays the panel only after all state and text are in
		// place.
		Show();
	}

	/// <summary>
	/// Goes back to NONE and drops the references; the label is left as is, since Show rewrites it.
	/// </summary>
	private void Reset()
	{
		m_status = PanelMainMenuCheck.Status.NONE;
		m_currentPlayer = null;
		m_currentBuild = null;
		m_currentListItemPlayer = null;
		m_currentListItemBuild = null;
	}
}
