// Stand-in for Google Play Games' GooglePlayGames.PlayGamesPlatform: the signed-in player's name,
// recorded achievement steps, and the loopback real-time client.
using System;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();
        readonly LoopbackRealTimeClient realTime = new LoopbackRealTimeClient();

        PlayGamesPlatform() { }

        public static PlayGamesPlatform Instance { get { return instance; } }

        public IRealTimeMultiplayerClient RealTime { get { return realTime; } }

        public string GetUserDisplayName() { return Social.localUser.userName; }

        /// <summary>Records the steps and calls back success.</summary>
        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            SocialRecord.Increment(achievementID, steps);
            if (callback != null) callback(true);
        }
    }
}
