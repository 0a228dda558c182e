using UnityEngine;

/// <summary>
/// The builder's weather (sun, rain, storm, snow) and time of day. Each weather has an effect
/// object, day and night each a light; the objects of the chosen state are active, the others not.
/// </summary>
public class WeatherSystem : MonoBehaviour
{
	public enum Weather
	{
		SUN,
		RAIN,
		STORM,
		SNOW
	}

	public enum TimeOfDay
	{
		DAY,
		NIGHT
	}

	public delegate void ProcessDayNight(bool a_isDay);

	/// <summary>
	/// Raised with true at dawn and false at nightfall; object lights listen to it.
	/// </summary>
	public ProcessDayNight processDayNight;

	private Weather m_weather = Weather.SUN;
	private TimeOfDay m_timeOfDay = TimeOfDay.DAY;

	public GameObject m_effectSun;
	public GameObject m_effectRain;
	public GameObject m_effectStorm;
	public GameObject m_effectSnow;
	public Light m_lightDay;
	public Light m_lightNight;

	public static WeatherSystem Instance { get; set; }

	public Weather GetWeatherStatus()
	{
		return m_weather;
	}

	public TimeOfDay GetTimeOfDayStatus()
	{
		return m_timeOfDay;
	}

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	void Start()
	{
		ApplyWeather();
	}

	/// <summary>
	/// Switches the effect objects and lights; a change of the time of day also raises
	/// processDayNight and turns the vehicles' headlights on at night, off by day.
	/// </summary>
	public void EnableWeather(Weather a_weather, TimeOfDay a_timeOfDay)
	{
		bool dayChanged = a_timeOfDay != m_timeOfDay;

		m_weather = a_weather;
		m_timeOfDay = a_timeOfDay;

		ApplyWeather();

		if (dayChanged)
		{
			bool isDay = m_timeOfDay == TimeOfDay.DAY;

			if (processDayNight != null)
			{
				processDayNight(isDay);
			}

			if (GameController.Instance)
			{
				GameController.Instance.EnableAllVehicleHeadLights(!isDay);
			}
		}
	}

	private void ApplyWeather()
	{
		SetActive(m_effectSun, m_weather == Weather.SUN);
		SetActive(m_effectRain, m_weather == Weather.RAIN);
		SetActive(m_effectStorm, m_weather == Weather.STORM);
		SetActive(m_effectSnow, m_weather == Weather.SNOW);

		if (m_lightDay)
		{
			m_lightDay.enabled = m_timeOfDay == TimeOfDay.DAY;
		}
		if (m_lightNight)
		{
			m_lightNight.enabled = m_timeOfDay == TimeOfDay.NIGHT;
		}
	}

	private void SetActive(GameObject a_obj, bool a_active)
	{
		if (a_obj)
		{
			a_obj.SetActive(a_active);
		}
	}
}
