// Stand-in for the device's local notifications (not rebuilt): it keeps what is scheduled, with its
// time, title and badge number, and writes each call to the log; nothing is ever shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotifications
{
	public class Notification { public DateTime fireDate; public string title; public int badgeNumber; }

	public static readonly List<Notification> Scheduled = new List<Notification>();

	public static void Schedule(DateTime fireDate, string title, int badgeNumber)
	{
		Scheduled.Add(new Notification { fireDate = fireDate, title = title, badgeNumber = badgeNumber });
		Engine.Out.WriteLine("[Notifications] Schedule at " + fireDate.ToString("yyyy-MM-dd HH:mm:ss") + " \"" + title + "\" badge " + badgeNumber);
	}

	public static void CancelAll()
	{
		Engine.Out.WriteLine("[Notifications] CancelAll (" + Scheduled.Count + ")");
		Scheduled.Clear();
	}
}
