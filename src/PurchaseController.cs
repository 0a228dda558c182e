/*
 * Every purchase ends in Deliver, which splits by pack kind: coin packs add currency,
 * MORE_TRIES_USE adds free tries, and any other pack is recorded as owned by OwnPack. Coin
 * purchases are settled at once against ConstantObj's balance, while store purchases deliver later
 * inside the StoreService callback. Shop rows are registered against their pack, so that owning a
 * pack (bought or restored) or unlocking a single object unlocks the matching rows still alive.
 * Ownership and the free-try count are read back from EncryptedPlayerPrefs on every query rather
 * than cached here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content packs, coin packs and free tries. Packs are bought with real money through the store
/// (which answers unpaid here) or with coins; NONE and STANDARD are always owned, owned packs are
/// kept in EncryptedPlayerPrefs.
/// </summary>
public class PurchaseController : Purchasable
{
	public delegate void UnlockPack(PackID a_packID);
	/// <summary>
	/// Raised by OwnPack after a pack is recorded as owned, both for purchases and for restores;
	/// not raised for coin packs or tries.
	/// </summary>
	public UnlockPack unlockPack;

	// Coin prices of the content packs (the server may change them)
	public int m_productIDPack1DefaultCoins = 1500000;
	public int m_productIDPack2DefaultCoins = 1500000;
	public int m_productIDPack3DefaultCoins = 1500000;
	public int m_productIDUnlockAllDefaultCoins = 3500000;
	public int m_productIDMoreTriesUseCost = 500;

	// Coins given by the coin packs
	public int m_productIDVCPack1CoinAmount = 2000;
	public int m_productIDVCPack2CoinAmount = 12000;
	public int m_productIDVCPack3CoinAmount = 30000;
	public int m_productIDVCPack4CoinAmount = 70000;

	/// <summary>
	/// m_freeTrialUseObjectsAmount is both the starting number of tries and the number that one
	/// MORE_TRIES_USE purchase adds.
	/// </summary>
	public int m_freeTrialShowObjectsAmount = 3;
	public int m_freeTrialUseObjectsAmount = 3;

	public string m_productIDPrefix = "twb_";
	public string m_pack1Name = "Pack 1";
	public string m_pack2Name = "Pack 2";
	public string m_pack3Name = "Pack 3";
	public Color m_pack1Color = new Color(1f, 0.6f, 0.6f);
	public Color m_pack2Color = new Color(0.6f, 0.8f, 1f);
	public Color m_pack3Color = new Color(0.7f, 1f, 0.6f);

	public PanelPurchase m_panelPurchasePack1;
	public PanelPurchase m_panelPurchasePack2;
	public PanelPurchase m_panelPurchasePack3;

	/// <summary>
	/// Pairs of pack and shop row; destroyed rows stay in the list until the next RemoveAll prunes
	/// them, and the same row registered twice is kept twice.
	/// </summary>
	private List<KeyValuePair<PackID, ListItemObject>> m_registeredObjects = new List<KeyValuePair<PackID, ListItemObject>>();

	public static PurchaseController Instance { get; set; }

	void Awake()
	{
		// A second controller destroys only this component, not its game object.
		if(Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private string GetProductID(PackID a_packID)
	{
		// The store id is the prefix plus the lowercased enum name, e.g. PACK_1 with "twb_" gives
		// "twb_pack_1"; RestorePurchases matches store answers against this same form.
		return m_productIDPrefix + a_packID.ToString().ToLower();
	}

	public bool IsPurchased(PackID a_packID)
	{
		if(a_packID == PackID.NONE || a_packID == PackID.STANDARD)
		{
			return true;
		}
		// The key uses the enum name, e.g. "Pack_PACK_2"; a missing key reads 0, meaning not
		// owned.
		return EncryptedPlayerPrefs.GetInt("Pack_" + a_packID, 0) == 1;
	}

	public Color GetPackColor(PackID a_packID)
	{
		switch(a_packID)
		{
		case PackID.PACK_1: return m_pack1Color;
		case PackID.PACK_2: return m_pack2Color;
		case PackID.PACK_3: return m_pack3Color;
		}
		return Color.white;
	}

	public string GetPackIDName(PackID a_packID)
	{
		switch(a_packID)
		{
		case PackID.PACK_1: return m_pack1Name;
		case PackID.PACK_2: return m_pack2Name;
		case PackID.PACK_3: return m_pack3Name;
		case PackID.MORE_TRIES_USE: return "More Tries";
		case PackID.VC_PACK_FREE: return "Free Coins";
		case PackID.VC_PACK_1: case PackID.VC_PACK_2: case PackID.VC_PACK_3: case PackID.VC_PACK_4:
			// Formats the amount with group separators, e.g. 12000 gives "12,000 Coins" (the
			// separator follows the current culture); NONE, STANDARD and any other id fall through
			// to "Standard".
			return string.Format("{0:###,###,##0} Coins", GetVCPackCoinAmount(a_packID));
		}
		return "Standard";
	}

	public int GetUnlockVCAmountForPackID(PackID a_packID)
	{
		switch(a_packID)
		{
		case PackID.PACK_1: return m_productIDPack1DefaultCoins;
		case PackID.PACK_2: return m_productIDPack2DefaultCoins;
		case PackID.PACK_3: return m_productIDPack3DefaultCoins;
		case PackID.MORE_TRIES_USE: return m_productIDMoreTriesUseCost;
		}
		// Packs without a coin price cost 0.
		return 0;
	}

	private int GetVCPackCoinAmount(PackID a_packID)
	{
		switch(a_packID)
		{
		case PackID.VC_PACK_1: return m_productIDVCPack1CoinAmount;
		case PackID.VC_PACK_2: return m_productIDVCPack2CoinAmount;
		case PackID.VC_PACK_3: return m_productIDVCPack3CoinAmount;
		case PackID.VC_PACK_4: return m_productIDVCPack4CoinAmount;
		}
		// -1 marks a pack that gives no coins; Deliver tests for a positive amount to pick the
		// coin-pack branch.
		return -1;
	}

	#region FREE TRIES
	public int GetFreeTrialUseObjects()
	{
		// Until the first write, the stored count defaults to the configured amount, so a new
		// player starts with 3 tries.
		return EncryptedPlayerPrefs.GetInt("FreeTrialUseObjects", m_freeTrialUseObjectsAmount);
	}

	public bool HasFreeTrialUseObjectsLeft()
	{
		return GetFreeTrialUseObjects() > 0;
	}

	public void UseFreeTrialUseObjects()
	{
		// Clamped so that using a try at 0 leaves 0 rather than going negative.
		EncryptedPlayerPrefs.SetInt("FreeTrialUseObjects", Mathf.Max(0, GetFreeTrialUseObjects() - 1));
	}
	#endregion

	#region PURCHASE
	/// <summary>
	/// With coins: buys when the coins suffice, else shows how many are needed. With real money:
	/// asks the store, and only a paid answer delivers.
	/// </summary>
	public void Purchase(PackID a_packID, bool a_withCoins, int a_amount)
	{
		// The attempt is logged before any check, so failed and cancelled purchases are counted
		// too.
		if(StatsController.Instance)
		{
			Dictionary<string, string> op = new Dictionary<string, string>();
			op.Add(a_withCoins ? "Coins" : "Store", a_packID.ToString());
			StatsController.Instance.LogEventWithParameters("Purchase", op);
		}

		if(a_withCoins)
		{
			if(!ConstantObj.Instance)
			{
				return;
			}
			// a_amount comes from the caller, not from GetUnlockVCAmountForPackID; the coin branch
			// returns whatever the outcome and never reaches the store.
			if(ConstantObj.Instance.CanPurchase(a_amount))
			{
				ConstantObj.Instance.RemoveCurrency(a_amount);
				Deliver(a_packID);
			}
			else if(GameController.Instance)
			{
				GameController.Instance.DisplayInvalidPurchase(a_amount, GetPackIDName(a_packID));
			}
			else if(Notification.Instance)
			{
				Notification.Instance.Show("You need " + string.Format("{0:###,###,##0}", a_amount) + " coins to unlock the " + GetPackIDName(a_packID), Notification.NotificationStatus.ERROR, 5, false, true);
			}
			return;
		}

		// These ids have no store product, so a real-money request for them does nothing.
		if(a_packID == PackID.NONE || a_packID == PackID.STANDARD || a_packID == PackID.VC_PACK_FREE || a_packID == PackID.MORE_TRIES_USE)
		{
			return;
		}
		// Delivery happens only inside this callback, so the pack stays locked until the store
		// answers.
		StoreService.Purchase(GetProductID(a_packID), delegate(string a_productID, bool a_paid)
		{
			if(a_paid)
			{
				Deliver(a_packID);
			}
			else if(Notification.Instance)
			{
				Notification.Instance.Show("The purchase of " + GetPackIDName(a_packID) + " was not completed.", Notification.NotificationStatus.ERROR, -1f, false, true);
			}
		});
	}

	private void Deliver(PackID a_packID)
	{
		// The order matters: the coin test must come first, because every non-coin pack returns -1
		// and would otherwise fall through to OwnPack.
		int coins = GetVCPackCoinAmount(a_packID);
		if(coins > 0)
		{
			if(ConstantObj.Instance)
			{
				ConstantObj.Instance.AddCurrency(coins);
			}
		}
		else if(a_packID == PackID.MORE_TRIES_USE)
		{
			// Adds to what is left, e.g. 1 try left plus 3 gives 4.
			EncryptedPlayerPrefs.SetInt("FreeTrialUseObjects", GetFreeTrialUseObjects() + m_freeTrialUseObjectsAmount);
		}
		else
		{
			OwnPack(a_packID);
		}

		if(ConstantObj.Instance)
		{
			ConstantObj.Instance.UpdateCurrencyLabels();
		}
		if(Notification.Instance)
		{
			Notification.Instance.Show(GetPackIDName(a_packID) + " purchased!", Notification.NotificationStatus.SUCCESS, -1f, false, true);
		}
	}

	private void OwnPack(PackID a_packID)
	{
		EncryptedPlayerPrefs.SetInt("Pack_" + a_packID, 1);
		// Pruning first keeps Unlock from being called on rows whose objects were destroyed since
		// they registered.
		m_registeredObjects.RemoveAll(r => !r.Value);
		foreach(KeyValuePair<PackID, ListItemObject> r in m_registeredObjects)
		{
			if(r.Key == a_packID)
			{
				r.Value.Unlock();
			}
		}
		if(unlockPack != null)
		{
			unlockPack(a_packID);
		}
	}

	/// <summary>
	/// Gives back the packs the store says were paid earlier.
	/// </summary>
	public void RestorePurchases()
	{
		StoreService.RestorePurchases(delegate(List<string> a_productIDs)
		{
			// Walks PACK_1 to PACK_3 by enum order, so only content packs are restored, never
			// coins or tries; a null list restores nothing.
			for(PackID p = PackID.PACK_1; p <= PackID.PACK_3; p++)
			{
				if(a_productIDs != null && a_productIDs.Contains(GetProductID(p)))
				{
					OwnPack(p);
				}
			}
		});
	}
	#endregion

	#region LIST ITEMS
	/// <summary>
	/// Keeps the row to unlock when its pack is bought; a row whose object was unlocked on its own
	/// is unlocked now.
	/// </summary>
	public void RegisterObject(PackID a_packID, ListItemObject a_item)
	{
		if(!a_item)
		{
			return;
		}
		m_registeredObjects.RemoveAll(r => !r.Value);
		m_registeredObjects.Add(new KeyValuePair<PackID, ListItemObject>(a_packID, a_item));
		// Catches rows created after their object was unlocked, since UnlockListItemObject only
		// reaches rows registered at that moment.
		if(a_item.m_prefabToSpawn && IsObjectUnlocked(a_item.m_prefabToSpawn.m_id))
		{
			a_item.Unlock();
		}
	}

	/// <summary>
	/// True once the object was unlocked on its own (UnlockListItemObject).
	/// </summary>
	public bool IsObjectUnlocked(int a_id)
	{
		// Keyed by the object's m_id, independent of pack ownership.
		return EncryptedPlayerPrefs.GetInt("UnlockedObject_" + a_id, 0) == 1;
	}

	/// <summary>
	/// Unlocks one object (bought with coins or given as a reward) for good.
	/// </summary>
	public void UnlockListItemObject(int a_id)
	{
		EncryptedPlayerPrefs.SetInt("UnlockedObject_" + a_id, 1);
		m_registeredObjects.RemoveAll(r => !r.Value);
		foreach(KeyValuePair<PackID, ListItemObject> r in m_registeredObjects)
		{
			if(r.Value.m_prefabToSpawn && r.Value.m_prefabToSpawn.m_id == a_id)
			{
				r.Value.Unlock();
			}
		}
	}
	#endregion

	#region UI
	public void ShowPack(PackID a_packID)
	{
		PanelPurchase panel = null;
		switch(a_packID)
		{
		case PackID.PACK_1: panel = m_panelPurchasePack1; break;
		case PackID.PACK_2: panel = m_panelPurchasePack2; break;
		case PackID.PACK_3: panel = m_panelPurchasePack3; break;
		}
		if(panel)
		{
			// Only PACK_1 to PACK_3 have panels; for any other id nothing is shown.
			panel.SetPrice(StoreService.GetPrice(GetProductID(a_packID)));
			panel.Show();
		}
	}

	public void SetupPurchaseItemPack(PurchaseItemPack a_item)
	{
		if(!a_item)
		{
			return;
		}
		if(a_item.m_packID == PackID.VC_PACK_FREE)
		{
			// The free pack shows "FREE" with -1 as its coin amount and does not ask the store for
			// a price.
			a_item.Setup("FREE", -1, GetPackIDName(a_item.m_packID));
			return;
		}
		string price = StoreService.GetPrice(GetProductID(a_item.m_packID));
		// A missing store price shows as empty text; for a non-coin pack the amount passed on is
		// -1.
		a_item.Setup(price ?? string.Empty, GetVCPackCoinAmount(a_item.m_packID), GetPackIDName(a_item.m_packID));
	}
	#endregion
}
