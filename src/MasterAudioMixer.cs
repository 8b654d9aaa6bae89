/*
 * Sets the mixer's SoundVolume to 0 dB or -80 dB from the sound setting, at start and again every
 * frame.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MasterAudioMixer : MonoBehaviour
{
	public AudioMixer audioMixer;

	private void Start()
	{
		audioMixer.SetFloat("SoundVolume", ApplicationSettings.IsSoundsEnabled()?0:-80f);
	}

	private void Update()
	{
		audioMixer.SetFloat("SoundVolume", ApplicationSettings.IsSoundsEnabled()?0:-80f);
	}
}
