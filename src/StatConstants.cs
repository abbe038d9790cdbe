/// <summary>
/// String names of player statistics, so every reader and writer of a stat uses one spelling. Most
/// counters have a MAX_ partner key, which the existing comments tie to a single run.
/// </summary>
public class StatConstants
{
	/// <summary>
	/// Each value is its constant's name in PascalCase without underscores. Ordinary string
	/// comparison is case-sensitive, so a stat stored under a differently cased name is a different
	/// key.
	/// </summary>
	public const string SESSIONS = "Sessions";
	public const string COINS_WEALTH = "CoinsWealth";
	public const string TIMES_KILLED = "TimesKilled";
	public const string CHALLENGES_COMPLETED = "ChallengesCompleted";
	public const string ACHIEVEMENTS_COMPLETED = "AchievementsCompleted";
	
	public const string DISTANCE_TRAVELED = "DistanceTraveled";//Run distance
	public const string DISTANCE_TRAVELED_ELEVATED = "DistanceTraveledElevated";//Run distance while on a van or balloon
	/// <summary>
	/// Nothing in this class links a MAX_ key to its base key. The two are independent strings, and
	/// any pairing between them lives in the code that writes the stats.
	/// </summary>
	public const string MAX_DISTANCE_TRAVELED = "MaxDistanceTraveled";
	
	public const string TIME_PLAYED = "TimePlayed";//Time playing a run
	public const string MAX_TIME_PLAYED = "MaxTimePlayed";//Max time playing a run
	
	public const string CHECK_POINTS_REACHED = "CheckPointsReached";
	public const string MAX_CHECK_POINTS_REACHED = "MaxCheckPointsReached";
	
	public const string POWERUPS_COLLECTED = "PowerupsCollected";
	public const string MAX_POWERUPS_COLLECTED = "MaxPowerupsCollected";
	
	public const string WEAPONS_COLLECTED = "WeaponsCollected";
	public const string MAX_WEAPONS_COLLECTED = "MaxWeaponsCollected";
	
	public const string RUN_CASH_COLLECTED = "RunCashCollected";
	public const string MAX_RUN_CASH_COLLECTED = "MaxRunCashCollected";
	
	public const string JUMP = "Jump";
	public const string MAX_JUMP = "MaxJump";
	
	public const string DUCK = "Duck";
	public const string MAX_DUCK = "MaxDuck"; 
	
	public const string ZOMBIES_KILLED = "ZombiesKilled";
	public const string MAX_ZOMBIES_KILLED = "MaxZombiesKilled";
	
	/// <summary>
	/// These five keys split zombie kills by weapon class. They are separate stats, and nothing
	/// here ties their values to ZombiesKilled.
	/// </summary>
	public const string ZOMBIES_KILLED_WITH_ONE_HAND = "ZombiesKilledWithOneHand";
	public const string ZOMBIES_KILLED_WITH_TWO_HAND = "ZombiesKilledWithTwoHand";
	public const string ZOMBIES_KILLED_WITH_MELEE = "ZombiesKilledWithMelee";
	public const string ZOMBIES_KILLED_WITH_SPECIAL = "ZombiesKilledWithSpecial";
	public const string ZOMBIES_KILLED_WITH_RANGED = "ZombiesKilledWithRanged";
	
	/// <summary>
	/// One kill-count key for each of seven zombie types, again independent of ZombiesKilled.
	/// </summary>
	public const string REGULAR_ZOMBIES_KILLED = "RegularZombiesKilled";
	public const string RUNNING_ZOMBIES_KILLED = "RunningZombiesKilled";
	public const string CRAWLING_ZOMBIES_KILLED = "CrawlingZombiesKilled";
	public const string TALL_ZOMBIES_KILLED = "TallZombiesKilled";
	public const string HANGING_ZOMBIES_KILLED = "HangingZombiesKilled";
	public const string ARMORED_ZOMBIES_KILLED = "ArmoredZombiesKilled";
	public const string SHOOTER_ZOMBIES_KILLED = "ShooterZombiesKilled";
	
	public const string HUMANS_KILLED = "HumansKilled";
	public const string MAX_HUMANS_KILLED = "MaxHumansKilled";
	
	public const string DISTANCE_TRAVELED_ZOMBIE = "DistanceTraveledZombie";//Run distance while being a zombie, i.e. after reviving
	
	public const string TIMES_ZOMBIFIED = "TimesZombified";
	
	public const string HIGH_SCORE = "HighScore";
	public const string TOTAL_SCORE = "TotalScore";
	
	public const string MEDKITS_BOUGHT = "MedkitsBought";
	public const string MEDKITS_USED = "MedkitsUsed";
	public const string MEDKITS_EARNED = "MedkitsEarned";
	
	public const string COINS_BOUGHT = "CoinsBought";
	public const string COINS_SPENT = "CoinsSpent";
	public const string COINS_EARNED = "CoinsEarned";
	
	/// <summary>
	/// A combined key that is distinct from PowerupsCollected and WeaponsCollected above. Reading
	/// it never yields either of those stats.
	/// </summary>
	public const string POWERUPS_WEAPONS_COLLECTED = "PowerupsWeaponsCollected";
	public const string MAX_POWERUPS_WEAPONS_COLLECTED = "MaxPowerupsWeaponsCollected";

	public const string TIMES_REVIVED = "TimesRevived";

	//Murdervan

	public const string ZOMBIES_KILLED_MURDER_VAN = "ZombiesKilledMurderVan";
	/// <summary>
	/// Only the murder van kill count has a MAX_ partner. Its distance and parts collected are
	/// single keys.
	/// </summary>
	public const string MAX_ZOMBIES_KILLED_MURDER_VAN = "MaxZombiesKilledMurderVan";

	public const string DISTANCE_TRAVELED_MURDER_VAN = "DistanceTraveledMurderVan";

	public const string MURDER_VAN_PARTS_COLLECTED = "MurderVanPartsCollected";

	public const string TIMES_STUMBLED = "TimesStumbled";
	public const string CHALLENGE_SETS_COMPLETED = "ChallengeSetsCompleted";

	public const string LUCKY_WHEEL_SPINS = "LuckyWheelSpins";

	public const string DAYS_LOGGED_IN_A_ROW = "DaysLoggedInARow";

	/// <summary>
	/// These match the BOOMBOX, SHIELD and DOUBLE_KILL duration bonuses in RunBonusConstants only
	/// by meaning. The two sets of strings use different casing and cannot be swapped for one
	/// another.
	/// </summary>
	public const string ZOMBIES_KILLED_WITH_BOOMBOX = "ZombiesKilledWithBoombox";
	public const string ZOMBIES_KILLED_WITH_SHIELD = "ZombiesKilledWithShield";
	public const string ZOMBIES_KILLED_WITH_DOUBLE_KILL = "ZombiesKilledWithDoubleKill";

}
