/// <summary>
/// Request used by the loading service to submit scores to a leaderboard.
/// </summary>
public struct LeaderboardSubmitRequest
{
	/// <summary>
	/// This is a value type: fields start at 0, and copies are independent. Each int caps at
	/// 2,147,483,647.
	/// </summary>
	public int score;
	public int zombiesKilled;
	public int zombiesKilledWithMurderVan;
	public int checkpointsReached;
	public int weaponsCollected;
	public int powerupsCollected;
	public int obstaclesDucked;
	public int obstaclesJumped;

}
