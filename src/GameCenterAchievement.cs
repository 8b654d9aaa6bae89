/*
 * Keeps one achievement's completion percent and stores it in PlayerPrefs under a key built from
 * its ID. Init loads it and SaveData writes it. Progress only rises: values that are not above the
 * current one are ignored, and SetPercentCompleted reports whether it changed.
 */
using UnityEngine;

[System.Serializable]
public class GameCenterAchievement {
		
	public string							achievementID = null;
	
	private float 							percentCompleted = 0.0f;
	
	void 			Save () {
		PlayerPrefs.SetFloat("GameCenter_Achievment_" + achievementID, percentCompleted);
	}

	void 			Load () {
		percentCompleted = PlayerPrefs.GetFloat("GameCenter_Achievment_" + achievementID, 0.0f);
	}
	
	public float 	GetPercentCompleted () {
		return percentCompleted;
	}
	
	public void 	Init () {
		Load();
	}
	
	public void 	OnDataRetrieved (float iPercentCompleted) {
		SetPercentCompleted(iPercentCompleted);
	}

	public void 	SaveData () {
		Save();
	}
	
	public bool 	SetPercentCompleted (float iPercentCompleted) {		
		if (iPercentCompleted > percentCompleted) {
			percentCompleted = iPercentCompleted;
			return true;
		}
		return false;
	}

}
