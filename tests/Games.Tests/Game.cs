using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>The program as the example starts it: a fresh process with its own stored preferences,
/// the first scene opened, and the frames run as the tests ask.</summary>
public static class Game
{
	/// <summary>Everything the program printed since the last start.</summary>
	public static StringWriter Log;

	/// <summary>Starts the program; the age question is answered beforehand unless a test asks it,
	/// and <paramref name="before"/> may set stored preferences first.</summary>
	public static MainController Start(Action before = null, bool ageProvided = true, bool keepPrefs = false)
	{
		if (!keepPrefs) Environment.SetEnvironmentVariable("GAMES_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		PlayerPrefs.Reload();
		if (ageProvided) PlayerPrefs.SetInt("AgeGating_AgeProvided", 1);
		if (before != null) before();
		Engine.Out = Log = new StringWriter();
		NewProcess();
		// Each run draws the same random numbers, so that a test plays the same game each time.
		UnityEngine.Random.InitState(1);
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("Start");
		Run(0.1f);
		return GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
	}

	/// <summary>The game's static fields as a new process has them, read before the first start.</summary>
	static Dictionary<FieldInfo, object> initialStatics;

	/// <summary>The game's static fields start over, as in a new process.</summary>
	static void NewProcess()
	{
		if (initialStatics == null)
		{
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(MainController).Assembly.GetTypes())
			{
				if (t.Namespace != null || t.ContainsGenericParameters || t.Name.StartsWith("<") || t.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> f in initialStatics) f.Key.SetValue(null, f.Value);
		LocalNotifications.Scheduled.Clear();
		GameCenter.GameCenterPlatform.Reset();
	}

	/// <summary>A private field of the game's, as a test reads it.</summary>
	public static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	public static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 30f) Engine.Step(1 / 30f);
	}

	/// <summary>Runs frames until a condition holds, at most a minute of them.</summary>
	public static bool RunUntil(Func<bool> condition)
	{
		for (int i = 0; i < 1800 && !condition(); i++) Engine.Step(1 / 30f);
		return condition();
	}

	/// <summary>Runs frames until a condition holds, giving real requests (WWW) time to answer.</summary>
	public static bool WaitUntil(Func<bool> condition)
	{
		for (int i = 0; i < 500 && !condition(); i++) { Engine.Step(1 / 30f); System.Threading.Thread.Sleep(10); }
		return condition();
	}

	public static void Tap(Vector2 at)
	{
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step(1 / 30f);
		Input.SetTouches();
	}

	/// <summary>A touch moved from one point to another over a few frames, then lifted.</summary>
	public static void Drag(Vector2 from, Vector2 to, int frames = 5)
	{
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		for (int i = 1; i <= frames; i++)
		{
			Vector2 at = Vector2.Lerp(from, to, (float)i / frames);
			Input.SetTouches(new Touch { position = at, deltaPosition = (to - from) / frames, phase = TouchPhase.Moved });
			Engine.Step(1 / 30f);
		}
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
		Engine.Step(1 / 30f);
		Input.SetTouches();
	}

	/// <summary>Taps where a camera shows a world point.</summary>
	public static void Tap(Camera camera, Vector3 world)
	{
		Vector3 at = camera.WorldToScreenPoint(world);
		Tap(new Vector2(at.x, at.y));
	}

	/// <summary>From the menu, opens a game by its button (after the mode switch for one player).</summary>
	public static void Open(string collider, bool onePlayer)
	{
		Run(2);
		if (onePlayer) { TapMenu("gameModeCollider"); Run(2); }
		TapMenu(collider);
		Run(2);
	}

	/// <summary>Taps an end screen's button where the scene set-up placed it, once it is idle.</summary>
	public static void TapEndButton(GameBaseView view, Renderer button)
	{
		Run(2);
		Tap(view.mainCamera, button.transform.position);
		Run(2);
	}

	/// <summary>Taps a menu button where the scene set-up placed it.</summary>
	public static void TapMenu(string collider)
	{
		Vector2 button = Scenes.MenuButtons[collider];
		Tap(new Vector2(540 + 100 * button.x, 960 + 100 * button.y));
	}
}
