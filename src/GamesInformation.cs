/*
 * Counts how often each configured game was played, this session and all time, and persists the
 * all-time count in PlayerPrefs. Init loads the counts, OnFinishGame raises them and SaveData
 * writes them back. GetNextOnePlayerGame and GetNextTwoPlayerGame pick a game to suggest from a
 * list of names, looking each one up in gamesInformation.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GamesInformation
{
	[Serializable]
	public class GameData
	{
		public string gameName;
		public Texture2D nextGameTexture;
		public MainController.State nextGameState;
		/// <summary>
		/// Starts at zero on every launch; only the all-time count is saved and loaded.
		/// </summary>
		private int timesPlayedThisSession = 0;
		private int timesPlayedAllTime = 0;

		public int GetTimesPlayedAlltime()
		{
			return timesPlayedAllTime;
		}

		public int GetTimesPlayedThisSession()
		{
			return timesPlayedThisSession;
		}
		
		public void OnFinishGame()
		{
			timesPlayedThisSession++;
			timesPlayedAllTime++;
		}

		public void LoadData()
		{
			// The key is built from gameName, so two entries with the same name share one stored
			// count.
			timesPlayedAllTime = PlayerPrefs.GetInt( "TimesPlayed_" + gameName, 0 );
		}

		public void SaveData()
		{
			PlayerPrefs.SetInt( "TimesPlayed_" + gameName, timesPlayedAllTime );
		}
	}

	/// <summary>
	/// Lookup table for the names in onePlayerGames and twoPlayerGames; GetGameData searches it
	/// linearly by gameName.
	/// </summary>
	public GameData[] gamesInformation;

	public string[] onePlayerGames;
	public string[] twoPlayerGames;

	public void Init()
	{
		for( int i = 0; i < gamesInformation.Length; i++ ){
			gamesInformation[ i ].LoadData();
		}
	}

	public void SaveData()
	{
		for( int i = 0; i < gamesInformation.Length; i++ ){
			gamesInformation[ i ].SaveData();
		}
	}

	/// <summary>
	/// Only the first entry with a matching name is counted; an unknown name changes nothing.
	/// </summary>
	public void OnFinishGame( string iGameName )
	{
		for( int i = 0; i < gamesInformation.Length; i++ ){
			if( gamesInformation[i].gameName == iGameName ){
				gamesInformation[i].OnFinishGame();
				return;
			}
		}
	}

	private GameData GetGameData( string iGameName )
	{
		for( int i = 0; i < gamesInformation.Length; i++ ){
			if( gamesInformation[i].gameName == iGameName ){
				return gamesInformation[i];
			}
		}
		return null;
	}

	public GameData GetNextTwoPlayerGame( string iExcludedGame )
	{
		return GetNextGame( twoPlayerGames, iExcludedGame );
	}

	public GameData GetNextOnePlayerGame( string iExcludedGame )
	{
		return GetNextGame( onePlayerGames, iExcludedGame );
	}

	/// <summary>
	/// Tries three candidate sets in turn, each leaving out iExcludedGame: games never played, then
	/// games not played this session, then every game. The first non-empty set goes to
	/// GetMostPlayedGame.
	/// </summary>
	private GameData GetNextGame( string[] iList, string iExcludedGame )
	{
		ArrayList gameDataList = GetUnplayedAllTimeGames( iList, iExcludedGame );

		if( gameDataList.Count <= 0 ){
			gameDataList = GetUnplayedThisSessionGames( iList, iExcludedGame );
		}

		if( gameDataList.Count <= 0 ){
			gameDataList = GetAllGames( iList, iExcludedGame );
		}

		return GetMostPlayedGame( gameDataList );
	}

	private ArrayList GetUnplayedAllTimeGames( string[] iList, string iExcludedGame )
	{
		ArrayList gameDataList = new ArrayList();
		for( int i = 0; i < iList.Length; i++ ){
			if( iList[ i ] != iExcludedGame && GetGameData( iList[ i ] ).GetTimesPlayedAlltime() <= 0 ){
				gameDataList.Add( GetGameData( iList[ i ]) );
			}
		}
		return gameDataList;
	}

	private ArrayList GetUnplayedThisSessionGames( string[] iList, string iExcludedGame )
	{
		ArrayList gameDataList = new ArrayList();
		for( int i = 0; i < iList.Length; i++ ){
			if( iList[ i ] != iExcludedGame && GetGameData( iList[ i ] ).GetTimesPlayedThisSession() <= 0 ){
				gameDataList.Add( GetGameData( iList[ i ]) );
			}
		}
		return gameDataList;
	}

	private ArrayList GetAllGames( string[] iList, string iExcludedGame )
	{
		ArrayList gameDataList = new ArrayList();
		for( int i = 0; i < iList.Length; i++ ){
			if( iList[ i ] != iExcludedGame ){
				gameDataList.Add( GetGameData( iList[ i ]) );
			}
		}
		return gameDataList;
	}

	/// <summary>
	/// The strict comparison keeps the earliest of tied entries, and starting at -1 lets a zero
	/// count win. Example: all-time counts 2, 5, 5 give index 1; counts 0, 0 give index 0.
	/// </summary>
	private GameData GetMostPlayedGame( ArrayList iGameDataList )
	{
		int index = 0;
		int mostTimesPlayed = -1;
		for( int i = 0; i < iGameDataList.Count; i++ ){
			GameData gameData = iGameDataList[ i ] as GameData;
			if( gameData.GetTimesPlayedAlltime() > mostTimesPlayed ){
				mostTimesPlayed = gameData.GetTimesPlayedAlltime();
				index = i;
			}
		}
		return iGameDataList[ index ] as GameData;
	}
}
