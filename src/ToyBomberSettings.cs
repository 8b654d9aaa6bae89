/*
 * Keeps the tutorial flag and the set of unlocked toys in static fields. These are loaded lazily
 * from PlayerPrefs on the first query and written back on each change. The toy list is re-sorted
 * after every load and edit so that IsToyUnlocked can use BinarySearch.
 */
using UnityEngine;
using System.Collections;

public class ToyBomberSettings {

	static bool isSettingsLoaded;
	static bool isTutorialEnabled = true;

	static ArrayList unlockedToys;

	public static void LoadSettings() {
		isSettingsLoaded = true;

		// A missing key reads as 1, so the tutorial stays on until it is turned off.
		isTutorialEnabled = PlayerPrefs.GetInt("TB_TutorialEnabled", 1) == 1;

		// Only these sixteen names are read back on load; a name outside them passed to
		// SetToyUnlocked is written to PlayerPrefs but not restored here.
		unlockedToys = new ArrayList();
		if(PlayerPrefs.GetInt("ToyUnlocked_Mushroom", 0) == 1)
			unlockedToys.Add("Mushroom");
		if(PlayerPrefs.GetInt("ToyUnlocked_Pumpkin", 0) == 1)
			unlockedToys.Add("Pumpkin");
		if(PlayerPrefs.GetInt("ToyUnlocked_Strawberry", 0) == 1)
			unlockedToys.Add("Strawberry");
		if(PlayerPrefs.GetInt("ToyUnlocked_CactusBandit", 0) == 1)
			unlockedToys.Add("CactusBandit");
		if(PlayerPrefs.GetInt("ToyUnlocked_ChiliHouse", 0) == 1)
			unlockedToys.Add("ChiliHouse");
		if(PlayerPrefs.GetInt("ToyUnlocked_PiggyBank", 0) == 1)
			unlockedToys.Add("PiggyBank");
		if(PlayerPrefs.GetInt("ToyUnlocked_Safebox", 0) == 1)
			unlockedToys.Add("Safebox");
		if(PlayerPrefs.GetInt("ToyUnlocked_Chest", 0) == 1)
			unlockedToys.Add("Chest");
		if(PlayerPrefs.GetInt("ToyUnlocked_Vault", 0) == 1)
			unlockedToys.Add("Vault");
		if(PlayerPrefs.GetInt("ToyUnlocked_MoneyBank", 0) == 1)
			unlockedToys.Add("MoneyBank");
		if(PlayerPrefs.GetInt("ToyUnlocked_CoinDoubler", 0) == 1)
			unlockedToys.Add("CoinDoubler");
		if(PlayerPrefs.GetInt("ToyUnlocked_PyroCart", 0) == 1)
			unlockedToys.Add("PyroCart");
		if(PlayerPrefs.GetInt("ToyUnlocked_PyroKiosk", 0) == 1)
			unlockedToys.Add("PyroKiosk");
		if(PlayerPrefs.GetInt("ToyUnlocked_PyroShop", 0) == 1)
			unlockedToys.Add("PyroShop");
		if(PlayerPrefs.GetInt("ToyUnlocked_PyroWorkshop", 0) == 1)
			unlockedToys.Add("PyroWorkshop");
		if(PlayerPrefs.GetInt("ToyUnlocked_PyroFactory", 0) == 1)
			unlockedToys.Add("PyroFactory");
		
		// Sorting is required before any BinarySearch in IsToyUnlocked.
		unlockedToys.Sort();
	}

	public static bool IsTutorialEnabled() {
		if(isSettingsLoaded == false)
			LoadSettings();

		return isTutorialEnabled;
	}

	public static bool IsToyUnlocked(string iToyName) {
		if(isSettingsLoaded == false)
			LoadSettings();

		// BinarySearch returns a negative value when the name is absent, so only a match yields
		// true.
		return unlockedToys.BinarySearch(iToyName) >= 0 && 
				unlockedToys.BinarySearch(iToyName) < unlockedToys.Count;
	}

	public static void SetTutorialEnabled(bool iValue) {
		// isSettingsLoaded is left unchanged; a later load rereads the key written here and gets
		// the same value.
		isTutorialEnabled = iValue;
		PlayerPrefs.SetInt("TB_TutorialEnabled", (iValue) ? 1 : 0);
	}

	public static void SetToyUnlocked(string iToyName, bool iValue) {
		// IsToyUnlocked loads the settings first, so unlockedToys exists before Add; unlocking a
		// name already present does nothing.
		if(iValue == true && IsToyUnlocked(iToyName) == false) {
			PlayerPrefs.SetInt("ToyUnlocked_" + iToyName, 1);
			unlockedToys.Add(iToyName);
			// Re-sorting after the append keeps BinarySearch valid.
			unlockedToys.Sort();
		}

		if(iValue == false && IsToyUnlocked(iToyName)) {
			PlayerPrefs.SetInt("ToyUnlocked_" + iToyName, 0);
			unlockedToys.Remove(iToyName);
			unlockedToys.Sort();
		}
	}
}
