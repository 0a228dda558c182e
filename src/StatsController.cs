using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the game's events to the analytics service while m_mixpanelEnabled (the server may
/// switch it); timed events are sent at their end with their duration in seconds.
/// </summary>
public class StatsController : MonoBehaviour
{
	public bool m_mixpanelEnabled = true;

	private Dictionary<string, float> m_timedEvents = new Dictionary<string, float>();

	public static StatsController Instance { get; set; }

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

	public void LogEventWithParameters(string a_event, Dictionary<string, string> a_params)
	{
		if(!m_mixpanelEnabled)
		{
			return;
		}
		Dictionary<string, object> properties = new Dictionary<string, object>();
		if(a_params != null)
		{
			foreach(KeyValuePair<string, string> p in a_params)
			{
				properties[p.Key] = p.Value;
			}
		}
		AnalyticsService.Track(a_event, properties);
	}

	public void LogEventTimed(string a_event)
	{
		m_timedEvents[a_event] = Time.realtimeSinceStartup;
	}

	public void LogEventTimedEnd(string a_event)
	{
		float start;
		if(!m_timedEvents.TryGetValue(a_event, out start))
		{
			return;
		}
		m_timedEvents.Remove(a_event);
		if(m_mixpanelEnabled)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties["duration"] = Time.realtimeSinceStartup - start;
			AnalyticsService.Track(a_event, properties);
		}
	}
}
