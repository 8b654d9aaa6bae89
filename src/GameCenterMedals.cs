/*
 * Builds an ascending ladder of score targets for a run, made from the player's highscore, weekly
 * medal scores and the world champion score. OnScore climbs that ladder as scores arrive, firing
 * the virtual hooks and reporting achievements as each rung is reached. Update waits for
 * gameCenterWrapper authentication and starts the world champion load, then starts the medals load
 * only once that one succeeded. Both loaders set Loaded_Fail directly, so IsLoaded is false and,
 * outside the editor, only the highscore rung is added. Reload clears the state after a delay so
 * loading starts over.
 */
using UnityEngine;
using System.Collections;

public class GameCenterMedals : MonoBehaviour {
	
	public enum AchievmentType {
		None,
		Highscore,
		WeeklyMedal,
		WorldChampionMedal,
	};
	
	public enum ScoreLoadState {
		NotStarted,
		Loading,
		Loaded_Ok,
		Loaded_Fail,
	};
	
	/// <summary>
	/// One rung of the ladder. weeklyMedalPlace is 1-based, or -1 for rungs that are not weekly
	/// medals. notified is set once when the rung is reached.
	/// </summary>
	public class AchievmentContainer {
		public AchievmentContainer (AchievmentType iAchievmentType, float iTargetScore, int iWeeklyMedalPlace = -1) {
			achievmentType = iAchievmentType;
			targetScore = iTargetScore;
			weeklyMedalPlace = iWeeklyMedalPlace;
			notified = false;
		}

		public AchievmentType 	achievmentType;
		public float 				targetScore;
		public bool 				notified;
		public int					weeklyMedalPlace;
	};

	public string		leaderboardID = null;
	
	public string		worldChampionAchievmentID = null;
	public string[]		weeklyMedalsAchievmentID = null;	

	private GameCenterWrapper 	gameCenterWrapper = null;
	
	/// <summary>
	/// Indexed by place minus 1 and sized in Start to match weeklyMedalsAchievmentID.
	/// </summary>
	private float[]				weeklyMedalScore = null;
	private bool[]				isPlayerWeeklyMedalWinner = null;
	
	private float 				worldChampionScore = 0.0f;
	private bool				isPlayerWorldChampion = false;
	
	private ScoreLoadState		worldChampionLoadState = ScoreLoadState.NotStarted;
	private ScoreLoadState		medalsLoadState = ScoreLoadState.NotStarted;
	
	private System.Collections.ArrayList		availableAchievments = null;
	/// <summary>
	/// Index of the rung currently being worked toward; -1 means there is no ladder.
	/// </summary>
	private int							currentAchievmentID = -1;
			
	/// <summary>
	/// iPlace is 1-based, so 0 or a value above the medal count is outside the array.
	/// </summary>
	public bool 	IsPlayerThisWeekMedalWinner (int iPlace) {
		return isPlayerWeeklyMedalWinner[iPlace-1];
	}
	
	public float	GetWeeklyMedalScore (int iPlace) {
		return weeklyMedalScore[iPlace-1];
	}
	
	public bool 	IsPlayerWorldChampion () {
		return isPlayerWorldChampion;
	}
	
	public float	GetWorldChampionScore () {
		return worldChampionScore;
	}
	
	protected virtual void 	OnHighscore () {}
	protected virtual void 	OnWorldChampion () {}
	protected virtual void 	OnWeeklyMedal (int iPlace) {}
	
	public bool 	IsLoaded () {
		return (worldChampionLoadState == ScoreLoadState.Loaded_Ok && medalsLoadState == ScoreLoadState.Loaded_Ok);	
	}

	public bool 	IsAchievmentsAvailable () {
		return currentAchievmentID >= 0;
	}

	void 		Start () {
		// Needs an object tagged GameCenterWrapper in the scene.
		gameCenterWrapper = GameObject.FindGameObjectWithTag("GameCenterWrapper").GetComponent<GameCenterWrapper>();
		
		weeklyMedalScore = new float[weeklyMedalsAchievmentID.Length];
		isPlayerWeeklyMedalWinner = new bool[weeklyMedalsAchievmentID.Length];
		
		availableAchievments = new System.Collections.ArrayList();
		
		// Clear uses the arrays and list allocated above, so it must come after them.
		Clear();
	}
	void 		Update () {
		if (!gameCenterWrapper.IsAuthenticated()) {
			return;
		}
			
		// world champion
		if (worldChampionLoadState == ScoreLoadState.NotStarted) {
			LoadWorldChampionScore();
		}
		
		// get medals (only if we have got the world champion score without error)
		if (worldChampionLoadState == ScoreLoadState.Loaded_Ok && medalsLoadState == ScoreLoadState.NotStarted) {
			LoadMedalsScore();
		}
	}
	
	void		LoadWorldChampionScore () {
		worldChampionLoadState = ScoreLoadState.Loaded_Fail;
	}
	
