/*
 * Maps achievement names to Google Play Game Services achievement IDs as string constants. Each
 * value is an opaque ID that must match the service's record character for character, and nothing
 * here checks it. A threshold such as 2500 appears only in a constant's name; the class holds no
 * number that code could compare against. Entries are unordered and tiers of one goal are
 * scattered, so search by name before adding or editing one.
 */
using UnityEngine;

/// <summary>
/// A helper class to hold the Google Play Game Services achievement ids.
/// </summary>
public static class GooglePlayStaticVars
{
    //---------------
    //Achievements
    public const string achievement_reach_100_checkpoints = "CgkIiIy58p0FEAIQGQ";
    /// <summary>
    /// Murder van kill tiers here are 500, 2500 and 125000 in total, plus 50, 100 and 150 within
    /// one run.
    /// </summary>
    public const string achievement_kill_2500_zombies_with_the_murder_van = "CgkIiIy58p0FEAIQNw";
    public const string achievement_duck_under_500_obstacles = "CgkIiIy58p0FEAIQJw";
    /// <summary>
    /// Lifetime zombie kill tiers are 1000, 5000 and 15000; per-run tiers are 100, 250 and 500.
    /// </summary>
    public const string achievement_kill_1000_zombies = "CgkIiIy58p0FEAIQAA";
    /// <summary>
    /// Per-run human eating tiers are 50, 100 and 150; lifetime tiers are 500, 2500 and 12500.
    /// </summary>
    public const string achievement_eat_100_humans_as_a_zombie_in_one_run = "CgkIiIy58p0FEAIQMQ";
    public const string achievement_eat_150_humans_as_a_zombie_in_one_run = "CgkIiIy58p0FEAIQMg";
    /// <summary>
    /// Lifetime distance tiers are 50000, 500000 and 2500000 meters; per-run tiers are 2000, 5000
    /// and 10000.
    /// </summary>
    public const string achievement_travel_500000_meters = "CgkIiIy58p0FEAIQEw";
    /// <summary>
    /// Lifetime score tiers are 200000, 1000000 and 5000000; per-run tiers are 50000, 150000 and
    /// 300000.
    /// </summary>
    public const string achievement_score_5000000_points = "CgkIiIy58p0FEAIQDg";
    public const string achievement_score_150000_points_in_a_run = "CgkIiIy58p0FEAIQEA";
    public const string achievement_eat_2500_humans_as_a_zombie = "CgkIiIy58p0FEAIQLg";
    public const string achievement_score_50000_points_in_a_run = "CgkIiIy58p0FEAIQDw";
    /// <summary>
    /// Per-run coin tiers are 500, 1000 and 2500; lifetime tiers are 5000, 15000 and 50000.
    /// </summary>
    public const string achievement_collect_2500_coins_in_a_run = "CgkIiIy58p0FEAIQIw";
    public const string achievement_kill_250_zombies_in_a_run = "CgkIiIy58p0FEAIQBA";
    public const string achievement_eat_50_humans_as_a_zombie_in_one_run = "CgkIiIy58p0FEAIQMA";
    /// <summary>
    /// Weapons and powerups share one name here, with tiers 200, 1000 and 5000; the double
    /// underscore is part of each such name.
    /// </summary>
    public const string achievement_collect_5000_weapons__powerups = "CgkIiIy58p0FEAIQHQ";
    public const string achievement_travel_50000_meters = "CgkIiIy58p0FEAIQEg";
    public const string achievement_kill_500_zombies_in_a_run = "CgkIiIy58p0FEAIQBQ";
    public const string achievement_kill_100_zombies_in_a_run = "CgkIiIy58p0FEAIQAw";
    /// <summary>
    /// Zombie-form distance tiers are 10000, 50000 and 250000 meters.
    /// </summary>
    public const string achievement_run_10000_meters_as_a_zombie = "CgkIiIy58p0FEAIQMw";
    /// <summary>
    /// Running zombie and fat zombie kills both use tiers of 200, 1000 and 3000.
    /// </summary>
    public const string achievement_kill_1000_running_zombies = "CgkIiIy58p0FEAIQBw";
    /// <summary>
    /// Stumble tiers are 50, 250 and 1000.
    /// </summary>
    public const string achievement_stumble_250_times = "CgkIiIy58p0FEAIQQw";
    public const string achievement_stumble_1000_times = "CgkIiIy58p0FEAIQRA";
    public const string achievement_eat_12500_humans_as_a_zombie = "CgkIiIy58p0FEAIQLw";
    public const string achievement_kill_200_fat_zombies = "CgkIiIy58p0FEAIQCQ";
    public const string achievement_travel_2500000_meters = "CgkIiIy58p0FEAIQFA";
    public const string achievement_travel_10000_meters_in_a_run = "CgkIiIy58p0FEAIQFw";
    public const string achievement_score_1000000_points = "CgkIiIy58p0FEAIQDQ";
    public const string achievement_kill_500_zombies_with_the_murder_van = "CgkIiIy58p0FEAIQNg";
    public const string achievement_kill_1000_fat_zombies = "CgkIiIy58p0FEAIQCg";
    /// <summary>
    /// Mission set tiers are 10, 30 and 100.
    /// </summary>
    public const string achievement_complete_100_mission_sets = "CgkIiIy58p0FEAIQRw";
    /// <summary>
    /// Murder van distance tiers are 50000, 500000 and 2500000 meters.
    /// </summary>
    public const string achievement_travel_2500000_meters_with_the_murder_van = "CgkIiIy58p0FEAIQPg";
    /// <summary>
    /// Revive tiers are 10, 25 and 100.
    /// </summary>
    public const string achievement_revive_10_times = "CgkIiIy58p0FEAIQKg";
    public const string achievement_complete_10_mission_sets = "CgkIiIy58p0FEAIQRQ";
    /// <summary>
    /// Login streak tiers are 3, 7 and 14 days in a row.
    /// </summary>
    public const string achievement_log_in_14_days_in_a_row = "CgkIiIy58p0FEAIQTQ";
    public const string achievement_collect_500_coins_in_a_run = "CgkIiIy58p0FEAIQIQ";
    /// <summary>
    /// Murder van part tiers are 4, 12 and 20.
    /// </summary>
    public const string achievement_collect_20_parts_of_the_murder_van = "CgkIiIy58p0FEAIQQQ";
    /// <summary>
    /// Lucky wheel spin tiers are 10, 25 and 50.
    /// </summary>
    public const string achievement_spin_the_lucky_wheel_10_times = "CgkIiIy58p0FEAIQSA";
    public const string achievement_stumble_50_times = "CgkIiIy58p0FEAIQQg";
    public const string achievement_log_in_3_days_in_a_row = "CgkIiIy58p0FEAIQSw";
    /// <summary>
    /// Ducking tiers are 500, 5000 and 15000 obstacles.
    /// </summary>
    public const string achievement_duck_under_15000_obstacles = "CgkIiIy58p0FEAIQKQ";
    public const string achievement_revive_25_times = "CgkIiIy58p0FEAIQKw";
    public const string achievement_score_300000_points_in_a_run = "CgkIiIy58p0FEAIQEQ";
    public const string achievement_run_250000_meters_as_a_zombie = "CgkIiIy58p0FEAIQNQ";
    /// <summary>
    /// Jumping tiers are 500, 5000 and 15000 obstacles.
    /// </summary>
    public const string achievement_jump_over_5000_obstacles = "CgkIiIy58p0FEAIQJQ";
    public const string achievement_kill_5000_zombies = "CgkIiIy58p0FEAIQAQ";
    public const string achievement_kill_125000_zombies_with_the_murder_van = "CgkIiIy58p0FEAIQOA";
    public const string achievement_jump_over_15000_obstacles = "CgkIiIy58p0FEAIQJg";
    public const string achievement_kill_50_zombies_with_the_murder_van_in_one_run = "CgkIiIy58p0FEAIQOQ";
    public const string achievement_kill_3000_fat_zombies = "CgkIiIy58p0FEAIQCw";
    public const string achievement_collect_200_weapons__powerups = "CgkIiIy58p0FEAIQGw";
    public const string achievement_collect_5000_coins = "CgkIiIy58p0FEAIQHg";
    public const string achievement_eat_500_humans_as_a_zombie = "CgkIiIy58p0FEAIQLQ";
    public const string achievement_travel_5000_meters_in_a_run = "CgkIiIy58p0FEAIQFg";
    public const string achievement_spin_the_lucky_wheel_50_times = "CgkIiIy58p0FEAIQSg";
    public const string achievement_collect_15000_coins = "CgkIiIy58p0FEAIQHw";
    public const string achievement_travel_2000_meters_in_a_run = "CgkIiIy58p0FEAIQFQ";
    public const string achievement_travel_500000_meters_with_the_murder_van = "CgkIiIy58p0FEAIQPQ";
    public const string achievement_spin_the_lucky_wheel_25_times = "CgkIiIy58p0FEAIQSQ";
    public const string achievement_revive_100_times = "CgkIiIy58p0FEAIQLA";
    public const string achievement_run_50000_meters_as_a_zombie = "CgkIiIy58p0FEAIQNA";
    public const string achievement_kill_100_zombies_with_the_murder_van_in_one_run = "CgkIiIy58p0FEAIQOg";
    public const string achievement_duck_under_5000_obstacles = "CgkIiIy58p0FEAIQKA";
    public const string achievement_kill_3000_running_zombies = "CgkIiIy58p0FEAIQCA";
    public const string achievement_collect_12_parts_of_the_murder_van = "CgkIiIy58p0FEAIQQA";
    /// <summary>
    /// Checkpoint tiers are 25, 100 and 500.
    /// </summary>
    public const string achievement_reach_25_checkpoints = "CgkIiIy58p0FEAIQGA";
    public const string achievement_collect_1000_coins_in_a_run = "CgkIiIy58p0FEAIQIg";
    public const string achievement_score_200000_points = "CgkIiIy58p0FEAIQDA";
    public const string achievement_jump_over_500_obstacles = "CgkIiIy58p0FEAIQJA";
    public const string achievement_collect_50000_coins = "CgkIiIy58p0FEAIQIA";
    public const string achievement_log_in_7_days_in_a_row = "CgkIiIy58p0FEAIQTA";
    public const string achievement_kill_150_zombies_with_the_murder_van_in_one_run = "CgkIiIy58p0FEAIQOw";
    public const string achievement_travel_50000_meters_with_the_murder_van = "CgkIiIy58p0FEAIQPA";
    public const string achievement_reach_500_checkpoints = "CgkIiIy58p0FEAIQGg";
    public const string achievement_collect_1000_weapons__powerups = "CgkIiIy58p0FEAIQHA";
    public const string achievement_kill_200_running_zombies = "CgkIiIy58p0FEAIQBg";
    public const string achievement_kill_15000_zombies = "CgkIiIy58p0FEAIQAg";
    public const string achievement_complete_30_mission_sets = "CgkIiIy58p0FEAIQRg";
    public const string achievement_collect_4_parts_of_the_murder_van = "CgkIiIy58p0FEAIQPw";
}
