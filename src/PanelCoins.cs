/*
 * Single-instance coin shop panel that wires its buttons on Start and makes closing a two-step
 * affair. When the offer wall is not loaded, closing hides the pack container and shows the
 * free-coins panel, whose own close button then hides both panels. The watch-video button asks
 * AdvertController for an incentive event, and VideoWatched changes the free-coins text until the
 * shop is shown again.
 */
using UnityEngine;
using System.Collections;

public class PanelCoins : PanelBase
{
	public static PanelCoins Instance{get; set;}

	public PurchaseItemPack[] m_purchaseItemPacks;

	public Transform m_vCContainer;
	public UIButton m_btnClose;

	public PanelBase m_panelFreeCoins;
	public UIButton m_btnWatchVideoFreeCoins;
	public UIButton m_btnCloseFreeCoins;
	public UILabel m_labelFreeCoins;
	public bool m_offerWallLoaded;
	private string m_labelFreeCoinsOriginalText = string.Empty;

	public override void Awake()
	{
		// A second instance removes only this component and leaves the first in place.
		if (Instance != null)
		{
			Destroy(this);
			return;
		}
		Instance = this;

		// The label text is cached before base.Awake, which may deactivate the panel.
		m_labelFreeCoinsOriginalText = m_labelFreeCoins.text;

		base.Awake();
	}

	IEnumerator Start()
	{
		if (Instance != this)
		{
			yield break;
		}

		if (m_btnClose)
		{
			UIEventListener.Get(m_btnClose.gameObject).onClick += OnClick;
		}
		if (m_btnWatchVideoFreeCoins)
		{
			UIEventListener.Get(m_btnWatchVideoFreeCoins.gameObject).onClick += OnClick;
		}
		if (m_btnCloseFreeCoins)
		{
			UIEventListener.Get(m_btnCloseFreeCoins.gameObject).onClick += OnClick;
		}

		if (!ServerData.Instance)
		{
			yield break;
		}
		
		// Waits for server data to arrive; nothing further happens after it.
		while(ServerData.Instance.m_serverDataRetrieved == false)
		{
			yield return null;
		}
	}

	private void OnDestroy()
	{
		if (m_btnClose)
		{
			UIEventListener.Get(m_btnClose.gameObject).onClick -= OnClick;
		}
	}

	private void OnClick(GameObject a_obj)
	{
		if (Instance != this)
		{
			return;
		}

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
		
		if (a_obj == m_btnClose.gameObject)
		{
			Hide();
		}
		else if (a_obj == m_btnWatchVideoFreeCoins.gameObject)
		{
			if (AdvertController.Instance)
			{
				AdvertController.Instance.ShowTapJoyEvent("coin_exit_vc_wall_incentive");
			}
		}
		else if (a_obj == m_btnCloseFreeCoins.gameObject)
		{
			HideFull();
		}
	}

	/// <summary>
	/// Shows the shop with its packs and the free-coins text as authored.
	/// </summary>
	public override void Show()
	{
		if (m_vCContainer)
		{
			m_vCContainer.gameObject.SetActive(true);
		}
		if (m_labelFreeCoins)
		{
			m_labelFreeCoins.text = m_labelFreeCoinsOriginalText;
		}
		base.Show();
	}

	public override void Hide(bool a_disableObj = true)
	{
		if (!gameObject.activeSelf)
		{
			//already disabled
			return;
		}

		// Without a loaded offer wall, closing keeps this panel active and swaps to the free-coins
		// view instead of fading out.
		if (!m_offerWallLoaded)
		{
			if (m_vCContainer)
			{
				m_vCContainer.gameObject.SetActive(false);
			}
			
			if (m_panelFreeCoins)
			{
				m_panelFreeCoins.Show();
			}
		}
		else
		{
			HideFull();
		}
	}

	private void HideFull()
	{
		if (m_panelFreeCoins)
		{
			m_panelFreeCoins.Hide();
		}
		base.Hide();
	}

	public void VideoWatched()
	{
		if (m_labelFreeCoins)
		{
			m_labelFreeCoins.text = "Watch another video to earn more coins?"; 
		}
	}
}
