using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's part: opens the first scene, runs the frames and reads typed commands from standard
/// input, one a line (see README). What the program does is printed by the stand-ins' log.
/// </summary>
public static class Program
{
	const float kFrame = 1 / 30f;

	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("Start");
		Engine.Step(kFrame);
		Engine.Step(kFrame);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try { Run(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("? " + e.Message); }
		}
		Engine.Quit();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Run(string[] c)
	{
		if (c.Length == 0 || c[0].StartsWith("#")) return;
		switch (c[0])
		{
		case "tap": Touch(new Vector2(F(c[1]), F(c[2])), new Vector2(F(c[1]), F(c[2])), 0); break;
		case "drag": Touch(new Vector2(F(c[1]), F(c[2])), new Vector2(F(c[3]), F(c[4])), c.Length > 5 ? F(c[5]) : 0.3f); break;
		case "drag2": Touch(new Vector2(F(c[1]), F(c[2])), new Vector2(F(c[3]), F(c[4])), c.Length > 9 ? F(c[9]) : 0.3f, new Vector2(F(c[5]), F(c[6])), new Vector2(F(c[7]), F(c[8]))); break;
		case "tilt": Input.acceleration = new Vector3(F(c[1]), c.Length > 2 ? F(c[2]) : 0, c.Length > 3 ? F(c[3]) : -1); break;
		case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), c[1])); Engine.Step(kFrame); break;
		case "text": Input.TypeText(string.Join(" ", c.Skip(1))); Engine.Step(kFrame); break;
		case "alert": EtceteraAndroidManager.OnAlertButtonClicked(c[1]); Engine.Step(kFrame); break;
		case "call": Call(c[1], c[2], c.Skip(3).ToArray()); break;
		case "physics": Engine.SendPhysicsMessage(Find(c[1]), c[2], Find(c[3]).GetComponent<Collider>()); break;
		case "frames": for (int i = 0; i < int.Parse(c[1]); i++) Engine.Step(kFrame); break;
		case "seconds": for (float t = 0; t < F(c[1]); t += kFrame) Engine.Step(kFrame); break;
		case "pause": Engine.Pause(true); break;
		case "resume": Engine.Pause(false); break;
		case "state": PrintState(c.Skip(1).ToArray()); break;
		case "scene": Engine.LoadScene(c[1]); PrintMaze(); break;
		case "quit": Application.Quit(); break;
		default: Console.WriteLine("? unknown command " + c[0]); break;
		}
	}

	/// <summary>A touch from one point to another over the given seconds (with a second finger
	/// doing the same between its own points, where given): it begins in one frame, moves (or
	/// stays) in the frames between, and ends in the last one.</summary>
	static void Touch(Vector2 from, Vector2 to, float seconds, Vector2? from2 = null, Vector2? to2 = null)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / kFrame));
		for (int i = 0; i <= frames + 1; i++)
		{
			Input.SetTouches(new[] { Finger(0, from, to, i, frames) }.Concat(from2.HasValue ? new[] { Finger(1, from2.Value, to2.Value, i, frames) } : new Touch[0]).ToArray());
			Engine.Step(kFrame);
		}
		Input.SetTouches();
	}

	/// <summary>Where a finger is in frame i of a touch of the given frames, and its phase.</summary>
	static Touch Finger(int id, Vector2 from, Vector2 to, int i, int frames)
	{
		Vector2 at = i == 0 ? from : Vector2.Lerp(from, to, (float)Mathf.Min(i, frames) / frames);
		Vector2 last = i <= 1 ? from : Vector2.Lerp(from, to, (float)(i - 1) / frames);
		TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames + 1 ? TouchPhase.Ended : at == last ? TouchPhase.Stationary : TouchPhase.Moved;
		return new Touch { fingerId = id, position = at, deltaPosition = at - last, phase = phase, tapCount = 1 };
	}

	static GameObject Find(string name)
	{
		// Where several objects have the name (the games' blank objects take their fields' names),
		// an active one is meant.
		GameObject found = Engine.Objects.Where(g => g.name == name).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
		if (found == null) throw new ArgumentException("no object " + name);
		return found;
	}

	/// <summary>A UI callback, as a Button's OnClick calls it: the named method of a behaviour on
	/// the named object, with its argument.</summary>
	static void Call(string objectName, string method, string[] args)
	{
		foreach (MonoBehaviour behaviour in Find(objectName).GetComponents<MonoBehaviour>())
		{
			MethodInfo m = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
			if (m == null || m.GetParameters().Length != args.Length) continue;
			object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
			m.Invoke(behaviour, values);
			Engine.Step(kFrame);
			return;
		}
		throw new ArgumentException("no method " + method + " on " + objectName);
	}

	/// <summary>Where the scene holds a SmartMaze: runs the frames until it is built, then prints it,
	/// a character a cell, row z = size-1 first.</summary>
	static void PrintMaze()
	{
		SmartMaze maze = UnityEngine.Object.FindObjectOfType<SmartMaze>();
		if (maze == null) return;
		for (int i = 0; i < 3000 && maze.GetMazeGenerationCompleted() < 1; i++) Engine.Step(kFrame);
		const string kinds = "wall#floor.entranceEexitXfinalExitXgoldgrubyrtriggeredTrapstperiodicTrapsptrapsDisablerdsecretRubyssecretRubyTriggerSitemPedestaliperiodicTrapsSecretq";
		char[,] cells = new char[maze.GetSize(), maze.GetSize()];
		foreach (Transform item in maze.transform.Find("Maze"))
		{
			string kind = item.name.Replace("Prefab(Clone)", "");
			int at = kinds.IndexOf(kind, StringComparison.Ordinal) + kind.Length;
			int x = Mathf.RoundToInt(item.position.x), z = Mathf.RoundToInt(item.position.z);
			if (cells[x, z] == 0 || cells[x, z] == '.' || cells[x, z] == 'g') cells[x, z] = kinds[at];
		}
		Console.WriteLine("maze " + maze.GetSize() + "x" + maze.GetSize() + " (# wall, . floor, E entrance, X exit, g gold, r ruby, t/p traps, d disabler, s secret ruby, i pedestal)");
		for (int z = maze.GetSize() - 1; z >= 0; z--)
			Console.WriteLine(new string(Enumerable.Range(0, maze.GetSize()).Select(x => cells[x, z] == 0 ? ' ' : cells[x, z]).ToArray()));
	}

	static void PrintState(string[] prefs)
	{
		MainController main = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		object state = typeof(MainController).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
		GameBaseView view = main.GetBaseView((MainController.State)state) as GameBaseView;
		AnimationState menuClip = main.mainMenuView.IsEnabled() ? main.mainMenuView.mainMenu.GetComponent<Animation>().Cast<AnimationState>().FirstOrDefault(s => s.enabled) : null;
		Console.WriteLine("state " + state + " coins " + main.GetCoinsCollected() + (view != null ? " view " + view.GetState() : "") + (menuClip != null ? " menu clip " + menuClip.name : "")
			+ (main.IsInTransition() ? " (in transition)" : "") + (main.ageGate.activeSelf ? " (age gate shown)" : ""));
		foreach (string key in prefs)
			Console.WriteLine("pref " + key + " = " + (!PlayerPrefs.HasKey(key) ? "(none)" : PlayerPrefs.GetString(key, null)
				?? (PlayerPrefs.GetInt(key, int.MinValue) != int.MinValue ? PlayerPrefs.GetInt(key).ToString() : PlayerPrefs.GetFloat(key).ToString(CultureInfo.InvariantCulture))));
	}
}
