// Stand-in for the store (billing), ad and analytics services (not rebuilt): the store answers unpaid unless a test approves, no ads are available, analytics records event names.
using System;
using System.Collections.Generic;

public static class StoreService
{
	static bool s_approve;
	static readonly List<string> s_bought = new List<string>();

	// Display price only; the same for every product.
	public static string GetPrice(string productId)
	{
		return "$0.99";
	}

	// Answers at once: unpaid, unless a test approved purchases.
	public static void Purchase(string productId, Action<string, bool> onResult)
	{
		bool paid = s_approve;
		if (paid && !s_bought.Contains(productId)) s_bought.Add(productId);
		if (onResult != null) onResult(productId, paid);
	}

	public static void RestorePurchases(Action<List<string>> onRestored)
	{
		if (onRestored != null) onRestored(new List<string>(s_bought));
	}

	// Only tests call this; turning approval off also forgets what was bought.
	public static void ApprovePurchasesForTest(bool approve)
	{
		s_approve = approve;
		if (!approve) s_bought.Clear();
	}
}

public static class AdService
{
	public static bool IsOfferWallAvailable() { return false; }
	public static bool ShowOfferWall() { return false; }
	public static bool IsVideoAvailable() { return false; }

	public static void ShowVideo(Action<bool> onFinished)
	{
		if (onFinished != null) onFinished(false);
	}
}

public static class AnalyticsService
{
	static readonly List<string> s_events = new List<string>();

	public static List<string> Events { get { return s_events; } }

	public static void Track(string eventName, Dictionary<string, object> properties = null)
	{
		s_events.Add(eventName);
	}
}
