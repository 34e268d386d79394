// Stand-in for Unity's Mobile Notifications (Unity.Notifications.Android): prints the
// channels and the scheduled and cancelled notifications; nothing is shown.
using System;

namespace Unity.Notifications.Android
{
    public enum Importance { High = 4 }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        static int lastId;

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            UnityEngine.Debug.Log("[Notifications] channel " + channel.Id + " \"" + channel.Name + "\" (" + channel.Importance + ")");
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            // Ids here are a plain counter starting at 1 for the run, not ids of any notification
            // the system scheduled.
            int id = ++lastId;
            UnityEngine.Debug.Log("[Notifications] scheduled " + id + " on " + channelId + ": \"" + notification.Title + "\" \"" +
                notification.Text + "\" at " + notification.FireTime.ToString("yyyy-MM-dd HH:mm:ss"));
            return id;
        }

        public static void CancelScheduledNotification(int id)
        {
            UnityEngine.Debug.Log("[Notifications] cancelled " + id);
        }
    }
}
