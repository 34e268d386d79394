// Stand-in for Unity's UnityEngine.Social: the local user is signed in; reported achievements and
// scores are printed, and the callback is told success.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get { return SignedInLocalUser.instance; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            SocialRecord.Progress(achievementID, progress);
            if (callback != null) callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            SocialRecord.Score(score, board);
            if (callback != null) callback(true);
        }
    }
}
