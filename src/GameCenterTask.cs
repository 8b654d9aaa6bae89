/*
 * Wraps GameCenterPlatform calls as task objects. Each subclass starts one asynchronous call in
 * PerformTask and calls OnFinish from that call's callback, so a caller can start a task and then
 * poll IsFinished. Results are written into the leaderboard or achievement objects passed to the
 * constructor.
 */
using UnityEngine;
using GameCenter;

public abstract class GameCenterTask {
	public enum Type { 
		Authenticate,
		LoadPlayerScore,
		SendPlayerScore,
		LoadAchievments,
		SendAchievement,
	};
	
	protected GameCenterTask () {
	}
	
	public abstract void				PerformTask ();
	/// <summary>
	/// This declaration hides object.GetType, so calling it through a task reference returns the
	/// task kind rather than the runtime type.
	/// </summary>
	public abstract Type				GetType ();
	
	public bool							IsFinished () {
		return isFinished;
	}
	
	protected void						OnFinish () {
		isFinished = true;
	}
	
	/// <summary>
	/// Set once by OnFinish and never reset, so each task object reports completion a single time.
	/// </summary>
	private bool						isFinished = false;
}



public class GameCenterTask_Authenticate : GameCenterTask {
	
	private bool isAuthenticated = false;

	public bool				IsAuthenticated () {
		return isAuthenticated;
	}
	
	public override Type	GetType () {
		return Type.Authenticate;
	}
	
	public override void 	PerformTask () {
		// The task finishes whether or not authentication succeeded; IsAuthenticated tells which.
		GameCenterPlatform.Authenticate(iSuccess => { isAuthenticated = iSuccess; OnFinish(); });
	}	
}



public class GameCenterTask_LoadPlayerScore : GameCenterTask {
	
	public GameCenterTask_LoadPlayerScore (GameCenterLeaderboard iLeaderboard) {
		leaderboard = iLeaderboard;
	}
	
	public override Type	GetType () {
		return Type.LoadPlayerScore;
	}
	
	public override void 	PerformTask () {
		GameCenterPlatform.LoadPlayerScore(leaderboard.leaderboardID, (iFound, iScore, iRank) => {
			// If no score is found, the leaderboard is left unchanged, but the task still
			// finishes.
			if (iFound) {
				leaderboard.OnDataRetrieved(iScore, iRank);
			}
			OnFinish();
		});
	}	

	GameCenterLeaderboard leaderboard;
}



public class GameCenterTask_LoadAchievements : GameCenterTask {
	
	public GameCenterTask_LoadAchievements (GameCenterAchievement[] iGameCenterAchievements) {
		gameCenterAchievements = iGameCenterAchievements;
	}
	
	public override Type	GetType () {
		return Type.LoadAchievments;
	}
	
	public override void 	PerformTask () {
		GameCenterPlatform.LoadAchievements(iProgress => {
			foreach (var entry in iProgress) {
				// Entries whose ID matches no configured achievement are ignored, and matched ones
				// only raise their stored progress.
				GameCenterAchievement achievement = GetAchievement(entry.Key);
				if (achievement != null) {
					achievement.OnDataRetrieved(entry.Value);
				}
			}
			OnFinish();
		});
	}	
	
	private GameCenterAchievement	GetAchievement (string iAchievementID) {
		for (int i = 0; i < gameCenterAchievements.Length; ++i) {
			if (gameCenterAchievements[i].achievementID == iAchievementID) {
				return gameCenterAchievements[i];
			}
		}
		return null;
	}	

	GameCenterAchievement[] gameCenterAchievements;
}



public class GameCenterTask_SendAchievement : GameCenterTask {
	
	public GameCenterTask_SendAchievement (GameCenterAchievement iAchievement) {
		achievement = iAchievement;
	}
	
	public override Type	GetType () {
		return Type.SendAchievement;
	}
	
	public override void 	PerformTask () {
		// Sends the locally held percent and finishes on the callback whatever the result.
		GameCenterPlatform.ReportAchievement(achievement.achievementID, achievement.GetPercentCompleted(), iSuccess => OnFinish());
	}	

	GameCenterAchievement achievement;
}
