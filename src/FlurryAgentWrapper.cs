/// <summary>
/// Sends named analytics events through FlurryAndroid using static helpers. Most helpers build a
/// dictionary with a single "GameName" entry holding the given game name and log it under a fixed
/// event name. The wave, click and remove-ads helpers log their event with no parameters.
/// </summary>
public class FlurryAgentWrapper
{
	public static void OnGame_Start(string iGameName)
	{
		System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
		// Each call builds a new dictionary, so Add cannot fail on a duplicate key.
		parameters.Add("GameName", iGameName);
		FlurryAndroid.logEvent("Game_Start", parameters);
	}

	public static void OnGame_Finish(string iGameName)
	{
		System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
		parameters.Add("GameName", iGameName);
		FlurryAndroid.logEvent("Game_Finish", parameters);
	}

	public static void OnGame_Interrupted(string iGameName)
	{
		System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
		parameters.Add("GameName", iGameName);
		FlurryAndroid.logEvent("Game_Interrupted", parameters);
	}

	/// <summary>
	/// Logged without parameters, unlike the per-game events above.
	/// </summary>
	public static void OnCastleCrush_Wave()
	{
		FlurryAndroid.logEvent("CastleCrush_OnWave");
	}

	public static void OnGame_Replay(string iGameName)
	{
		System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
		parameters.Add("GameName", iGameName);
		FlurryAndroid.logEvent("Game_Replay", parameters);
	}

	public static void OnGame_Exit(string iGameName)
	{
		System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
		parameters.Add("GameName", iGameName);
		FlurryAndroid.logEvent("Game_Exit", parameters);
	}

	public static void OnFacebookClick()
	{
		FlurryAndroid.logEvent("Facebook_Click");
	}

	public static void OnMoreGamesClick()
	{
		FlurryAndroid.logEvent("MoreGames_Click");
	}
	
	public static void OnRemoveAdsClick()
	{
		FlurryAndroid.logEvent("RemoveAds_Click");
	}
}
