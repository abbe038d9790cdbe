/// <summary>
/// String keys for run bonuses in three groups: zombie-related bonuses, durations, hit counts and
/// multipliers, and one-off effects such as extra armor or a free revive. The class holds no logic
/// and only keeps the spelling of each key in one place.
/// </summary>
public class RunBonusConstants
{
	public const string ZOMBIE_COINS = "zombie_coins";
	public const string ZOMBIE_SCORE = "zombie_score";
	public const string ZOMBIE_BRAINS = "zombie_brains";
	public const string MURDER_VAN_DURATION = "murder_van_duration";

	public const string SCORE_MULTIPLIER = "score_multiplier";
	public const string WEAPON_HITS = "weapon_hits";
	public const string RANGED_BULLETS = "ranged_bullets";
	public const string BOOMBOX_DURATION = "boombox_duration";
	public const string SHIELD_DURATION = "shield_duration";
	public const string WHEELS_DURATION = "wheels_duration";
	public const string DOUBLE_KILL_DURATION = "double_kill_duration";
	public const string COIN_MULTIPLIER = "coin_multiplier";

	public const string REWARD = "reward";
	public const string EXTRA_ARMOR = "extra_armor";
	public const string EXTRA_POWERUPS = "extra_powerups";
	public const string FREE_REVIVE = "free_revive";
	public const string ZOMBIES_EXPLODE = "zombies_explode";

}
