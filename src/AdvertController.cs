using UnityEngine;

/// <summary>
/// Free coins through the ad service: the offer wall and the incentive video (a finished video
/// earns m_videoRewardCoins). The two ad settings come from the server.
/// </summary>
public class AdvertController : MonoBehaviour
{
	public int m_startShowingAdsAfterLevel;
	public int m_advertFullFrequency;
	public int m_videoRewardCoins = 100;

	public static AdvertController Instance { get; set; }

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ShowOfferWall()
	{
		if(!AdService.IsOfferWallAvailable() || !AdService.ShowOfferWall())
		{
			ShowNothingAvailable("No free coin offers are available right now.");
		}
	}

	/// <summary>
	/// Plays the incentive video for the named placement; coins are given only when it was watched
	/// to the end.
	/// </summary>
	public void ShowTapJoyEvent(string a_eventName)
	{
		if(!AdService.IsVideoAvailable())
		{
			ShowNothingAvailable("No videos are available right now.");
			return;
		}
		AdService.ShowVideo(delegate(bool a_finished)
		{
			if(StatsController.Instance)
			{
				System.Collections.Generic.Dictionary<string, string> op = new System.Collections.Generic.Dictionary<string, string>();
				op.Add(a_eventName, a_finished ? "Finished" : "Not finished");
				StatsController.Instance.LogEventWithParameters("Video", op);
			}
			if(!a_finished)
			{
				return;
			}
			if(ConstantObj.Instance)
			{
				ConstantObj.Instance.AddCurrency(m_videoRewardCoins);
			}
			if(PanelCoins.Instance)
			{
				PanelCoins.Instance.VideoWatched();
			}
		});
	}

	private void ShowNothingAvailable(string a_msg)
	{
		if(Notification.Instance)
		{
			Notification.Instance.Show(a_msg, Notification.NotificationStatus.WARNING, -1f, false, true);
		}
	}
}
