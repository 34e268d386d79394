// Stand-in for Unity's UnityEngine.SocialPlatforms: the signed-in local user (named by the
// GAME_PLAYER_NAME setting, default "Player") and the log of reported achievements and scores.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    /// <summary>The one local user: always signed in.</summary>
    internal sealed class SignedInLocalUser : ILocalUser
    {
        internal static readonly SignedInLocalUser instance = new SignedInLocalUser();

        public string userName
        {
            get
            {
                string name = Environment.GetEnvironmentVariable("GAME_PLAYER_NAME");
                return string.IsNullOrEmpty(name) ? "Player" : name;
            }
        }

        public bool authenticated { get { return true; } }
    }

    /// <summary>What was reported to the social platform (Social or Google Play Games), printed as it comes;
    /// achievement steps are summed.</summary>
    internal static class SocialRecord
    {
        internal static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

        internal static void Progress(string achievementID, double progress)
        {
            Debug.Log("[Social] achievement " + achievementID + " progress " + progress);
        }

        internal static void Increment(string achievementID, int steps)
        {
            int total;
            achievementSteps.TryGetValue(achievementID, out total);
            achievementSteps[achievementID] = total + steps;
            Debug.Log("[Social] achievement " + achievementID + " +" + steps + " steps (" + (total + steps) + ")");
        }

        internal static void Score(long score, string board)
        {
            Debug.Log("[Social] score " + score + " on " + board);
        }
    }
}
