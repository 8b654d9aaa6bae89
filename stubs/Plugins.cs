// Stand-ins for the Android plugins that the game calls: the alert dialog (EtceteraAndroid and its
// manager's button event) and the analytics agent (FlurryAndroid), which writes each event and its
// parameters to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroid
{
	/// <summary>The buttons of the alert that is shown, or null.</summary>
	internal static string[] shownButtons;

	/// <summary>Shows a native alert; here it is written to the log, and a button is pressed with
	/// EtceteraAndroidManager.OnAlertButtonClicked.</summary>
	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		shownButtons = new[] { positiveButton, negativeButton };
		Engine.Out.WriteLine("[Alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	/// <summary>The user presses a button of the shown alert, which closes: its text reaches the
	/// listeners. With no such button shown, nothing happens.</summary>
	public static void OnAlertButtonClicked(string button)
	{
		if (EtceteraAndroid.shownButtons == null || !EtceteraAndroid.shownButtons.Contains(button))
		{
			Engine.Out.WriteLine("[Alert] no alert with [" + button + "] is shown");
			return;
		}
		EtceteraAndroid.shownButtons = null;
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
	}
}

public static class FlurryAndroid
{
	public static void logEvent(string eventName) { logEvent(eventName, null); }
	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		string args = parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		Engine.Out.WriteLine("[Analytics] " + eventName + args);
	}
	public static void setAge(int age) { Engine.Out.WriteLine("[Analytics] setAge " + age); }
	public static void setGender(string gender) { Engine.Out.WriteLine("[Analytics] setGender " + gender); }
}
