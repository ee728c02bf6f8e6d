using UnityEngine;

/// <summary>
/// Reports records to the platform's leaderboards and achievements.
/// </summary>
public static class SocialUtility
{
    // The platform's ids; these are placeholders.
    const string scoreLeaderboard = "leaderboard_score";
    const string meterLeaderboard = "leaderboard_meter";
    static readonly string[] achievementIds = { "achievement_level5", "achievement_level10", "achievement_level15", "achievement_level20" };

    public static void ReportScore(int score)
    {
        Social.ReportScore(score, scoreLeaderboard, success => { });
    }

    public static void ReportMeter(int meter)
    {
        Social.ReportScore(meter, meterLeaderboard, success => { });
    }

    // An unlock that the platform accepted sets the local flag, so GameOver reports it once.
    public static void ReportAchievements(int index)
    {
        Social.ReportProgress(achievementIds[index], 100.0, success =>
        {
            if (success) User.user.achievements[index] = true;
        });
    }
}
