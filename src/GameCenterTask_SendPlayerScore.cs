/// <summary>
/// Queued task that uploads one leaderboard's locally held player score. The constructor stores the
/// leaderboard, GetType identifies the task to the wrapper's queue, and PerformTask reports the
/// score through the platform, calling OnFinish from the callback whether or not the report
/// succeeded.
/// </summary>
public class GameCenterTask_SendPlayerScore : GameCenterTask
{
    private GameCenterLeaderboard leaderboard;

    //================================================================================
    // Public
    //================================================================================

    public GameCenterTask_SendPlayerScore( GameCenterLeaderboard iLeaderboard )
    {
        leaderboard = iLeaderboard;
    }

    //================================================================================

    public override GameCenterTask.Type GetType()
    {
        return GameCenterTask.Type.SendPlayerScore;
    }

    //================================================================================

    public override void PerformTask()
    {
        GameCenter.GameCenterPlatform.ReportScore( leaderboard.leaderboardID, leaderboard.GetPlayerScore(), iSuccess => OnFinish() );
    }
}
