// Stand-in for the Game Center sign-in and leaderboard service (not rebuilt): one local player who
// signs in at once, the best score reported to each leaderboard and the progress reported to each
// achievement, kept for this run. It answers each call at once and writes it to the log; it invents
// no player, score or rank.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameCenter
{
	public static class GameCenterPlatform
	{
		static readonly Dictionary<string, float> scores = new Dictionary<string, float>();
		static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
		static bool authenticated;

		public static void Authenticate(Action<bool> onDone)
		{
			authenticated = true;
			Engine.Out.WriteLine("[GameCenter] Authenticate: local player signed in");
			onDone(true);
		}

		public static void ReportScore(string leaderboardID, float score, Action<bool> onDone)
		{
			Engine.Out.WriteLine("[GameCenter] ReportScore " + leaderboardID + " " + score + (authenticated ? "" : " refused: not signed in"));
			if (authenticated && (!scores.ContainsKey(leaderboardID) || score > scores[leaderboardID])) scores[leaderboardID] = score;
			onDone(authenticated);
		}

		/// <summary>Answers the local player's score and rank on a leaderboard (the only player, so
		/// rank 1), or found = false where none was reported.</summary>
		public static void LoadPlayerScore(string leaderboardID, Action<bool, float, int> onDone)
		{
			bool found = authenticated && scores.ContainsKey(leaderboardID);
			Engine.Out.WriteLine("[GameCenter] LoadPlayerScore " + leaderboardID + (found ? " " + scores[leaderboardID] : " none"));
			onDone(found, found ? scores[leaderboardID] : 0, found ? 1 : -1);
		}

		public static void ReportAchievement(string achievementID, float percentCompleted, Action<bool> onDone)
		{
			Engine.Out.WriteLine("[GameCenter] ReportAchievement " + achievementID + " " + percentCompleted + (authenticated ? "" : " refused: not signed in"));
			if (authenticated && (!achievements.ContainsKey(achievementID) || percentCompleted > achievements[achievementID])) achievements[achievementID] = percentCompleted;
			onDone(authenticated);
		}

		public static void LoadAchievements(Action<Dictionary<string, float>> onDone)
		{
			Engine.Out.WriteLine("[GameCenter] LoadAchievements " + achievements.Count);
			onDone(authenticated ? new Dictionary<string, float>(achievements) : new Dictionary<string, float>());
		}

		public static void ShowLeaderboards() { Engine.Out.WriteLine("[GameCenter] ShowLeaderboards"); }
		public static void ShowAchievements() { Engine.Out.WriteLine("[GameCenter] ShowAchievements"); }

		/// <summary>Forgets the player and what was reported (a new device), for a test.</summary>
		public static void Reset() { scores.Clear(); achievements.Clear(); authenticated = false; }
	}
}
