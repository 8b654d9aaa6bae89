/*
 * Runs the survey, app-version, age-gate and ad flows against a local replacement server. Each
 * test first points the program's two hosts at that server through GAMES_HOSTS, then starts the
 * game and drives it with taps, typed text or engine steps. It checks the results in the shared
 * game log and in PlayerPrefs. Restarting with keepPrefs: true is how the tests check that a saved
 * answer or stamp survives into the next run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The survey and app-version requests (against the replacement server), the age gate and
/// the ads, through the program's own code.</summary>
public class OnlineAndSettingsTests
{
	/// <summary>The replacement server on a free port of this machine, holding the given entries;
	/// the program's hosts point at it.</summary>
	static IDisposable Server(string entries)
	{
		// Binding to port 0 lets the system pick a free port; the probe is stopped at once so the
		// replacement server can bind that same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string data = Path.GetTempFileName();
		// Entries are written with a literal backslash-t in the test strings and become real tab
		// separators here.
		File.WriteAllText(data, entries.Replace("\\t", "\t"));
		HttpListener listener = new GameServers(data).Start(port);
		// Both hostnames map to the same local port, so survey requests and version requests reach
		// one server.
		Environment.SetEnvironmentVariable("GAMES_HOSTS", "survey-host.example=127.0.0.1:" + port + ";apps.example=127.0.0.1:" + port);
		// The HttpListener is returned as IDisposable so each test's using block closes the server
		// when the block ends.
		return listener;
	}

	/// <summary>
	/// Reads the private isReady flag. The tests use it to know loading has finished even when
	/// IsReady() reports that no survey can be offered.
	/// </summary>
	static bool Loaded(SurveyManager surveys)
	{
		return (bool)typeof(SurveyManager).GetField("isReady", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(surveys);
	}

	/// <summary>
	/// Each pass sleeps 20 ms of real time besides stepping the engine, so network replies can
	/// arrive; 0.5 s gives 25 passes.
	/// </summary>
	static void Wait(float realSeconds)
	{
		for (float t = 0; t < realSeconds; t += 0.02f) { Engine.Step(1 / 30f); System.Threading.Thread.Sleep(20); }
	}

	[Fact]
	public void ASurveyIsAnsweredByTapsAndTextAndNotOfferedAgain()
	{
		// Survey 7 belongs to this game and has a radio question and a text question. Survey 8
		// belongs to another game and must never be offered.
		using (Server("survey\\t7\\tMiniGames\\tYour Gender?|RadioButton|Male|Female|;Your Age?|InputBox|||\nsurvey\\t8\\tOtherGame\\tQ?|InputBox|||"))
		{
			Game.Start();
			SurveyManager surveys = UnityEngine.Object.FindObjectOfType<SurveyManager>();
			Assert.True(Game.WaitUntil(surveys.IsReady));
			surveys.ShowSurvey();
			Assert.True(surveys.IsShown());

			// The first tap picks the first radio option, Male, as the log check below confirms.
			// The tap at (1000, 50) moves on after each answer.
			Game.Tap(new Vector2(100, 1920 * 0.6f - 50));
			Game.Tap(new Vector2(1000, 50));
			Input.TypeText("34");
			Game.Run(0.1f);
			Game.Tap(new Vector2(1000, 50));

			Assert.False(surveys.IsShown());
			// The default of 1 makes a missing key fail, so only a saved 0 passes.
			Assert.Equal(0, PlayerPrefs.GetInt("SurveyEnabled_7", 1));
			Assert.Contains("[Analytics] SurveyQuestion_7_0 {Answer=Male}", Game.Log.ToString());
			Assert.Contains("[Analytics] setGender m", Game.Log.ToString());
			Assert.Contains("[Analytics] setAge 34", Game.Log.ToString());

			Engine.Quit();
			// Prefs are kept, so survey 7 stays disabled; survey 8 belongs to another game, so
			// loading finishes with nothing ready.
			Game.Start(keepPrefs: true);
			surveys = UnityEngine.Object.FindObjectOfType<SurveyManager>();
			Assert.True(Game.WaitUntil(() => Loaded(surveys)));
			Assert.False(surveys.IsReady());
		}
	}

	[Fact]
	public void NoSurveyForNoneListedAMalformedQuestionOrNoServer()
	{
		// The first entry lists only another game's survey. The second has one question with an
		// extra field and one with too few fields.
		foreach (string entries in new[] { "survey\\t1\\tOtherGame\\tQ?|InputBox|||", "survey\\t1\\tMiniGames\\tYour Age?|InputBox||||;Broken|InputBox" })
			using (Server(entries))
			{
				Game.Start();
				SurveyManager surveys = UnityEngine.Object.FindObjectOfType<SurveyManager>();
				Assert.True(Game.WaitUntil(() => Loaded(surveys)));
				Assert.False(surveys.IsReady());
				surveys.ShowSurvey();
				Assert.False(surveys.IsShown());
			}

		// No server is started on this port, so both requests fail and the failure is logged with
		// its request URL.
		Environment.SetEnvironmentVariable("GAMES_HOSTS", "survey-host.example=127.0.0.1:9;apps.example=127.0.0.1:9");
		Game.Start();
		Assert.True(Game.WaitUntil(() => Game.Log.ToString().Contains("[Error] Request:http://survey-host.example/survey/surveyGetSurveyList.php?GameName=MiniGames")));
		SurveyManager manager = UnityEngine.Object.FindObjectOfType<SurveyManager>();
		Assert.False(manager.IsReady());
		// Nor is a survey ready whose own download fails.
		SurveyData survey = new SurveyData("1");
		manager.StartCoroutine(survey.Load(manager));
		Assert.True(Game.WaitUntil(() => Game.Log.ToString().Contains("[Error] Request:http://survey-host.example/survey/surveyGetSurvey.php?SurveyID=1")));
		// The extra 0.1 s lets the coroutine finish after the failing request before readiness is
		// checked.
		Game.Run(0.1f);
		Assert.False(survey.IsReady());
	}

	[Fact]
	public void ANewerVersionShowsTheAlertAtMostOnceADay()
	{
		// Versions 1, 0 and a non-numeric one raise no alert, while 2 below does. Waiting for the
		// logged version shows that the reply was handled, not merely late.
		foreach (string latest in new[] { "1", "0", "abc" })
			using (Server("version\\tMiniGames\\tandroid\\t" + latest))
			{
				Game.Start();
				Assert.True(Game.WaitUntil(() => Game.Log.ToString().Contains("[Log] " + latest)));
				Assert.DoesNotContain("[Alert]", Game.Log.ToString());
				Assert.False(PlayerPrefs.HasKey("LastUpdateNotificationYear"));
			}

		using (Server("version\\tMiniGames\\tandroid\\t2"))
		{
			Game.Start();
			Assert.True(Game.WaitUntil(() => Game.Log.ToString().Contains("[Alert] New Update is available")));
			// Only the year of the stamp is checked here; the restart below shows the same stamp
			// suppresses the alert.
			Assert.Equal(DateTime.Now.Year, PlayerPrefs.GetInt("LastUpdateNotificationYear"));
			EtceteraAndroidManager.OnAlertButtonClicked("Update");
			Assert.Contains("[Application] OpenURL https://play.google.com/store/apps/details?id=com.example.minigames", Game.Log.ToString());

			Engine.Quit();
			Game.Start(keepPrefs: true);
			// Real-time waiting gives the version request time to return before the absence of an
			// alert is checked.
			Wait(0.5f);
			Assert.DoesNotContain("[Alert]", Game.Log.ToString());
		}
	}

	[Fact]
	public void TheAgeGateHoldsTheGameUntilAnsweredOrTimedOutAndAsksOnce()
	{
		// With no stored age the gate is up after 2 s, and a menu tap then starts no transition.
		MainController main = Game.Start(ageProvided: false);
		Game.Run(2);
		Assert.True(main.ageGate.activeSelf);
		Game.TapMenu("castleCrushCollider");
		Assert.False(main.IsInTransition());
		// Answering young closes the gate, stores that the age was given, marks ads child-directed
		// and frees the menu.
		main.ageGate.GetComponent<AgeGating>().OnAnswerYoung();
		Assert.False(main.ageGate.activeSelf);
		Assert.True(AgeGating.IsAgeProvided());
		Assert.True(AdWrapper.IsChildDirected());
		Game.TapMenu("castleCrushCollider");
		Assert.True(main.IsInTransition());

		Engine.Quit();
		main = Game.Start(ageProvided: false, keepPrefs: true);
		Assert.False(main.ageGate.activeSelf);

		// Without keepPrefs the gate is asked again, and an old answer leaves ads not
		// child-directed.
		main = Game.Start(ageProvided: false);
		main.ageGate.GetComponent<AgeGating>().OnAnswerOld();
		Assert.False(AdWrapper.IsChildDirected());

		main = Game.Start(ageProvided: false);
		// The gate is still up at 9.5 s and gone by 10.1 s, so it times out in between. A timeout
		// does not count as an answer.
		Game.Run(9.5f);
		Assert.True(main.ageGate.activeSelf);
		Game.Run(0.6f);
		Assert.False(main.ageGate.activeSelf);
		Assert.False(AgeGating.IsAgeProvided());
	}

	[Fact]
	public void TheEndScreenAndSmartApplesShowAnAdOnlyWhileAdsAreEnabled()
	{
		foreach (bool noAds in new[] { false, true })
		{
			// The no-ads flag goes in through Game.Start's setup action, so it is stored when the
			// game starts.
			Action buy = () => PlayerPrefs.SetInt("StoreKitWrapper_Purchased_FingerFight_NoAds", noAds ? 1 : 0);
			MainController main = Game.Start(buy);
			Game.Run(2);
			Game.TapMenu("gameModeCollider");
			Game.Run(2);
			Game.TapMenu("fastMathCollider");
			// 45 s lets the fast math round reach its end screen; the interstitial appears in the
			// log only when ads are enabled.
			Game.Run(45);
			Assert.Equal(GameBaseView.State.EndGame, main.fastMathView.GetState());
			Assert.Equal(!noAds, Game.Log.ToString().Contains("[Ads] interstitial interstitial-unit Show"));

			// Smart Apples with no droid left, its tutorials done, recharged to full.
			main = Game.Start(() =>
			{
				buy();
				PlayerPrefs.SetInt("SA_IsFirstLounch", 0);
				foreach (string tutorial in new[] { "SA_Notifications", "SA_Recharge", "SA_Build" }) GameBaseView.DisableTutorial(tutorial);
			});
			Game.Open("smartApplesCollider", true);
			// The recharge is started, held for 5.5 s and ended; the end of the recharge is where
			// the ad check applies.
			main.SmartApples_OnRechargeStart();
			Game.Run(5.5f);
			main.SmartApples_OnRechargeEnd();
			Assert.Equal(!noAds, Game.Log.ToString().Contains("[Ads] interstitial interstitial-unit Show"));
		}

		// An end screen that comes before the next interstitial has loaded shows the Android banner.
		Game.Start();
		Game.Run(1.5f);
		AdWrapper ads = GameObject.FindGameObjectWithTag("AdWrapper").GetComponent<AdWrapper>();
		// The first call shows the banner and returns true; a second call while it is shown
		// returns false.
		Assert.True(ads.ShowBanner());
		Assert.False(ads.ShowBanner());
		Assert.Contains("[Ads] banner banner-unit at Top LoadAd", Game.Log.ToString());
	}
}
