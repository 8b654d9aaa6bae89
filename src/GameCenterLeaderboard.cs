/*
 * Keeps the player's best score and rank for one leaderboard, stored in PlayerPrefs under keys
 * built from the leaderboard ID. Init loads both values and SaveData writes both. The score only
 * rises through SetPlayerScore, while OnDataRetrieved overwrites the rank unconditionally.
 */
using UnityEngine;

[System.Serializable]
public class GameCenterLeaderboard {
	
	public string 			leaderboardID = null;
	
	public bool				autoRetrieve = true;
	public int				rankedScores = 6;
	
	/// <summary>
	/// Stays -1 until Init, after which a missing key loads as 0.
	/// </summary>
	private float 			playerScore = -1.0f;
	private int				playerRank = -1;
	
	private int[]			topScores = null;
	private bool[]			topScoresLoaded = null;
	
	/// <summary>
	/// A leaderboard counts as ranked when it keeps at least one ranked score.
	/// </summary>
	bool 		IsRanked () {
		return rankedScores > 0;
	}
	
	void 		SaveScore () {
		PlayerPrefs.SetFloat("GameCenter_Highscore_" + leaderboardID, playerScore);
	}
	
	void 		SaveRank () {
		PlayerPrefs.SetInt("GameCenter_Rank_" + leaderboardID, playerRank);
	}
	
	void 		LoadScore () {
		playerScore = PlayerPrefs.GetFloat("GameCenter_Highscore_" + leaderboardID, 0.0f);
	}
	
	void 		LoadRank () {
		playerRank = PlayerPrefs.GetInt("GameCenter_Rank_" + leaderboardID, -1);
	}
	
	public float 	GetPlayerScore () {
		return playerScore;
	}
	
	public int	GetPlayerRank () {
		return playerRank;
	}
	
	public void	Init () {
		LoadRank();
		LoadScore();
	}
	
	public void	OnDataRetrieved (float iScore, int iRank) {
		SetPlayerScore(iScore);
		playerRank = iRank;
	}
	
	public void	SaveData () {
		SaveScore();
		SaveRank ();
	}
	
	public bool 	SetPlayerScore (float iScore) {
		if (iScore > playerScore) {
			playerScore = iScore;
			return true;
		}
		return false;
	}
	
}
