/*
 * Gathers shared constant values in one static class: score and checkpoint tuning numbers, ad
 * placement names, tier and upgrade limits, asset bundle names with matching prefab paths, layer
 * and tag names, localization keys, and the string names of game events. Being const, each value
 * is compiled into the code that reads it, so a change takes effect only once that code is
 * rebuilt.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public static class UdConstants
    {
        /// <summary>
        /// Numeric gameplay tuning; the score multiplier is an int while the checkpoint length is a
        /// float.
        /// </summary>
        public const int START_SCORE_MULTIPLIER = 100;
        public const float CHECKPOINT_LENGTH = 28f;
        /// <summary>
        /// Ad placement identifiers kept as plain strings, so their spelling must match wherever
        /// they are looked up.
        /// </summary>
        public const string AD_PLACEMENT_FREE_REVIVE = "FreeRevive";
        public const string AD_PLACEMENT_CHECKPOINT = "CheckpointVideo";
        public const string AD_PLACEMENT_WHEEL = "WheelVideo";
        /// <summary>
        /// Prefix for tier labels, with the trailing space included so a number can follow
        /// directly: "Tier " + 3 gives "Tier 3".
        /// </summary>
        public const string NAME_TIER = "Tier ";
        /// <summary>
        /// Upper limits for tiers, armor, zombie health and the number of upgrades.
        /// </summary>
        public const int MAX_TIER = 6;
        public const int MAX_ARMOR = 4;
        public const int MAX_ZOMBIE_HEALTH = 100;
        public const int NB_UPGRADES = 5;
        /// <summary>
        /// Asset bundle names, each pairing with a prefab folder path below, such as weapons with
        /// Assets/Prefabs/Weapons/.
        /// </summary>
        public const string BUNDLE_CHARACTERS = "characters";
        public const string BUNDLE_ZOMBIES = "zombies";
        public const string BUNDLE_WEAPONS = "weapons";
        public const string BUNDLE_GUNS = "guns";
        public const string BUNDLE_POOLS = "pools";
        public const string BUNDLE_VAN_PARTS = "vanparts";
        public const string BUNDLE_VAN_GUNS = "vanguns";
        /// <summary>
        /// These folder paths end with a slash so an asset file name can be appended directly.
        /// </summary>
        public const string PATH_CHARACTERS = "Assets/Prefabs/Characters/";
        public const string PATH_PROGRESSION_CHARACTERS = "Assets/Prefabs/CharacterProgressions/";
        public const string PATH_ZOMBIES = "Assets/Prefabs/Zombies/";
        public const string PATH_WEAPONS = "Assets/Prefabs/Weapons/";
        public const string PATH_GUNS = "Assets/Prefabs/Guns/";
        public const string PATH_POOLS = "Assets/Prefabs/Pools/";
        public const string PATH_SETTINGS = "Assets/Data/Settings.asset";
        /// <summary>
        /// Unlike the folders above, these weapon subfolder paths carry no trailing slash.
        /// </summary>
        public const string PATH_ONE_HANDED_WEAPONS = "Assets/Prefabs/Weapons/One Handed";
        public const string PATH_TWO_HANDED_WEAPONS = "Assets/Prefabs/Weapons/Two Handed";
        public const string PATH_PUSHERS_WEAPONS = "Assets/Prefabs/Weapons/Pushers";
        public const string PATH_ROLLER_BLADES_WEAPONS = "Assets/Prefabs/Weapons/Rollder Blades";
        public const string PATH_VAN_PARTS = "Assets/Prefabs/Van Parts/";
        public const string PATH_VAN_GUNS = "Assets/Prefabs/Van Parts/Guns/";
        /// <summary>
        /// Layer names; as strings they must be spelled exactly like the layers they refer to.
        /// </summary>
        public const string LAYER_WEAPON = "Weapon";
        public const string LAYER_BULLET = "Bullet";
        public const string LAYER_BULLET_SHELLPROOF = "Bullet Shellproof";
        public const string LAYER_ZOMBIE = "Zombie";
        public const string LAYER_HUMAN = "Human";
        public const string TAG_UNBREAKABLE = "Unbreackable";
        public const string TAG_FORCE_DEATH = "Force Death";
        public const string TAG_ARMY_BULLET = "Army Bullet";
        public const string NO_PARAMETER = "";
        /// <summary>
        /// General identifiers for the player, pickup kinds and run outcomes.
        /// </summary>
        public const string PLAYER = "Player";
        public const string RAMBO_NAME = "John";
        public const string BOOST = "Boost";
        public const string POWERUP = "Powerup";
        public const string WEAPON = "Weapon";
        public const string DEATH = "Death";
        public const string RESTART = "Restart";
        public const string QUIT = "Quit";
        /// <summary>
        /// Keys for localized text.
        /// </summary>
        public const string LOC_MAX = "ui_max";
        public const string LOC_AMOUNT = "amount";
        /// <summary>
        /// Game event names in upper case with underscores; the code that raises an event and the
        /// code that handles it must use the same string.
        /// </summary>
        public const string LEVEL_START = "LEVEL_START";
        public const string LEVEL_END = "LEVEL_END";
        public const string ZOMBIFIED = "ZOMBIFIED";
        public const string CHECKPOINT_REACHED = "CHECKPOINT_REACHED";
        public const string RUN_BONUS_CHANGED = "RUN_BONUS_CHANGED";
        public const string PLAYER_KILLED = "PLAYER_KILLED";
        public const string PLAYER_REVIVED = "PLAYER_REVIVED";
        public const string PLAYER_ATTACKED = "PLAYER_EATEN";
        public const string ENEMY_DAMAGED = "ENEMY_DAMAGED";
        public const string ENEMY_READIES = "ENEMY_READIES";
        public const string HUMAN_EATEN = "HUMAN_EATEN";
        public const string HUMAN_FLEES = "HUMAN_FLEES";
        public const string WEAPON_FIRES = "WEAPON_FIRES";
        public const string VAN_WEAPON_FIRES = "VAN_WEAPON_FIRES";
        public const string PICKUP_IGNORED = "PICKUP_IGNORED";
        public const string WEAPON_AQUIRED = "WEAPON_AQUIRED";
        public const string POWERUP_AQUIRED = "POWERUP_AQUIRED";
        public const string SCORE_MULTIPLIER_INCREASE = "SCORE_MULTIPLIER_INCREASE";
        public const string RESOURCE_AQUIRED = "RESOURCE_AQUIRED";
        public const string CASH_AQUIRED = "CASH_AQUIRED";
        public const string RUN_CASH_CHANGED = "RUN_CASH_CHANGED";
        public const string SPECIAL_WEAPON_AQUIRED = "SPECIAL_WEAPON_AQUIRED";
        public const string CONSECUTIVE_DAYS_LOGGED_IN = "CONSECUTIVE_DAYS_LOGGED_IN";
        public const string BONUS_WHEEL_SPUN = "BONUS_WHEEL_SPUN";
        public const string NEW_SCORE = "NEW_SCORE";
    }
}