	void		LoadMedalsScore () {
		medalsLoadState = ScoreLoadState.Loaded_Fail;
	}
	
	/// <summary>
	/// Used as a coroutine. After the wait it clears everything and sets both load states back to
	/// NotStarted, so Update loads again once authenticated.
	/// </summary>
	public IEnumerator Reload (float iIdleTime) {
		yield return new WaitForSeconds(iIdleTime);
		
		// load worldchampion and medals score again
		Clear();
		worldChampionLoadState = medalsLoadState = ScoreLoadState.NotStarted; 
	}
	
	public void		UpdateAvailableAchievments () {
		availableAchievments.Clear();
				
		if (Application.isEditor) {
			// In the editor, the ladder is a fixed sample with random targets and is logged in
			// sorted order.
			availableAchievments.Add(new AchievmentContainer(AchievmentType.Highscore, Random.Range(10, 1000), -1));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WorldChampionMedal, 1250));
			
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(100,200), 6));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(210,300), 5));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(310,400), 4));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(410,500), 3));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(510,600), 2));
			availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, Random.Range(610,700), 1));
			
			availableAchievments = SortAvailableAchievments(availableAchievments);
					
			for (int i = 0; i < availableAchievments.Count; ++i) {
				Debug.Log(((AchievmentContainer)availableAchievments[i]).achievmentType.ToString() + " " + ((AchievmentContainer)availableAchievments[i]).targetScore);
			}
			
			currentAchievmentID = 0;
		}
				
		else {
			if (gameCenterWrapper.GetScore(leaderboardID) > 0) {
				Debug.Log("HighscoreAchievmentEnabled");
				// The target of the highscore rung is the player's stored score, so reaching it
				// means beating their own best.
				availableAchievments.Add(new AchievmentContainer(AchievmentType.Highscore, gameCenterWrapper.GetScore(leaderboardID), -1));
				currentAchievmentID = 0;
			}
			
			if (IsLoaded()) {
				// worldchampion achievment
				if (GetWorldChampionScore() != 0 && !IsPlayerWorldChampion()) {
					Debug.Log("WorldChampionAchievmentEnabled");
					availableAchievments.Add(new AchievmentContainer(AchievmentType.WorldChampionMedal, GetWorldChampionScore()));
				}
				
				// weekly medals achievment
				for (int i = 0; i < weeklyMedalsAchievmentID.Length; ++i) {
					if (i == 0) {
						if (weeklyMedalScore[i] != 0 && weeklyMedalScore[i] != GetWorldChampionScore() && !isPlayerWeeklyMedalWinner[i]) {
							availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, weeklyMedalScore[i], i+1));
						}
					}
					else {	// don't store the same scores
						if (weeklyMedalScore[i] != 0 && weeklyMedalScore[i] != weeklyMedalScore[i-1] && !isPlayerWeeklyMedalWinner[i]) {
							availableAchievments.Add(new AchievmentContainer(AchievmentType.WeeklyMedal, weeklyMedalScore[i], i+1));
						}
						else if (isPlayerWeeklyMedalWinner[i]) {
							break;
						}
					}
				}
				
				availableAchievments = SortAvailableAchievments(availableAchievments);
				currentAchievmentID = 0;
			}
		}
	}
	
	/// <summary>
	/// Selection sort: each pass moves the smallest remaining target into the result and nulls it
	/// in the input list, so the input is consumed. Because the comparison is &lt;=, the last of
	/// several equal targets is taken first. Targets 300, 100 and 200 come out as 100, 200, 300.
	/// </summary>
	System.Collections.ArrayList 	SortAvailableAchievments (System.Collections.ArrayList iContainer) {
		System.Collections.ArrayList container = new System.Collections.ArrayList();
		
		while (true) {
			int achievmentID = -1;
			float targetScore = float.MaxValue;
			
			// find smallest target score
			for (int i = 0; i < iContainer.Count; ++i) {
				if (iContainer[i] != null && ((AchievmentContainer)iContainer[i]).targetScore <= targetScore) {
					achievmentID = i;
					targetScore =  ((AchievmentContainer)iContainer[i]).targetScore;
				}
			}
			
			if (achievmentID != -1) {
				container.Add(iContainer[achievmentID]);
				iContainer[achievmentID] = null;
			}
			else {
				break;
			}
		}
		return container;
	}
	
	/// <summary>
	/// Returns the current rung once it has been notified. Otherwise it returns the rung below the
	/// current one, which was passed to reach the current index, or null while still on the first
	/// rung.
	/// </summary>
	public AchievmentContainer	GetHighestGainedAchievment () {
		if (availableAchievments == null) return null;
		if (availableAchievments.Count <= 0) return null;
		if (((AchievmentContainer)availableAchievments[currentAchievmentID]).notified) {
			return (AchievmentContainer)availableAchievments[currentAchievmentID];
		}
		else if (currentAchievmentID >= 1) {
			return (AchievmentContainer)availableAchievments[currentAchievmentID-1];
		}
		else {
			return null;
		}
	}
	
	void 		Clear () {
		worldChampionScore = 0.0f;
		for (int i = 0; i < weeklyMedalsAchievmentID.Length; ++i) {
			weeklyMedalScore[i] = 0.0f;
			isPlayerWeeklyMedalWinner[i] = false;			
		}
		availableAchievments.Clear();		
		currentAchievmentID = -1;
	}
	
	/// <summary>
	/// Progress is measured within the current segment. With targets 100 and 250 and the current
	/// index at 1, a score of 180 gives 80 out of 150, about 0.53. The index advances at most one
	/// rung per call and never past the last rung. On the call that advances it, the returned
	/// percent refers to the segment just completed.
	/// </summary>
	public float	OnScore (float iScore) {
		
		float newCurrentAchievmentProgressPercent = 0.0f;

		if (currentAchievmentID != -1) {

			float currentAchievmentProgress;
			float targetScore;
			
			if (currentAchievmentID == 0) {
				currentAchievmentProgress = iScore;
				targetScore = ((AchievmentContainer)availableAchievments[currentAchievmentID]).targetScore;					
			}
			else {
				currentAchievmentProgress = iScore - ((AchievmentContainer)availableAchievments[currentAchievmentID-1]).targetScore;
				targetScore = (((AchievmentContainer)availableAchievments[currentAchievmentID]).targetScore - ((AchievmentContainer)availableAchievments[currentAchievmentID-1]).targetScore);
			}
			
			if (currentAchievmentProgress >= targetScore && (currentAchievmentID+1 < availableAchievments.Count)) {
				currentAchievmentID++;
			}
			
			newCurrentAchievmentProgressPercent = Mathf.Min(1.0f, currentAchievmentProgress / targetScore);
			
			// Notifies the lowest rung not yet notified, provided it lies below the current index
			// or is the current rung with its target met. A large score jump is therefore
			// announced over several calls.
			for(int i = 0; i <= currentAchievmentID; ++i) {
								
				if (!((AchievmentContainer)availableAchievments[i]).notified) {
					
					if (i < currentAchievmentID || (i == currentAchievmentID && (currentAchievmentProgress >= targetScore))) {
						((AchievmentContainer)availableAchievments[i]).notified = true;

						if (((AchievmentContainer)availableAchievments[i]).achievmentType == AchievmentType.Highscore) {
							OnHighscore();
						}
						
						if (((AchievmentContainer)availableAchievments[i]).achievmentType == AchievmentType.WorldChampionMedal) {
							OnWorldChampion();
							gameCenterWrapper.ReportAchievmentProgress(worldChampionAchievmentID, 100.0f);		// Note: with 100% the achievment will be unlocked
							SharedFunctions.LogFlurryEvent("Achievement_WorldChampion");
						}

						if (((AchievmentContainer)availableAchievments[i]).achievmentType == AchievmentType.WeeklyMedal) {
							OnWeeklyMedal (((AchievmentContainer)availableAchievments[i]).weeklyMedalPlace);
							// weeklyMedalPlace is 1-based, hence the -1 when indexing the
							// achievement IDs.
							gameCenterWrapper.ReportAchievmentProgress(weeklyMedalsAchievmentID[((AchievmentContainer)availableAchievments[i]).weeklyMedalPlace-1], 100.0f);		// Note: with 100% the achievment will be unlocked
							SharedFunctions.LogFlurryEvent("Achievement_Medal" + ((AchievmentContainer)availableAchievments[i]).weeklyMedalPlace);							
						}
						
						break;		// max one new achievement unlocked
					}					
				}
			}
		}	
		return newCurrentAchievmentProgressPercent;
	}
	
	public AchievmentContainer		GetCurrentAchievment () {
		if (currentAchievmentID < 0) return null;
		return (AchievmentContainer)availableAchievments[currentAchievmentID];
	}
	
	public bool					IsWorldChampionAchievmentEnabled () {
		foreach (AchievmentContainer achievment in availableAchievments) {
			if (achievment.achievmentType == AchievmentType.WorldChampionMedal) {
				return true;
			}
		}
		return false;
	}
	public bool					IsHighscoreAchievmentEnabled () {
		foreach (AchievmentContainer achievment in availableAchievments) {
			if (achievment.achievmentType == AchievmentType.Highscore) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// iPlace is 1-based, matching weeklyMedalPlace.
	/// </summary>
	public bool					IsWeeklyAchievmentEnabled (int iPlace) {
		foreach (AchievmentContainer achievment in availableAchievments) {
			if (achievment.achievmentType == AchievmentType.WeeklyMedal && achievment.weeklyMedalPlace == iPlace) {
				return true;
			}
		}
		return false;		
	}
}
