/*
 * Caches three on/off preferences (sound, music, vibration) in static fields and loads them from
 * PlayerPrefs the first time any getter runs. Each setter writes its change straight back. Values
 * are stored as 1 or 0, and a missing key counts as enabled.
 */
using UnityEngine;

public class ApplicationSettings {
	
	static private bool isSoundsEnabled = true;
	static private bool isMusicEnabled = true;
	static private bool isVibrationEnabled = true;
	
	static private bool isSettingsLoaded = false;
	
	/// <summary>
	/// Runs at most once, so stored values never overwrite ones already changed through the
	/// setters.
	/// </summary>
	static public void LoadSettings () {
		if (isSettingsLoaded)
			return;
		isSettingsLoaded = true;
		isSoundsEnabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
		isMusicEnabled = PlayerPrefs.GetInt("OptionsMusic", 1) == 1;
		isVibrationEnabled = PlayerPrefs.GetInt("OptionsVibration", 1) == 1;
	}
	
	static public bool IsSoundsEnabled () {
		if (!isSettingsLoaded)
			LoadSettings();
		
		return isSoundsEnabled;
	}
	
	static public bool IsMusicEnabled () {
		if (!isSettingsLoaded)
			LoadSettings();
		return isMusicEnabled;
	}
	
	static public bool IsVibrationEnabled () {
		if (!isSettingsLoaded)
			LoadSettings();
		return isVibrationEnabled;
	}
	
	/// <summary>
	/// The cache and PlayerPrefs are updated together. If a setter runs before any read, the next
	/// getter still loads from PlayerPrefs, which already holds the new value.
	/// </summary>
	static public void SetSoundsEnabled (bool iValue) {
		isSoundsEnabled = iValue;
		PlayerPrefs.SetInt("OptionsSound", iValue == true ? 1 : 0);
	}
	
	static public void SetMusicEnabled (bool iValue) {
		isMusicEnabled = iValue;
		PlayerPrefs.SetInt("OptionsMusic", iValue == true ? 1 : 0);
	}
	
	static public void SetVibrationEnabled (bool iValue) {
		isVibrationEnabled = iValue;
		PlayerPrefs.SetInt("OptionsVibration", iValue == true ? 1 : 0);
	}
}
