/*
 * Keeps two volume sliders in step with SoundManager. Start loads the current music and
 * sound-effect volumes into the sliders, OnPress records whether each slider or its button is
 * held, and LateUpdate pushes that slider's value to SoundManager every frame while the press
 * lasts. The restore-purchases button is destroyed in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PanelOptions : PanelBase
{
	public UIButton m_sliderMusicBtn;

	/// <summary>
	/// True while the music slider or its button is pressed; both share this flag, so releasing
	/// either clears it.
	/// </summary>
	private bool m_sliderMusicBtnPressed;

	public UISlider m_sliderMusic;

	public UIButton m_sliderSoundFXBtn;

	private bool m_sliderSoundFXBtnPressed;

	public UISlider m_sliderSoundFX;

	public UIButton m_restorePurchases;

	private void Start()
	{
		if (SoundManager.Instance)
		{
			if (m_sliderMusic)
			{
				m_sliderMusic.value = SoundManager.Instance.GetMusicVolume();
			}
			if (m_sliderSoundFX)
			{
				m_sliderSoundFX.value = SoundManager.Instance.GetSoundFXVolume();
			}
		}
		// Each slider and its button feed the same OnPress, so pressing either one lets the volume
		// follow the slider.
		if (m_sliderMusic)
		{
			UIEventListener.Get(m_sliderMusic.gameObject).onPress += OnPress;
		}
		if (m_sliderMusicBtn)
		{
			UIEventListener.Get(m_sliderMusicBtn.gameObject).onPress += OnPress;
		}
		if (m_sliderSoundFX)
		{
			UIEventListener.Get(m_sliderSoundFX.gameObject).onPress += OnPress;
		}
		if (m_sliderSoundFXBtn)
		{
			UIEventListener.Get(m_sliderSoundFXBtn.gameObject).onPress += OnPress;
		}
		if (m_restorePurchases)
		{
			UnityEngine.Object.Destroy(m_restorePurchases.gameObject);
		}
	}

	private void OnClick(GameObject a_obj)
	{
		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
		if (StatsController.Instance)
		{
			// Logs the clicked object's name as the OnClick parameter of a Main Menu event.
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("OnClick", a_obj.name);
			StatsController.Instance.LogEventWithParameters("Main Menu", dictionary);
		}
		if (a_obj == m_restorePurchases.gameObject && PurchaseController.Instance)
		{
			PurchaseController.Instance.RestorePurchases();
		}
	}

	private void OnPress(GameObject a_obj, bool a_pressing)
	{
		if (a_obj == m_sliderMusic.gameObject)
		{
			m_sliderMusicBtnPressed = a_pressing;
		}
		else if (a_obj == m_sliderMusicBtn.gameObject)
		{
			m_sliderMusicBtnPressed = a_pressing;
		}
		else if (a_obj == m_sliderSoundFX.gameObject)
		{
			m_sliderSoundFXBtnPressed = a_pressing;
		}
		else if (a_obj == m_sliderSoundFXBtn.gameObject)
		{
			m_sliderSoundFXBtnPressed = a_pressing;
		}
	}

	/// <summary>
	/// Volume is written on every frame a flag is set, not only on release, so the change is heard
	/// while dragging.
	/// </summary>
	private void LateUpdate()
	{
		if (SoundManager.Instance)
		{
			if (m_sliderMusicBtnPressed)
			{
				SoundManager.Instance.SetMusicValue(m_sliderMusic.value);
			}
			if (m_sliderSoundFXBtnPressed)
			{
				SoundManager.Instance.SetSoundFXValue(m_sliderSoundFX.value);
			}
		}
	}
}
