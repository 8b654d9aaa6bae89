/*
 * Drives the leaderboard wrapper, the store purchase path and local notification scheduling
 * through the program's own calls. Leaderboard reports are refused or queued before authentication
 * and sent afterwards. The check ends with the wrapper's private task queue read by reflection to
 * show all work has drained. A purchase is completed from the store side, and scheduled
 * notifications are counted before and after a pause.
 */
using System;
using System.Collections;
using System.Reflection;
using GameCenter;
using UnityEngine;
using Xunit;

/// <summary>Game Center, the store and local notifications, through the program's own code.</summary>
public class ServicesTests
{
	static float? Sent(string leaderboardID)
	{
		float? sent = null;
		// The value is read right after the call, so it holds a score only when the callback runs
		// inside LoadPlayerScore.
		GameCenterPlatform.LoadPlayerScore(leaderboardID, (found, score, rank) => { if (found) sent = score; });
		return sent;
	}

	[Fact]
	public void GameCenterSendsReportedScoresOnlyAfterAuthenticatingAndEachTaskFinishes()
	{
		Game.Start();
		GameCenterWrapper wrapper = GameObject.FindGameObjectWithTag("GameCenterWrapper").GetComponent<GameCenterWrapper>();
		// Before authentication the first score is accepted. A lower score and an unknown board
		// are refused, and nothing reaches the board yet.
		Assert.True(wrapper.ReportScore(12, "grp.PaintSplash_Highscore_1"));
		Assert.False(wrapper.ReportScore(5, "grp.PaintSplash_Highscore_1"));
		Assert.False(wrapper.ReportScore(50, "no such board"));
		Game.Run(0.5f);
		Assert.Null(Sent("grp.PaintSplash_Highscore_1"));

		wrapper.Authenticate();
		Game.Run(0.5f);
		Assert.True(wrapper.ReportScore(20, "grp.PaintSplash_Highscore_1"));
		Game.Run(0.5f);
		Assert.Equal(20, Sent("grp.PaintSplash_Highscore_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("GameCenter_Enabled"));
		// An empty queue and no current task show that every reporting task has finished.
		Assert.Empty((Queue)typeof(GameCenterWrapper).GetField("tasks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wrapper));
		Assert.Null(typeof(GameCenterWrapper).GetField("currentTask", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wrapper));
	}

	[Fact]
	public void APurchaseUnlocksOnlyWhenTheStoreCompletesIt()
	{
		MainController main = Game.Start();
		Game.Run(0.5f);
		main.mainMenuView.popupBuyGO.SetActive(true);
		Game.Run(0.1f);
		// Tapping buy only starts the purchase; premium, ads and popups stay unchanged until the
		// store completes it.
		main.mainMenuView.popupBuyGO.GetComponent<PurchasePopup>().OnBuy();
		Game.Run(0.1f);
		Assert.False(MainController.IsPremium());
		Assert.True(main.IsAdsEnabled());
		Assert.True(main.mainMenuView.popupBuyGO.activeSelf);

		main.babyEggView.buyPopup.SetActive(true);
		// Completion closes both buy popups, including one opened on another view, and unlocks the
		// hat.
		StoreBilling.CompletePurchase("FingerFights_Premium");
		Assert.True(MainController.IsPremium());
		Assert.False(main.IsAdsEnabled());
		Assert.False(main.mainMenuView.popupBuyGO.activeSelf);
		Assert.False(main.babyEggView.buyPopup.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("BE_HatUnlocked"));
	}

	[Fact]
	public void SchedulingSkipsTimesOfZeroOrLessAndCountsTheRest()
	{
		Game.Start();
		// Times of 0 and -3 schedule nothing; the two positive ones get badges 1 and 2.
		MainController.ScheduleNotification(0, "none");
		MainController.ScheduleNotification(-3, "none");
		MainController.ScheduleNotification(60, "first");
		MainController.ScheduleNotification(3600, "second");
		Assert.Equal(2, LocalNotifications.Scheduled.Count);
		Assert.Equal(new[] { 1, 2 }, LocalNotifications.Scheduled.ConvertAll(n => n.badgeNumber));
		// The 10-second range allows for time passing between scheduling and the check.
		Assert.InRange((LocalNotifications.Scheduled[1].fireDate - DateTime.Now).TotalSeconds, 3590, 3600);

		// A pause and resume clears the schedule, so badge numbering starts again at 1.
		Engine.Pause(true);
		Engine.Pause(false);
		Assert.Empty(LocalNotifications.Scheduled);
		MainController.ScheduleNotification(60, "again");
		Assert.Equal(1, LocalNotifications.Scheduled[0].badgeNumber);
	}
}
