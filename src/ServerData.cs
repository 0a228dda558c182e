/*
 * Keeps one persistent ServerData component that downloads a JSON settings reply from
 * m_serverDataURL and spreads its values into its own fields, into PurchaseController,
 * AdvertController, StatsController and ConstantObj, and into PlayerPrefs. Awake claims the static
 * Instance, Start makes the first GetServerData call, and GetServerData throttles calls by
 * m_updateDelay minutes and starts the ProcessGetServerData coroutine unless one is already
 * running. The coroutine waits for connectivity, fetches, then parses the facebook,
 * object_coin_values, ios and android sections in that order, so a later section overwrites what
 * an earlier one set on the targets they share. The nag screen and in-game ad setters compare
 * incoming image and URL text with the copies in PlayerPrefs to decide whether to store them,
 * reset a seen flag and start an image coroutine. GetCoinValueOnObject answers lookups from the
 * list rebuilt by the last object_coin_values section.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Meant to exist once: a second copy removes itself in Awake, and both Start and GetServerData
/// compare Instance against this before doing any work.
/// </summary>
public class ServerData : MonoBehaviour
{
	/// <summary>
	/// Busy flag for ProcessGetServerData: GetServerData sets it before starting the coroutine, and
	/// the coroutine clears it at its end, so a second fetch is not started while one is running.
	/// </summary>
	bool m_transitioningGetServerData;
	/// <summary>
	/// These per-platform values are filled from the matching section's delay_ads_till_level and
	/// enable_nag_screen keys; the defaults stand until a reply includes that section.
	/// </summary>
	public int m_facebookDelayAdsTillLevel;
	public bool m_facebookEnableNagScreen;
	public int m_iOSDelayAdsTillLevel;
	public bool m_iOSEnableNagScreen;
	public int m_androidDelayAdsTillLevel;
	public bool m_androidEnableNagScreen;
	/// <summary>
	/// Read at the start of each fetch, so a change made here takes effect on the next fetch, not
	/// on one already running.
	/// </summary>
	public string m_serverDataURL = string.Empty;
	/// <summary>
	/// False from the moment a fetch starts until its reply is parsed without an exception; a
	/// request error or a parse exception leaves it false until a later fetch succeeds.
	/// </summary>
	public bool m_serverDataRetrieved;
	/// <summary>
	/// Holds the earliest time the next fetch may start, not the time of the last one: Awake sets
	/// it to now, and GetServerData moves it to now plus m_updateDelay minutes whenever it passes
	/// the time check.
	/// </summary>
	public System.DateTime m_lastUpdated;
	/// <summary>
	/// The members carry the implicit numbers 0 and 1, which the ff_forward= parse in the nag
	/// screen setters depends on when it casts an int to this type.
	/// </summary>
	public enum InGameURLForwarding
	{
		EXTERTNAL,
		SHOP,
	}
	/// <summary>
	/// Shared by all three nag screen setters; whichever one runs last with a URL containing the
	/// prefix decides it, and without such a URL it keeps its previous value, starting at the first
	/// member.
	/// </summary>
	public InGameURLForwarding m_inGameURLForwarding;

	//Facebook
	public bool m_facebookEnableAds = true;
	public bool m_facebookNoAdsIfPurchaseMade = true;
	/// <summary>
	/// Replaced by the list objects MiniJSON built from the reply each time a facebook section is
	/// parsed, not copied item by item.
	/// </summary>
	public List<object> m_facebookAdCompanies = new List<object>();
	public List<object> m_facebookAdCompaniesUsage = new List<object>();

	//iOS
	public bool m_iOSEnableAds = true;
	public bool m_iOSNoAdsIfPurchaseMade = true;
	public bool m_iOSEnableIncentives = true;
	/// <summary>
	/// The iOS banner, full-screen and incentive lists are each replaced by the reply's list
	/// whenever an ios section is parsed; the Android lists below follow the same rule for the
	/// android section.
	/// </summary>
	public List<object> m_iOSAdCompaniesBanners = new List<object>();
	public List<object> m_iOSAdCompaniesBannersUsage = new List<object>();
	public List<object> m_iOSAdCompaniesFull = new List<object>();
	public List<object> m_iOSAdCompaniesFullUsage = new List<object>();
	public List<object> m_iOSIncentives = new List<object>();
	public List<object> m_iOSIncentivesUsage = new List<object>();

	//Android
	public bool m_androidEnableAds = true;
	public bool m_androidNoAdsIfPurchaseMade = true;
	public bool m_androidEnableIncentives = true;
	public List<object> m_androidAdCompaniesBanners = new List<object>();
	public List<object> m_androidAdCompaniesBannersUsage = new List<object>();
	public List<object> m_androidAdCompaniesFull = new List<object>();
	public List<object> m_androidAdCompaniesFullUsage = new List<object>();
	public List<object> m_androidIncentives = new List<object>();
	public List<object> m_androidIncentivesUsage = new List<object>();

	/// <summary>
	/// Minutes added to m_lastUpdated by GetServerData. With the default 5, calls at minute 0 and
	/// minute 3 give one fetch, and a call at minute 5 or later gives another.
	/// </summary>
	public int m_updateDelay = 5;
	/// <summary>
	/// Default kept until a facebook, ios or android section is parsed; each of those sections
	/// overwrites it, so the last one present in the reply wins.
	/// </summary>
	public float m_unlockLevelStarPercentage = 0.8f;
	/// <summary>
	/// The reply gives these as whole numbers read with int.Parse, widened into these float fields;
	/// they are set only while ConstantObj.Instance exists.
	/// </summary>
	public float m_lockObjectTimerMin = 60.0f;
	public float m_lockObjectTimerMax = 90.0f;

	public Texture2D m_facebookNagScreenImage;
	public Texture2D m_iOSNagScreenImage;
	public Texture2D m_androidNagScreenImage;

	bool m_transitioningInGameAdImage;
	bool m_transitioningFacebookNagScreenImage;
	bool m_transitioningiOSNagScreenImage;
	bool m_transitioningAndroidNagScreenImage;
 
	/// <summary>
	/// Holds ServerDataVC entries built from the object_coin_values section; it is cleared and
	/// rebuilt each time that section is present, so ids from an older reply do not remain.
	/// </summary>
	public ArrayList m_serverDataObjCoinValues = new ArrayList();
	/// <summary>
	/// Prefix searched for in nag screen URLs; the text after it is read as an InGameURLForwarding
	/// number.
	/// </summary>
	string m_forwardStrSearch = "ff_forward=";
 
    /// <summary>
    /// Destroys the whole GameObject, unlike the duplicate check in Awake, which removes only this
    /// component.
    /// </summary>
    public void Kill()
    {
    	Destroy(gameObject);
    }
    	
	/// <summary>
	/// Backing field for Instance; the first ServerData to run Awake stores itself here.
	/// </summary>
	static ServerData _instance;
	public static ServerData Instance 
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
    void Awake()
    {
		// A later copy, for example one placed in a scene loaded afterwards, destroys only its own
		// component and returns before touching Instance or the stored ad image.
		if(ServerData.Instance != null)
		{
			Destroy(this);
			return;
		}
	
		ServerData.Instance = this;
		// Keeps the object across scene loads, so the fetched settings and the Instance reference
		// stay valid after a scene change.
		DontDestroyOnLoad(this);
		
		// Setting the stamp to now lets the first GetServerData, made from Start, pass the time
		// check at once.
		m_lastUpdated = System.DateTime.Now;
		// Clears only the stored in-game ad image key on every launch, so the first reply's
		// non-empty image text counts as new and starts ProcessInGameAdImage even when it matches
		// last session's value.
		ClearInGameAdImage();
	}
	
    /// <summary>
    /// Declared as a coroutine, but it only runs the guard and the first GetServerData call in a
    /// single step.
    /// </summary>
    IEnumerator Start()
    {
		// Keeps any instance other than the recorded one from starting a fetch.
		if(ServerData.Instance != this)
			yield break;	
		
		GetServerData();
	}
	
	/// <summary>
	/// Linear search of m_serverDataObjCoinValues for the first entry whose m_id equals a_id,
	/// returning its m_currency; it returns -1 when nothing matches, including before any reply has
	/// arrived. Entries are read with an as cast, and only ServerDataVC objects are added to the
	/// list in this file.
	/// </summary>
	public int GetCoinValueOnObject(int a_id)
	{
		for(int i = 0; i < m_serverDataObjCoinValues.Count; ++i)
		{
			ServerDataVC tempVC = m_serverDataObjCoinValues[i] as ServerDataVC;
		
			if(tempVC.m_id == a_id)
			{
				return tempVC.m_currency;
			}
		}
	
		return -1;
	}
	
	/// <summary>
	/// Entry point for fetching, which callers can call repeatedly: it is throttled by time and by
	/// the busy flag.
	/// </summary>
	public void GetServerData()
	{
		if(ServerData.Instance != this)
			return;	

		// Before the stamp the call returns with no effect at all.
		if(System.DateTime.Now < m_lastUpdated)
			return;

		// The stamp moves forward even when a fetch is already running and none starts below, so
		// that call still uses up a delay window. Example: a call at minute 0 with m_updateDelay 5
		// blocks every call until minute 5.
		m_lastUpdated = System.DateTime.Now;
		m_lastUpdated = m_lastUpdated.AddMinutes(m_updateDelay);

		if(!m_transitioningGetServerData)
		{
			// Cleared here rather than in the coroutine, so readers see false for the whole time a
			// fetch is in progress.
			m_serverDataRetrieved = false;
			m_transitioningGetServerData = true;
			StartCoroutine(ProcessGetServerData());
		}
	}
	
	/// <summary>
	/// Runs one fetch: waits for connectivity, requests m_serverDataURL with WWW, and on success
	/// parses the JSON reply into fields and other controllers. The busy flag is cleared one frame
	/// after the result is handled.
	/// </summary>
	IEnumerator ProcessGetServerData()
	{
		// Polls once per frame while ConstantObj reports no connection; when ConstantObj.Instance
		// is missing, the wait ends at once.
		while(ConstantObj.Instance && !ConstantObj.Instance.IsConnectedToInternet())
			yield return null;
		
		string url = m_serverDataURL;	

		if(ConstantObj.Instance.m_debug)
			print("URL: " + url);
		
		WWW www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the download finishes or fails.
		yield return www;
	
		// On a request error nothing is parsed: every field keeps the value from the previous
		// reply or its default, and m_serverDataRetrieved stays false.
		if(www.error != null)
		{
			if(ConstantObj.Instance.m_debug)
				print("www.error: " + www.error);
		}
		else
		{
			if(ConstantObj.Instance.m_debug)
				print("ProcessGetServerData Load, Results = " + www.text);
			
			// A reply that is not a settings object, or a section with a missing key or a value
			// that does not parse, ends the parse in the catch below: the sections before it stay
			// applied, nothing counts as retrieved, and the busy flag is still cleared.
			try
			{
			// An empty body skips every section yet still counts as retrieved.
			if(www.text != string.Empty)
			{
				// MiniJSON returns a Dictionary for a JSON object; any other top-level value
				// becomes null through the as cast.
				Dictionary<string, object> dictRoot = Json.Deserialize(www.text) as Dictionary<string, object>;
				
				//Facebook
                object rootObj;
                // Sections run in the order facebook, object_coin_values, ios, android. Coin
                // packs, ad start level, full-ad frequency, star percentage, the stats flag, beta
                // builds, free trial amounts and lock timers are written again by the ios and
                // android sections when those are present.
                if (dictRoot.TryGetValue("facebook", out rootObj))
				{
					Dictionary<string, object> dictObj = (Dictionary<string, object>)rootObj;
					
					// Entries map by position to coin packs 1 to 4: with [100, 250] only packs 1
					// and 2 change. A fifth entry or later is still parsed, and must still be a
					// number, but is assigned nowhere. Each entry goes through ToString and
					// int.Parse, so a JSON number and a numeric string both work.
					List<object> coins = (List<object>)dictObj["currency1"];
					for(int cIndex = 0; cIndex < coins.Count; ++cIndex)
					{
						int coinAmount = int.Parse(coins[cIndex].ToString());
						
						if(PurchaseController.Instance)
						{
							switch(cIndex)
							{
								case 0: PurchaseController.Instance.m_productIDVCPack1CoinAmount = coinAmount;	break;
								case 1: PurchaseController.Instance.m_productIDVCPack2CoinAmount = coinAmount;	break;
								case 2:	PurchaseController.Instance.m_productIDVCPack3CoinAmount = coinAmount;	break;
								case 3: PurchaseController.Instance.m_productIDVCPack4CoinAmount = coinAmount;	break;
							}
						}
						
						if(ConstantObj.Instance.m_debug)
							print("coins[" + cIndex + "]: " + coins[cIndex]);
					}
																																																																								
					// The reply's list object becomes the field; the debug loop below only prints
					// it.
					m_facebookAdCompanies = (List<object>)dictObj["ad_companies"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_facebookAdCompanies.Count; ++cIndex)
							print("m_facebookAdCompanies[" + cIndex + "]: " + m_facebookAdCompanies[cIndex]);

					m_facebookAdCompaniesUsage = (List<object>)dictObj["ad_companies_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_facebookAdCompaniesUsage.Count; ++cIndex)
							print("m_facebookAdCompaniesUsage[" + cIndex + "]: " + m_facebookAdCompaniesUsage[cIndex]);
					
					// A JSON true reaches bool.Parse as the text "True" through ToString, which it
					// accepts; a string such as "yes" makes it throw.
					m_facebookEnableAds = bool.Parse(dictObj["enable_ads"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_facebookEnableAds: " + m_facebookEnableAds);
					
					// Without an AdvertController the key is not read at all, so a reply lacking
					// it parses fine in that case.
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_startShowingAdsAfterLevel = int.Parse(dictObj["start_showing_ads_after_level"].ToString());	
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_startShowingAdsAfterLevel: " + AdvertController.Instance.m_startShowingAdsAfterLevel);
					}

					m_facebookNoAdsIfPurchaseMade = bool.Parse(dictObj["no_ads_if_purchase_made"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_facebookNoAdsIfPurchaseMade: " + m_facebookNoAdsIfPurchaseMade);
					
					m_facebookDelayAdsTillLevel = int.Parse(dictObj["delay_ads_till_level"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_facebookDelayAdsTillLevel: " + m_facebookDelayAdsTillLevel);
										
					// The in-game ad image and URL are read only in the facebook section; the ios
					// and android sections leave the in-game ad alone.
					string facebookInGameAdImage = dictObj["in-game_ad_image"].ToString();
					if(ConstantObj.Instance.m_debug)
						print("facebookInGameAdImage: " + facebookInGameAdImage);
					
					string facebookInGameAdURL = dictObj["in-game_ad_url"].ToString();	
					if(ConstantObj.Instance.m_debug)
						print("facebookInGameAdURL: " + facebookInGameAdURL);
					
					// SetInGameAdImage compares these with the PlayerPrefs copies before
					// overwriting them.
					SetInGameAdImage(facebookInGameAdImage, facebookInGameAdURL);
												
					m_facebookEnableNagScreen = bool.Parse(dictObj["enable_nag_screen"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_facebookEnableNagScreen: " + m_facebookEnableNagScreen);
					
					string facebookNagScreenImage = dictObj["nag_screen_ad_image"].ToString();
					if(ConstantObj.Instance.m_debug)
						print("facebookNagScreenImage: " + facebookNagScreenImage);
					
					string facebookNagScreenURL = dictObj["nag_screen_ad_url"].ToString();	
					if(ConstantObj.Instance.m_debug)
						print("facebookNagScreenURL: " + facebookNagScreenURL);
					
					// May return early without storing anything when this exact image and URL were
					// already marked as seen.
					SetFacebookNagScreen(facebookNagScreenImage, facebookNagScreenURL);
					
					// float.Parse with no culture argument reads the text using the device's
					// current culture.
					m_unlockLevelStarPercentage = float.Parse(dictObj["unlock_level_star_percentage"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_unlockLevelStarPercentage: " + m_unlockLevelStarPercentage);
					
					if(StatsController.Instance)
					{
						StatsController.Instance.m_mixpanelEnabled = bool.Parse(dictObj["mixpanel_enabled"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("StatsController.Instance.m_mixpanelEnabled: " + StatsController.Instance.m_mixpanelEnabled);
					}
					
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_advertFullFrequency = int.Parse(dictObj["advert_full_frequency"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_advertFullFrequency: " + AdvertController.Instance.m_advertFullFrequency);
					}
					
					// The debug prints throughout also use ConstantObj.Instance; this test only
					// decides whether the beta flag, free trial amounts and lock timers are read.
					if(ConstantObj.Instance)
					{
						ConstantObj.Instance.SetDisableBetaBuilds(bool.Parse(dictObj["disable_beta_builds"].ToString()));	
						if(ConstantObj.Instance.m_debug)
							print("disable_beta_builds: " + ConstantObj.Instance.GetDisableBetaBuilds());
						
						if(PurchaseController.Instance)
						{
							PurchaseController.Instance.m_freeTrialShowObjectsAmount = int.Parse(dictObj["free_trial_show_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_show_objects: " + PurchaseController.Instance.m_freeTrialShowObjectsAmount);
							
							PurchaseController.Instance.m_freeTrialUseObjectsAmount = int.Parse(dictObj["free_trial_use_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_use_objects: " + PurchaseController.Instance.m_freeTrialUseObjectsAmount);
						}
						
						// The text goes through int.Parse and is then widened to the float field:
						// "75" gives 75.0, while "75.5" throws.
						m_lockObjectTimerMin = int.Parse(dictObj["lock_object_timer_min"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_min: " + m_lockObjectTimerMin);
						
						m_lockObjectTimerMax = int.Parse(dictObj["lock_object_timer_max"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_max: " + m_lockObjectTimerMax);
					}
				}
				
				//Object Values
				if (dictRoot.TryGetValue("object_coin_values", out rootObj))
				{
					// Cleared before any entry is parsed, so a failure partway through leaves only
					// the entries added so far.
					m_serverDataObjCoinValues.Clear();
					Dictionary<string, object> dictObj = (Dictionary<string, object>)rootObj;

					// For each index with no plain numeric key, the current fallback ID is tried,
					// counting up from 10001.
					int fallbackID = 10001;
					// dictObj.Count also counts the six named keys read below, so the loop runs up
					// to Count - 1. Example: keys "1", "2", "3", "10001" plus the six named ones
					// give Count 10; indexes 1 to 3 match directly, index 4 misses and finds
					// "10001" (fallback moves to 10002), and indexes 5 to 9 miss both and add
					// nothing.
					for(int oIndex = 1; oIndex < dictObj.Count; ++oIndex)
					{
						object rootObjCoinValues;
						if (dictObj.TryGetValue(oIndex.ToString(), out rootObjCoinValues))
						{
							int currency = int.Parse(rootObjCoinValues.ToString());
							
							if(ConstantObj.Instance.m_debug)
								print("ID: " + oIndex + " | currency: " + currency);
							
							ServerDataVC tempServerData = new ServerDataVC();
							// The key number becomes m_id, which GetCoinValueOnObject matches
							// against.
							tempServerData.m_id = oIndex;
							tempServerData.m_currency = currency;
							m_serverDataObjCoinValues.Add(tempServerData);
						}
						else if (dictObj.TryGetValue(fallbackID.ToString(), out rootObjCoinValues))
						{
							int currency = int.Parse(rootObjCoinValues.ToString());
							
							if(ConstantObj.Instance.m_debug)
								print("ID: " + fallbackID + " | currency: " + currency);
							
							ServerDataVC tempServerData = new ServerDataVC();
							tempServerData.m_id = fallbackID;
							tempServerData.m_currency = currency;
							
							m_serverDataObjCoinValues.Add(tempServerData);
							
							// Advances only after a hit, so fallback IDs are found only when they
							// run without gaps: if "10001" is absent, "10002" is never tried.
							++fallbackID;
						}
					}
					
					// These keys are read only when PurchaseController exists, but they count
					// toward dictObj.Count above in either case.
					if(PurchaseController.Instance)
					{
						PurchaseController.Instance.m_productIDPack1DefaultCoins = int.Parse(dictObj["twb_pack_1"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_productIDPack1DefaultCoins: " + PurchaseController.Instance.m_productIDPack1DefaultCoins);
						
						PurchaseController.Instance.m_productIDPack2DefaultCoins = int.Parse(dictObj["twb_pack_2"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_productIDPack2DefaultCoins: " + PurchaseController.Instance.m_productIDPack2DefaultCoins);
						
						PurchaseController.Instance.m_productIDPack3DefaultCoins = int.Parse(dictObj["twb_pack_3"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_productIDPack3DefaultCoins: " + PurchaseController.Instance.m_productIDPack3DefaultCoins);
						
						PurchaseController.Instance.m_productIDUnlockAllDefaultCoins = int.Parse(dictObj["twb_unlock_all_packs"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_productIDUnlockAllDefaultCoins: " + PurchaseController.Instance.m_productIDUnlockAllDefaultCoins);
						
						// The free trial show amount uses the "more tries" show cost key (the ios and
						// android sections, which run later, overwrite it with their own key if
						// present); the "more tries" use cost is the price of more tries.
						PurchaseController.Instance.m_freeTrialShowObjectsAmount = int.Parse(dictObj["free_trial_more_tries_show_cost"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_freeTrialShowObjectsAmount: " + PurchaseController.Instance.m_freeTrialShowObjectsAmount);
					
						PurchaseController.Instance.m_productIDMoreTriesUseCost = int.Parse(dictObj["free_trial_more_tries_use_cost"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("PurchaseController.Instance.m_productIDMoreTriesUseCost: " + PurchaseController.Instance.m_productIDMoreTriesUseCost);
					}
				}
				
				//iOS
                if (dictRoot.TryGetValue("ios", out rootObj))
				{
					// Same shape as the facebook section, except for separate banner, full-screen
					// and incentive lists and no in-game ad. Because it runs after
					// object_coin_values, its free_trial_show_objects replaces the value set there
					// whenever ConstantObj and PurchaseController exist.
					Dictionary<string, object> dictObj = (Dictionary<string, object>)rootObj;
					
					List<object> coins = (List<object>)dictObj["currency1"];
					for(int cIndex = 0; cIndex < coins.Count; ++cIndex)
					{
						int coinAmount = int.Parse(coins[cIndex].ToString());
						
						if(PurchaseController.Instance)
						{
							switch(cIndex)
							{
								case 0: PurchaseController.Instance.m_productIDVCPack1CoinAmount = coinAmount;	break;
								case 1: PurchaseController.Instance.m_productIDVCPack2CoinAmount = coinAmount;	break;
								case 2:	PurchaseController.Instance.m_productIDVCPack3CoinAmount = coinAmount;	break;
								case 3: PurchaseController.Instance.m_productIDVCPack4CoinAmount = coinAmount;	break;
							}
						}
						
						if(ConstantObj.Instance.m_debug)
							print("coins[" + cIndex + "]: " + coins[cIndex]);
					}
					
					// Each list read here must be a JSON array; the cast to List<object> throws
					// for any other value.
					m_iOSAdCompaniesBanners = (List<object>)dictObj["ad_companies_banners"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSAdCompaniesBanners.Count; ++cIndex)
							print("m_iOSAdCompaniesBanners[" + cIndex + "]: " + m_iOSAdCompaniesBanners[cIndex]);
					
					m_iOSAdCompaniesBannersUsage = (List<object>)dictObj["ad_companies_banners_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSAdCompaniesBannersUsage.Count; ++cIndex)
							print("m_iOSAdCompaniesBannersUsage[" + cIndex + "]: " + m_iOSAdCompaniesBannersUsage[cIndex]);

					m_iOSAdCompaniesFull = (List<object>)dictObj["ad_companies_full"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSAdCompaniesFull.Count; ++cIndex)
							print("m_iOSAdCompaniesFull[" + cIndex + "]: " + m_iOSAdCompaniesFull[cIndex]);
					
					m_iOSAdCompaniesFullUsage = (List<object>)dictObj["ad_companies_full_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSAdCompaniesFullUsage.Count; ++cIndex)
							print("m_iOSAdCompaniesFullUsage[" + cIndex + "]: " + m_iOSAdCompaniesFullUsage[cIndex]);

					m_iOSIncentives = (List<object>)dictObj["incentives"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSIncentives.Count; ++cIndex)
							print("m_iOSIncentives[" + cIndex + "]: " + m_iOSIncentives[cIndex]);
					
					m_iOSIncentivesUsage = (List<object>)dictObj["incentives_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_iOSIncentivesUsage.Count; ++cIndex)
							print("m_iOSIncentivesUsage[" + cIndex + "]: " + m_iOSIncentivesUsage[cIndex]);
					
					m_iOSEnableNagScreen = bool.Parse(dictObj["enable_nag_screen"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_iOSEnableNagScreen: " + m_iOSEnableNagScreen);
					
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_startShowingAdsAfterLevel = int.Parse(dictObj["start_showing_ads_after_level"].ToString());	
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_startShowingAdsAfterLevel: " + AdvertController.Instance.m_startShowingAdsAfterLevel);
					}
					
					string iOSNagScreenImage = dictObj["nag_screen_ad_image"].ToString();
					if(ConstantObj.Instance.m_debug)
						print("iOSNagScreenImage: " + iOSNagScreenImage);
					
					string iOSNagScreenURL = dictObj["nag_screen_ad_url"].ToString();	
					if(ConstantObj.Instance.m_debug)
						print("iOSNagScreenURL: " + iOSNagScreenURL);
					
					// Called before enable_ads is read, so a nag screen URL whose ff_forward= text
					// does not parse leaves the iOS ad flags below at their previous values.
					SetiOSNagScreen(iOSNagScreenImage, iOSNagScreenURL);
										
					m_iOSEnableAds = bool.Parse(dictObj["enable_ads"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_iOSEnableAds: " + m_iOSEnableAds);
					
					m_iOSNoAdsIfPurchaseMade = bool.Parse(dictObj["no_ads_if_purchase_made"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_iOSNoAdsIfPurchaseMade: " + m_iOSNoAdsIfPurchaseMade);
					
					m_iOSDelayAdsTillLevel = int.Parse(dictObj["delay_ads_till_level"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_iOSDelayAdsTillLevel: " + m_iOSDelayAdsTillLevel);
					
					m_iOSEnableIncentives = bool.Parse(dictObj["enable_incentives"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_iOSEnableIncentives: " + m_iOSEnableIncentives);
					
					m_unlockLevelStarPercentage = float.Parse(dictObj["unlock_level_star_percentage"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_unlockLevelStarPercentage: " + m_unlockLevelStarPercentage);
					
					if(StatsController.Instance)
					{
						StatsController.Instance.m_mixpanelEnabled = bool.Parse(dictObj["mixpanel_enabled"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("StatsController.Instance.m_mixpanelEnabled: " + StatsController.Instance.m_mixpanelEnabled);
					}
					
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_advertFullFrequency = int.Parse(dictObj["advert_full_frequency"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_advertFullFrequency: " + AdvertController.Instance.m_advertFullFrequency);
					}
					
					if(ConstantObj.Instance)
					{
						ConstantObj.Instance.SetDisableBetaBuilds(bool.Parse(dictObj["disable_beta_builds"].ToString()));	
						if(ConstantObj.Instance.m_debug)
							print("disable_beta_builds: " + ConstantObj.Instance.GetDisableBetaBuilds());
						
						if(PurchaseController.Instance)
						{
							PurchaseController.Instance.m_freeTrialShowObjectsAmount = int.Parse(dictObj["free_trial_show_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_show_objects: " + PurchaseController.Instance.m_freeTrialShowObjectsAmount);
							
							PurchaseController.Instance.m_freeTrialUseObjectsAmount = int.Parse(dictObj["free_trial_use_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_use_objects: " + PurchaseController.Instance.m_freeTrialUseObjectsAmount);
						}
						
						m_lockObjectTimerMin = int.Parse(dictObj["lock_object_timer_min"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_min: " + m_lockObjectTimerMin);
						
						m_lockObjectTimerMax = int.Parse(dictObj["lock_object_timer_max"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_max: " + m_lockObjectTimerMax);
					}
				}
				
				//Android
                if (dictRoot.TryGetValue("android", out rootObj))
				{
					// Parsed last, so when both ios and android sections are present, the values
					// it writes to the shared targets are the ones that remain.
					Dictionary<string, object> dictObj = (Dictionary<string, object>)rootObj;
					
					List<object> coins = (List<object>)dictObj["currency1"];
					for(int cIndex = 0; cIndex < coins.Count; ++cIndex)
					{
						int coinAmount = int.Parse(coins[cIndex].ToString());
						
						if(PurchaseController.Instance)
						{
							switch(cIndex)
							{
								case 0: PurchaseController.Instance.m_productIDVCPack1CoinAmount = coinAmount;	break;
								case 1: PurchaseController.Instance.m_productIDVCPack2CoinAmount = coinAmount;	break;
								case 2:	PurchaseController.Instance.m_productIDVCPack3CoinAmount = coinAmount;	break;
								case 3: PurchaseController.Instance.m_productIDVCPack4CoinAmount = coinAmount;	break;
							}
						}
						
						if(ConstantObj.Instance.m_debug)
							print("coins[" + cIndex + "]: " + coins[cIndex]);
					}
					
					m_androidAdCompaniesBanners = (List<object>)dictObj["ad_companies_banners"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidAdCompaniesBanners.Count; ++cIndex)
							print("m_androidAdCompaniesBanners[" + cIndex + "]: " + m_androidAdCompaniesBanners[cIndex]);
					
					m_androidAdCompaniesBannersUsage = (List<object>)dictObj["ad_companies_banners_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidAdCompaniesBannersUsage.Count; ++cIndex)
							print("m_androidAdCompaniesBannersUsage[" + cIndex + "]: " + m_androidAdCompaniesBannersUsage[cIndex]);

					m_androidAdCompaniesFull = (List<object>)dictObj["ad_companies_full"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidAdCompaniesFull.Count; ++cIndex)
							print("m_androidAdCompaniesFull[" + cIndex + "]: " + m_androidAdCompaniesFull[cIndex]);
					
					m_androidAdCompaniesFullUsage = (List<object>)dictObj["ad_companies_full_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidAdCompaniesFullUsage.Count; ++cIndex)
							print("m_androidAdCompaniesFullUsage[" + cIndex + "]: " + m_androidAdCompaniesFullUsage[cIndex]);

					m_androidIncentives = (List<object>)dictObj["incentives"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidIncentives.Count; ++cIndex)
							print("m_androidIncentives[" + cIndex + "]: " + m_androidIncentives[cIndex]);
					
					m_androidIncentivesUsage = (List<object>)dictObj["incentives_use"];
					if(ConstantObj.Instance.m_debug)
						for(int cIndex = 0; cIndex < m_androidIncentivesUsage.Count; ++cIndex)
							print("m_androidIncentivesUsage[" + cIndex + "]: " + m_androidIncentivesUsage[cIndex]);
					
					m_androidEnableNagScreen = bool.Parse(dictObj["enable_nag_screen"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_androidEnableNagScreen: " + m_androidEnableNagScreen);
					
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_startShowingAdsAfterLevel = int.Parse(dictObj["start_showing_ads_after_level"].ToString());	
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_startShowingAdsAfterLevel: " + AdvertController.Instance.m_startShowingAdsAfterLevel);
					}
					
					string androidNagScreenImage = dictObj["nag_screen_ad_image"].ToString();
					if(ConstantObj.Instance.m_debug)
						print("androidNagScreenImage: " + androidNagScreenImage);
					
					string androidNagScreenURL = dictObj["nag_screen_ad_url"].ToString();	
					if(ConstantObj.Instance.m_debug)
						print("androidNagScreenURL: " + androidNagScreenURL);
					
					// As with iOS, this runs before the Android ad flags are read, so an exception
					// from the URL parse inside it stops them from being updated.
					SetAndroidNagScreen(androidNagScreenImage, androidNagScreenURL);
										
					m_androidEnableAds = bool.Parse(dictObj["enable_ads"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_androidEnableAds: " + m_androidEnableAds);
					
					m_androidNoAdsIfPurchaseMade = bool.Parse(dictObj["no_ads_if_purchase_made"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_androidNoAdsIfPurchaseMade: " + m_androidNoAdsIfPurchaseMade);
					
					m_androidDelayAdsTillLevel = int.Parse(dictObj["delay_ads_till_level"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_androidDelayAdsTillLevel: " + m_androidDelayAdsTillLevel);
					
					m_androidEnableIncentives = bool.Parse(dictObj["enable_incentives"].ToString());	
					if(ConstantObj.Instance.m_debug)
						print("m_androidEnableIncentives: " + m_androidEnableIncentives);
					
					m_unlockLevelStarPercentage = float.Parse(dictObj["unlock_level_star_percentage"].ToString());
					if(ConstantObj.Instance.m_debug)
						print("m_unlockLevelStarPercentage: " + m_unlockLevelStarPercentage);
					
					if(StatsController.Instance)
					{
						StatsController.Instance.m_mixpanelEnabled = bool.Parse(dictObj["mixpanel_enabled"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("StatsController.Instance.m_mixpanelEnabled: " + StatsController.Instance.m_mixpanelEnabled);
					}
					
					if(AdvertController.Instance)
					{
						AdvertController.Instance.m_advertFullFrequency = int.Parse(dictObj["advert_full_frequency"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("AdvertController.Instance.m_advertFullFrequency: " + AdvertController.Instance.m_advertFullFrequency);
					}
					
					if(ConstantObj.Instance)
					{
						ConstantObj.Instance.SetDisableBetaBuilds(bool.Parse(dictObj["disable_beta_builds"].ToString()));	
						if(ConstantObj.Instance.m_debug)
							print("disable_beta_builds: " + ConstantObj.Instance.GetDisableBetaBuilds());
						
						if(PurchaseController.Instance)
						{
							PurchaseController.Instance.m_freeTrialShowObjectsAmount = int.Parse(dictObj["free_trial_show_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_show_objects: " + PurchaseController.Instance.m_freeTrialShowObjectsAmount);
							
							PurchaseController.Instance.m_freeTrialUseObjectsAmount = int.Parse(dictObj["free_trial_use_objects"].ToString());
							if(ConstantObj.Instance.m_debug)
								print("free_trial_use_objects: " + PurchaseController.Instance.m_freeTrialUseObjectsAmount);
						}
						
						m_lockObjectTimerMin = int.Parse(dictObj["lock_object_timer_min"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_min: " + m_lockObjectTimerMin);
						
						m_lockObjectTimerMax = int.Parse(dictObj["lock_object_timer_max"].ToString());
						if(ConstantObj.Instance.m_debug)
							print("lock_object_timer_max: " + m_lockObjectTimerMax);
					}
				}
				
				// The success notice appears only when ConstantObj's m_debug is set and
				// Notification exists; it does not depend on which sections were present.
				if(ConstantObj.Instance.m_debug)
					if(Notification.Instance)
						Notification.Instance.Show("Loading data", Notification.NotificationStatus.SUCCESS, -1.0f, false, true, false);
			}
			else
			{
				if(ConstantObj.Instance.m_debug)
					if(Notification.Instance)
						Notification.Instance.Show("No data to load...", Notification.NotificationStatus.WARNING, -1.0f, false, true, false);
			}

			// Set even when the body was empty, so this means a response arrived and parsed, not
			// that every section was present.
			m_serverDataRetrieved = true;
			}
			catch(System.Exception e)
			{
				if(ConstantObj.Instance.m_debug)
					print("ProcessGetServerData parse error: " + e.Message);
			}
		}
	
		// Clearing the flag one frame later means a GetServerData call in between, if past its
		// time stamp, moves the stamp but does not start a second fetch.
		yield return null;
		m_transitioningGetServerData = false;
	}

	//in game ad image
	public void SetInGameAdImage(string a_imageLocation, string a_url)
	{
		// The comparison must happen before the PlayerPrefs writes below; after them the stored
		// and incoming values would always match.
		bool newImage = false;
		if(IsInGameAdImageNew(a_imageLocation, a_url))
			newImage = true;

		PlayerPrefs.SetString("InGameAdImageImage", a_imageLocation);	
		PlayerPrefs.SetString("InGameAdImageURL", a_url);
		
		if(newImage)
			StartCoroutine(ProcessInGameAdImage());
	}
	
	public string GetInGameAdImage()
	{
		return PlayerPrefs.GetString("InGameAdImageImage", string.Empty);
	}
	
	public string GetInGameAdImageURL()
	{
		return PlayerPrefs.GetString("InGameAdImageURL", string.Empty);
	}
	
	/// <summary>
	/// True when either the stored image or the stored URL differs. Unset keys read as empty, so an
	/// empty image and URL with nothing stored count as not new.
	/// </summary>
	public bool IsInGameAdImageNew(string a_image, string a_url)
	{
		if(GetInGameAdImage() != a_image || GetInGameAdImageURL() != a_url)
			return true;

		return false;
	}
	
	/// <summary>
	/// Clears only the image key; the URL remains, so the next SetInGameAdImage with any non-empty
	/// image sees a change.
	/// </summary>
	public void ClearInGameAdImage()
	{
		PlayerPrefs.SetString("InGameAdImageImage", string.Empty);
	}
	
	//facebook nag screen
	public void FacebookNagScreenViewed()
	{
		// Marks the current facebook nag screen as seen; SetFacebookNagScreen then skips that same
		// image and URL until either one changes.
		PlayerPrefs.SetInt("HasSeenFacebookNagScreen", 1);
	}
	
	/// <summary>
	/// Example: stored image A, URL U, seen flag 1. Receiving A and U returns at once; receiving B
	/// and U stores B, resets the flag to 0 and starts the image coroutine; receiving A and U while
	/// the flag is 0 rewrites the same values and starts nothing.
	/// </summary>
	public void SetFacebookNagScreen(string a_imageLocation, string a_url)
	{
		// Returning here also skips the ff_forward= parse, so m_inGameURLForwarding keeps whatever
		// an earlier call set.
		if(HasSeenFacebookNagScreen(a_imageLocation, a_url))
			return;
		
		bool newImage = false;
		if(IsFacebookNagScreenNew(a_imageLocation, a_url))
			newImage = true;
		
		PlayerPrefs.SetString("FacebookNagScreenImage", a_imageLocation);	
		PlayerPrefs.SetString("FacebookNagScreenURL", a_url);
		// A new pair, or the same pair not yet seen, resets the flag to 0, so the screen is
		// offered again.
		PlayerPrefs.SetInt("HasSeenFacebookNagScreen", 0);
		
		if(newImage)
			StartCoroutine(ProcessFacebookNagScreenImage());
		
		// The text after the prefix, wherever it stands in the URL, is parsed as an int and cast to
		// InGameURLForwarding. For example, "http://host/page?ff_forward=1" gives SHOP.
		if(a_url.Contains(m_forwardStrSearch))
		{
			string forwardValue = a_url.Substring(a_url.IndexOf(m_forwardStrSearch) + m_forwardStrSearch.Length);
			m_inGameURLForwarding = (InGameURLForwarding)int.Parse(forwardValue);
		}
	}
	
	public string GetFacebookNagScreenImage()
	{
		return PlayerPrefs.GetString("FacebookNagScreenImage", string.Empty);
	}
	
	public string GetFacebookNagScreenURL()
	{
		return PlayerPrefs.GetString("FacebookNagScreenURL", string.Empty);
	}
	
	/// <summary>
	/// Seen only when both texts match the stored ones and the flag is 1; a change to either text
	/// makes the screen count as unseen.
	/// </summary>
	public bool HasSeenFacebookNagScreen(string a_nagScreenImage, string a_url)
	{
		if(GetFacebookNagScreenImage() == a_nagScreenImage && GetFacebookNagScreenURL() == a_url
		&& PlayerPrefs.GetInt("HasSeenFacebookNagScreen", 0) == 1)
			return true;
		
		return false;		
	}
	
	public bool IsFacebookNagScreenNew(string a_nagScreenImage, string a_url)
	{
		if(GetFacebookNagScreenImage() != a_nagScreenImage || GetFacebookNagScreenURL() != a_url)
			return true;
			
		return false;		
	}
	
	/// <summary>
	/// Checks the flag alone, without comparing the image or URL.
	/// </summary>
	public bool HasSeenFacebookNagScreen()
	{
		if(PlayerPrefs.GetInt("HasSeenFacebookNagScreen", 0) == 1)
			return true;

		return false;
	}
	
	public void ClearFacebookNagScreen()
	{
		// Clears only the image key; the URL and seen flag stay. A later SetFacebookNagScreen with
		// a non-empty image then finds it unseen and new, so the flag returns to 0 and the image
		// coroutine starts.
		PlayerPrefs.SetString("FacebookNagScreenImage", string.Empty);
	}
	
	//iOS nag screen
	public void iOSNagScreenViewed()
	{
		// Marks the current iOS nag screen as seen; SetiOSNagScreen then skips that same image and
		// URL until either one changes.
		PlayerPrefs.SetInt("HasSeeniOSNagScreen", 1);
	}
	
	/// <summary>
	/// Same flow as SetFacebookNagScreen, using the iOS PlayerPrefs keys and coroutine.
	/// </summary>
	public void SetiOSNagScreen(string a_imageLocation, string a_url)
	{
		if(HasSeeniOSNagScreen(a_imageLocation, a_url))
			return;
		
		bool newImage = false;
		if(IsiOSNagScreenNew(a_imageLocation, a_url))
			newImage = true;
		
		PlayerPrefs.SetString("iOSNagScreenImage", a_imageLocation);	
		PlayerPrefs.SetString("iOSNagScreenURL", a_url);
		PlayerPrefs.SetInt("HasSeeniOSNagScreen", 0);
		
		if(newImage)
			StartCoroutine(ProcessiOSNagScreenImage());
		
		// Everything after the prefix up to the end of the URL must be an integer: a URL ending in
		// "ff_forward=1&x=2" makes int.Parse throw, and the exception passes to the caller. A
		// number outside the enum's members is cast without any check.
		if(a_url.Contains(m_forwardStrSearch))
		{
			string forwardValue = a_url.Substring(a_url.IndexOf(m_forwardStrSearch) + m_forwardStrSearch.Length);
			m_inGameURLForwarding = (InGameURLForwarding)int.Parse(forwardValue);
		}
	}
	
	public string GetiOSNagScreenImage()
	{
		return PlayerPrefs.GetString("iOSNagScreenImage", string.Empty);
	}
	
	public string GetiOSNagScreenURL()
	{
		return PlayerPrefs.GetString("iOSNagScreenURL", string.Empty);
	}
	
	public bool IsiOSNagScreenNew(string a_nagScreenImage, string a_url)
	{
		if(GetiOSNagScreenImage() != a_nagScreenImage || GetiOSNagScreenURL() != a_url)
			return true;
			
		return false;		
	}
	
	public bool HasSeeniOSNagScreen(string a_nagScreenImage, string a_url)
	{
		if(GetiOSNagScreenImage() == a_nagScreenImage && GetiOSNagScreenURL() == a_url
		&& PlayerPrefs.GetInt("HasSeeniOSNagScreen", 0) == 1)
			return true;
		
		return false;		
	}
	
	/// <summary>
	/// Checks the iOS seen flag alone, without comparing the image or URL.
	/// </summary>
	public bool HasSeeniOSNagScreen()
	{
		if(PlayerPrefs.GetInt("HasSeeniOSNagScreen", 0) == 1)
			return true;

		return false;
	}
	
	public void CleariOSNagScreen()
	{
		// Clears only the image key, with the same effect on the next SetiOSNagScreen as
		// ClearFacebookNagScreen has on its setter.
		PlayerPrefs.SetString("iOSNagScreenImage", string.Empty);
	}
	
	
	
	//Android nag screen
	public void AndroidNagScreenViewed()
	{
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^: HasSeenAndroidNagScreen");
		
		// Marks the current Android nag screen as seen; SetAndroidNagScreen then skips that same
		// image and URL until either one changes.
		PlayerPrefs.SetInt("HasSeenAndroidNagScreen", 1);
	}
	
	/// <summary>
	/// Same flow as SetFacebookNagScreen, using the Android PlayerPrefs keys and coroutine, plus
	/// debug prints that change no state.
	/// </summary>
	public void SetAndroidNagScreen(string a_imageLocation, string a_url)
	{
		if(HasSeenAndroidNagScreen(a_imageLocation, a_url))
			return;
		
		bool newImage = false;
		if(IsAndroidNagScreenNew(a_imageLocation, a_url))
			newImage = true;
		
		PlayerPrefs.SetString("AndroidNagScreenImage", a_imageLocation);	
		PlayerPrefs.SetString("AndroidNagScreenURL", a_url);
		PlayerPrefs.SetInt("HasSeenAndroidNagScreen", 0);
		
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:1 isImageNew: " + newImage);
		
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:1 a_imageLocation: " + a_imageLocation);
		
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:1 a_url: " + a_url);
		
		if(newImage)
			StartCoroutine(ProcessAndroidNagScreenImage());
		
		// Same rule as the iOS setter: the whole tail after the prefix must parse as an integer,
		// and it is then cast to InGameURLForwarding.
		if(a_url.Contains(m_forwardStrSearch))
		{
			string forwardValue = a_url.Substring(a_url.IndexOf(m_forwardStrSearch) + m_forwardStrSearch.Length);
			m_inGameURLForwarding = (InGameURLForwarding)int.Parse(forwardValue);
		}
	}
	
	public string GetAndroidNagScreenImage()
	{
		return PlayerPrefs.GetString("AndroidNagScreenImage", string.Empty);
	}
	
	public string GetAndroidNagScreenURL()
	{
		return PlayerPrefs.GetString("AndroidNagScreenURL", string.Empty);
	}
	
	public bool HasSeenAndroidNagScreen(string a_nagScreenImage, string a_url)
	{
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:2 GetAndroidNagScreenImage() " + GetAndroidNagScreenImage() + "  |  a_nagScreenImage: " + a_nagScreenImage);
		
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:2 GetAndroidNagScreenURL() " + GetAndroidNagScreenURL() + "  |  a_url: " + a_url);
		
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^:2 PlayerPrefs.GetInt(HasSeenAndroidNagScreen, 0) " + PlayerPrefs.GetInt("HasSeenAndroidNagScreen", 0));
		
		
		// Seen only when both texts match the stored Android ones and the flag is 1; the debug
		// prints above only read PlayerPrefs.
		if(GetAndroidNagScreenImage() == a_nagScreenImage && GetAndroidNagScreenURL() == a_url
		&& PlayerPrefs.GetInt("HasSeenAndroidNagScreen", 0) == 1)
			return true;
		
		return false;		
	}
	
	public bool IsAndroidNagScreenNew(string a_nagScreenImage, string a_url)
	{
		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^: GetAndroidNagScreenImage: " + GetAndroidNagScreenImage());

		if(ConstantObj.Instance.m_debug)
			print("^^^^^^^^^^^^^^^: a_nagScreenImage: " + a_nagScreenImage);
		
		// True when either stored text differs; the debug prints above read the stored image but
		// change nothing.
		if(GetAndroidNagScreenImage() != a_nagScreenImage || GetAndroidNagScreenURL() != a_url)
			return true;
			
		return false;		
	}
	
	public bool HasSeenAndroidNagScreen()
	{
		// Checks the Android seen flag alone, without comparing the image or URL.
		if(PlayerPrefs.GetInt("HasSeenAndroidNagScreen", 0) == 1)
			return true;

		return false;
	}
	
	public void ClearAndroidNagScreen()
	{
		// Clears only the image key, with the same effect on the next SetAndroidNagScreen as
		// ClearFacebookNagScreen has on its setter.
		PlayerPrefs.SetString("AndroidNagScreenImage", string.Empty);
	}
		
	
	
	IEnumerator ProcessInGameAdImage()
	{
		yield return null;
	}

	IEnumerator ProcessFacebookNagScreenImage()
	{
		yield return null;
	}
	
	IEnumerator ProcessiOSNagScreenImage()
	{
		yield return null;
	}
	
	IEnumerator ProcessAndroidNagScreenImage()
	{
		yield return null;
	}
}
