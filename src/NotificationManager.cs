/*
 * Registers an Android notification channel at start and wraps scheduling and cancelling on it.
 * Both static methods act only when the Notifi pref is 1. SendNotification returns the scheduled
 * id as a string, or "none" when notifications are off.
 */
using UnityEngine;
using UnityEngine.Android;
using Unity.Notifications.Android;
using System;

public class NotificationManager : MonoBehaviour
{
	void Start()
	{
		CreateAndroidChannel();
	}

	void Update()
	{

	}

	void CreateAndroidChannel()
	{
		AndroidNotificationChannel channel = new AndroidNotificationChannel()
		{
			Id = "cuddlydragons",
			Name = "Cuddly Dragons",
			Importance = Importance.High,
			Description = "Generic notifications",
		};
		AndroidNotificationCenter.RegisterNotificationChannel(channel);
	}

	public static string SendNotification(string title, string label, DateTime date)
	{
		string identifier = "none";
		if (PlayerPrefs.GetInt("Notifi") == 1)
		{
			var notification = new AndroidNotification();
			notification.Title = title;
			notification.Text = label;
			notification.LargeIcon = "icon";
			notification.SmallIcon = "smallicon";
			notification.FireTime = date;

			int id = AndroidNotificationCenter.SendNotification(notification, "cuddlydragons");
			identifier = id.ToString();
		}
		return identifier;
	}

	public static void CancelNotification(string identifier)
	{
		if (PlayerPrefs.GetInt("Notifi") == 1)
		{
			if(identifier != "none")
			{
				// The identifier must be a string returned by SendNotification, since it is parsed
				// back to the integer id.
				AndroidNotificationCenter.CancelScheduledNotification(Int32.Parse(identifier));
			}
		}
	}
}
