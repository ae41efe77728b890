/*
 * Drives an AudioMixer's master, SFX, music and reverb parameters from UI controls and saves the
 * first three in PlayerPrefs. Start restores the saved master level and syncs the mute toggle only
 * when a toggle is assigned.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class MixLevels : MonoBehaviour
{
	private const string MASTER_MIX_NAME = "MasterVolume";
	private const string SFX_MIX_NAME = "SFXVolume";
	private const string MUSIC_MIX_NAME = "MusicVolume";
	private const string REVERB_MIX_NAME = "ReverbSend";

	public AudioMixer masterMixer;

	public Slider sfxVol;
	public Slider musicVol;
	public Toggle mute;

	private bool initialized = false;
	public float reverbValue = -3f;

	void Start()
	{
		if (mute)
		{
			masterMixer.SetFloat(MASTER_MIX_NAME, PlayerPrefs.GetFloat(MASTER_MIX_NAME));
			// -80 counts as muted; a missing key reads as 0, so the toggle starts on.
			mute.isOn = (PlayerPrefs.GetFloat(MASTER_MIX_NAME) != -80f);
			initialized = true;
		}
	}

	public void ToogleSound(bool isOn)
	{
		// initialized is still false while Start sets mute.isOn, so the toggle's change callback
		// then does not write the level back.
		if (initialized)
		{
			if (isOn == false)
			{
				masterMixer.SetFloat(MASTER_MIX_NAME, -80f);
				PlayerPrefs.SetFloat(MASTER_MIX_NAME, -80f);
			}
			else
			{
				masterMixer.SetFloat(MASTER_MIX_NAME, 0f);
				PlayerPrefs.SetFloat(MASTER_MIX_NAME, 0f);
			}
		}
		// Prefs are saved even when the toggle change was ignored.
		PlayerPrefs.Save();

	}

	public void SetSFXVol(float sfxvol)
	{
		masterMixer.SetFloat(SFX_MIX_NAME, sfxvol);
		PlayerPrefs.SetFloat(SFX_MIX_NAME, sfxvol);
		PlayerPrefs.Save();
	}

	public void SetMusicVol(float musicvol)
	{
		masterMixer.SetFloat(MUSIC_MIX_NAME, musicvol); 
		PlayerPrefs.SetFloat(MUSIC_MIX_NAME, musicvol);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reverb is not stored in PlayerPrefs; -80 turns the send off.
	/// </summary>
	public void SetReverb(bool enabled)
	{
		if (enabled)
		{
			masterMixer.SetFloat(REVERB_MIX_NAME, reverbValue);
		}
		else
		{
			masterMixer.SetFloat(REVERB_MIX_NAME, -80f);
		}
	}
}
