/// <summary>
/// String keys for tuning values looked up in static data, such as rate-screen timing, mission
/// lists and run-bonus rarity weights.
/// </summary>
public class StaticDataConstants 
{
	public const string RATES_SCREEN_APPEARANCES = "ratesScreenAppearances";
	public const string LANGUAGES = "languages";
	public const string RATE_SCREEN_INTERVALS = "rateScreenIntervals";
	public const string MISSIONS_PER_LEVEL = "missionsPerLevel";
	public const string REMINDER_LIMIT = "reminderLimit";
	public const string INITIAL_MISSION_LIST = "initialMissionList";
	public const string INITIAL_REWARD_LIST = "initialRewardList";
	public const string FIRST_RAMBO_TOKEN = "firstRamboToken";
	public const string RUNS_PER_INTERSTITIAL = "runsPerInterstitial";
	public const string COINS_PER_TOKEN = "coinsPerToken";
    /// <summary>
    /// These three keys start with a capital letter, unlike the camelCase keys above, so they must
    /// be looked up exactly as written.
    /// </summary>
    public const string RUN_BONUS_COMMON_WEIGHT = "RunBonusCommonWeight";
    public const string RUN_BONUS_UNCOMMON_WEIGHT = "RunBonusUncommonWeight";
    public const string RUN_BONUS_RARE_WEIGHT = "RunBonusRareWeight";

}
