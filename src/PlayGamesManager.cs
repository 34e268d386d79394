using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Reports achievements and scores to Google Play Games; the results are only logged.
/// </summary>
public static class PlayGamesManager
{
    public static void UnlockAchievement(string achievementId)
    {
        Social.ReportProgress(achievementId, 100.0, success => Report("unlock " + achievementId, success));
    }

    /// <summary>
    /// Adds one step to an incremental achievement.
    /// </summary>
    public static void IncrementAchievement(string achievementId)
    {
        PlayGamesPlatform.Instance.IncrementAchievement(achievementId, 1, success => Report("increment " + achievementId, success));
    }

    public static void PostScore(string leaderboardId, long score)
    {
        Social.ReportScore(score, leaderboardId, success => Report("score " + score + " on " + leaderboardId, success));
    }

    private static void Report(string what, bool success)
    {
        Debug.Log("PlayGamesManager: " + what + (success ? " done." : " failed."));
    }
}
