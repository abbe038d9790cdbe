/// <summary>
/// Result used by the Loading service to determine to success of a submitted leaderboard score.
/// </summary>
public struct LeaderboardSubmitResult
{
	/// <summary>
	/// A default instance reads as unsuccessful with a null error.
	/// </summary>
	public bool successful;
	public string error;

}
