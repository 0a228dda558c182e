using UnityEngine;

/// <summary>
/// Music, sound effects and the vehicle engine, kept across scenes; the two volumes are kept in
/// PlayerPrefs.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public AudioClip m_mainMenuMusic;
	public AudioClip m_inGameBuildingMusic;
	public AudioClip m_inGameDrivingMusic;
	public AudioClip m_sFXButton;
	public AudioClip m_sFXExplode;
	public AudioClip m_sFXRemove;
	public AudioClip m_sFXTrackPlace;

	public AudioSource m_musicSource;
	public AudioSource m_sFXSource;
	public float m_oneShotLifetime = 3f;

	private AudioSource m_engineSource;
	private float m_musicVolume;
	private float m_sFXVolume;

	public static SoundManager Instance { get; set; }

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		m_musicSource.loop = true;
		m_musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
		m_sFXVolume = PlayerPrefs.GetFloat("SoundFXVolume", 1f);
		ApplyVolumes();
	}

	private void ApplyVolumes()
	{
		m_musicSource.volume = m_musicVolume;
		m_sFXSource.volume = m_sFXVolume;
		if(m_engineSource)
		{
			m_engineSource.volume = m_sFXVolume;
		}
	}

	public float GetMusicVolume(){return m_musicVolume;}
	public float GetSoundFXVolume(){return m_sFXVolume;}

	public void SetMusicValue(float a_volume)
	{
		m_musicVolume = Mathf.Clamp01(a_volume);
		PlayerPrefs.SetFloat("MusicVolume", m_musicVolume);
		ApplyVolumes();
	}

	public void SetSoundFXValue(float a_volume)
	{
		m_sFXVolume = Mathf.Clamp01(a_volume);
		PlayerPrefs.SetFloat("SoundFXVolume", m_sFXVolume);
		ApplyVolumes();
	}

	/// <summary>
	/// Keeps playing when the clip is already on.
	/// </summary>
	public void PlayBackgroundMusic(AudioClip a_clip)
	{
		if(m_musicSource.clip == a_clip && m_musicSource.isPlaying)
		{
			return;
		}
		m_musicSource.clip = a_clip;
		m_musicSource.Play();
	}

	public void PlayButtonSound()
	{
		if(m_sFXButton)
		{
			m_sFXSource.clip = m_sFXButton;
			m_sFXSource.Play();
		}
	}

	/// <summary>
	/// Plays a clip at a point on its own source, at a pitch drawn from the range and the volume
	/// scaled by the effects volume; the source goes once the clip ends.
	/// </summary>
	public void PlayClipAtPoint(AudioClip a_clip, Vector3 a_position, float a_pitchMin = 1f, float a_pitchMax = 1f, float a_volume = 1f)
	{
		if(!a_clip)
		{
			return;
		}
		GameObject obj = new GameObject("OneShotAudio");
		obj.transform.position = a_position;
		AudioSource source = obj.AddComponent<AudioSource>();
		source.clip = a_clip;
		source.pitch = Random.Range(a_pitchMin, a_pitchMax);
		source.volume = a_volume * m_sFXVolume;
		source.Play();
		float length = a_clip.length > 0f ? a_clip.length / Mathf.Max(0.01f, source.pitch) : m_oneShotLifetime;
		Destroy(obj, length);
	}

	/// <summary>
	/// The engine source that the selected vehicle carries; made again if it went with a vehicle.
	/// </summary>
	public AudioSource GetVehicleEngineSource()
	{
		if(!m_engineSource)
		{
			GameObject obj = new GameObject("VehicleEngineAudio");
			m_engineSource = obj.AddComponent<AudioSource>();
			m_engineSource.loop = true;
			m_engineSource.volume = m_sFXVolume;
		}
		return m_engineSource;
	}

	public void PlayVehicleEngine(AudioClip a_clip)
	{
		AudioSource source = GetVehicleEngineSource();
		if(source.clip == a_clip && source.isPlaying)
		{
			return;
		}
		source.clip = a_clip;
		source.Play();
	}

	public void StopAllSoundsFX()
	{
		m_sFXSource.Stop();
		if(m_engineSource)
		{
			m_engineSource.Stop();
		}
		foreach(AudioSource source in FindObjectsOfType(typeof(AudioSource)) as AudioSource[])
		{
			if(source != m_musicSource)
			{
				source.Stop();
			}
		}
	}
}
