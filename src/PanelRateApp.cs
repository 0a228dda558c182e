/*
 * Asks players to rate the app until they answer. Every Show call counts a game in
 * EncryptedPlayerPrefs, and the panel appears only once the count exceeds m_gamesPlayedToShow and
 * no answer is stored. Yes stores the rated flag, waits a second, announces and unlocks
 * m_prefabToUnlock, then hides. No stores the same flag and hides, so either answer stops future
 * prompts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PanelRateApp : PanelBase
{
    public static PanelRateApp Instance { get; set; }

    public UIButton m_btnCheckYes;

    public UIButton m_btnCheckNo;

    public UILabel m_label;

    /// <summary>
    /// Object granted for answering Yes; when unset, Yes still marks the app rated but unlocks
    /// nothing.
    /// </summary>
    public ObjectBase m_prefabToUnlock;

    public int m_gamesPlayedToShow = 3;

    public string m_urlAndroid = string.Empty;

    public string m_urlIOS = string.Empty;

    public override void Awake()
    {
        if (PanelRateApp.Instance != null)
        {
            UnityEngine.Object.Destroy(this);
            return;
        }
        PanelRateApp.Instance = this;
        base.Awake();
    }

    private void Start()
    {
        if (PanelRateApp.Instance != this)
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
        if (PanelRateApp.Instance != this)
        {
            return;
        }
        if (SoundManager.Instance)
        {
            SoundManager.Instance.PlayButtonSound();
        }
        if (StatsController.Instance)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("OnClick", a_obj.name);
            StatsController.Instance.LogEventWithParameters("Rate Our App", dictionary);
        }
        if (a_obj == m_btnCheckYes.gameObject)
        {
            StartCoroutine(ProcessReward());
        }
        else if (a_obj == m_btnCheckNo.gameObject)
        {
            SetRateOurApp(true);
            Hide(true);
        }
    }

    private IEnumerator ProcessReward()
    {
        // The flag is stored before the delay, so the prompt stays off even if the coroutine never
        // resumes.
        SetRateOurApp(true);
        yield return new WaitForSeconds(1f);
        if (m_prefabToUnlock)
        {
            if (Notification.Instance)
            {
                Notification.Instance.Show(m_prefabToUnlock.m_name + " unlocked!", Notification.NotificationStatus.SUCCESS, -1f, false, true, false);
            }
            if (PurchaseController.Instance)
            {
                PurchaseController.Instance.UnlockListItemObject(m_prefabToUnlock.m_id);
            }
        }
        Hide(true);
    }

    /// <summary>
    /// Counts a game, then shows the panel once enough games were played and the app is not rated.
    /// </summary>
    public override void Show()
    {
        // Counting happens on every call, even after rating, so the stored count keeps rising.
        IncNumOfGamesPlayed();
        if (!HasBeenRated() && PlayedEnoughGamesForRating())
        {
            base.Show();
        }
    }

    public void SetRateOurApp(bool a_rated)
    {
        if (a_rated)
        {
            // Stored as 1 or 0 under the key that HasBeenRated reads.
            EncryptedPlayerPrefs.SetInt("RateOurApp", 1);
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("RateOurApp", 0);
        }
    }

    private void IncNumOfGamesPlayed()
    {
        SetNumOfGamesPlayed(GetNumOfGamesPlayed() + 1);
    }

    private void SetNumOfGamesPlayed(int a_games)
    {
        EncryptedPlayerPrefs.SetInt("RateOurAppNumOfGamesPlayed", a_games);
    }

    private int GetNumOfGamesPlayed()
    {
        // Defaults to 0 when nothing is stored, so the first Show stores 1.
        return EncryptedPlayerPrefs.GetInt("RateOurAppNumOfGamesPlayed", 0);
    }

    private bool PlayedEnoughGamesForRating()
    {
        // Compared with >, so at the default of 3 the panel first appears on the fourth Show call.
        if (GetNumOfGamesPlayed() > m_gamesPlayedToShow)
        {
            return true;
        }
        return false;
    }

    public bool HasBeenRated()
    {
        if (EncryptedPlayerPrefs.GetInt("RateOurApp", 0) == 1)
        {
            return true;
        }
        return false;
    }
}
