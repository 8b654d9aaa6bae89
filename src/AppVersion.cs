/// <summary>
/// Shows an in-app update prompt at most once per 24 hours. Start compares the stored time of the
/// last prompt against now and, if the delay has passed, runs a coroutine that asks the version
/// server for the latest version number for this app and platform. If the reply is higher than the
/// inspector-set version, it shows an alert and stores the current time, field by field, in
/// PlayerPrefs. Pressing "Update" in that alert opens the store page for bundleIdentifier through
/// the alert event handler.
/// </summary>
public class AppVersion : UnityEngine.MonoBehaviour
{
	private const int kNotificationDelay = 24; // hours
	public const string kServerURL = "http://apps.example/appversion/";
	public string appName;
	public string bundleIdentifier;
	public int version;
	
    void Start()
	{
		if (System.DateTime.Now >= GetLastUpdateNotificationDate().AddHours(kNotificationDelay))
		{
			StartCoroutine(CheckAppVersion());
		}
    }

	System.Collections.IEnumerator CheckAppVersion() 
	{
		string getAppVersionURL = kServerURL + "appversion.php?gamename=" + appName + "&platform=";
		getAppVersionURL += SharedFunctions.GetPlatfromName();
		UnityEngine.WWW request = new UnityEngine.WWW(getAppVersionURL);
		yield return request;
		if (request.error != null)
		{
			UnityEngine.Debug.LogError("Request:" + request.url + " Encountered an error:" + request.error);
		}
		else
		{
			UnityEngine.Debug.Log(request.text);
			// A reply of "0" or an empty body ends the check with no alert and no stored
			// timestamp, so the next Start will query again.
			if (request.text == "0" || request.text == string.Empty)
			{
				yield break;
			}

			int latestVersion = version;
			// TryParse overwrites latestVersion with 0 when the body is not a number, so for any
			// non-negative version a bad reply shows nothing; a reply of "7" with version 5 shows
			// the alert.
			int.TryParse(request.text, out latestVersion);
			if (latestVersion > version)
			{
				EtceteraAndroid.showAlert("New Update is available", "Would you like to update now", "Update", "Later");
				// The timestamp is written only when the alert is shown, and seconds are dropped,
				// so the 24-hour wait counts from the minute of the last prompt.
				UnityEngine.PlayerPrefs.SetInt("LastUpdateNotificationYear", System.DateTime.Now.Year);
				UnityEngine.PlayerPrefs.SetInt("LastUpdateNotificationMonth", System.DateTime.Now.Month);
				UnityEngine.PlayerPrefs.SetInt("LastUpdateNotificationDay", System.DateTime.Now.Day);
				UnityEngine.PlayerPrefs.SetInt("LastUpdateNotificationHour", System.DateTime.Now.Hour);
				UnityEngine.PlayerPrefs.SetInt("LastUpdateNotificationMinute", System.DateTime.Now.Minute);
			}
		}
    }
	
	void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}
	
	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}

	/// <summary>
	/// Every alert raised through EtceteraAndroid reaches this handler, so it reacts only to the
	/// "Update" button title.
	/// </summary>
	void alertButtonClickedEvent (string positiveButton)
	{
		UnityEngine.Debug.Log("alertButtonClickedEvent: " + positiveButton);
		if (positiveButton == "Update")
		{
			UnityEngine.Application.OpenURL("https://play.google.com/store/apps/details?id=" + bundleIdentifier);
		}
	}

	System.DateTime GetLastUpdateNotificationDate()
	{
		// With no stored keys the defaults build 1 January 1950, 01:01, which is always more than
		// 24 hours ago, so the first launch always checks.
		int year = UnityEngine.PlayerPrefs.GetInt("LastUpdateNotificationYear", 1950);
		int month = UnityEngine.PlayerPrefs.GetInt("LastUpdateNotificationMonth", 1);
		int day = UnityEngine.PlayerPrefs.GetInt("LastUpdateNotificationDay", 1);
		int hour = UnityEngine.PlayerPrefs.GetInt("LastUpdateNotificationHour", 1);
		int minute = UnityEngine.PlayerPrefs.GetInt("LastUpdateNotificationMinute", 1);

		return new System.DateTime(year, month, day, hour, minute, 0);
	}
}
