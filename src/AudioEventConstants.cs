/// <summary>
/// Defines string constants grouped under the file's own headings: a mixer name, a default key,
/// zombie and human kinds, obstacle materials, melee weapon materials, guns and thrown objects,
/// hero characters, and event names for zombie, weapon, obstacle, player and movement sounds.
/// Entity and material keys are spaced words such as "Regular Zombie", while event keys are joined
/// capitalised words such as "ZombieReady". Because these are const, each use site gets the literal
/// compiled in, so a changed value only reaches assemblies that are rebuilt.
/// </summary>
public static class AudioEventConstants
{
    //Mixer
    public const string MIXER = "Mixer";

    //DEFAULT
    public const string DEFAULT = "default";

    //ZOMBIES
    public const string REGULAR_ZOMBIE = "Regular Zombie";
    /// <summary>
    /// Each zombie kind key is a spaced name ending in "Zombie", matching the first entry of the
    /// group.
    /// </summary>
    public const string RUNNER_ZOMBIE = "Runner Zombie";
    public const string TALL_ZOMBIE = "Tall Zombie";
    public const string ARMOR_ZOMBIE = "Armor Zombie";
    public const string SHOOTER_ZOMBIE = "Shooter Zombie";
    public const string FLYING_ZOMBIE = "Flying Zombie";
    public const string CRAWLER_ZOMBIE = "Crawler Zombie";

    //HUMANS
    public const string HUMAN_MALE = "Human Male";
    /// <summary>
    /// Human keys use the same spaced naming as the zombie keys above.
    /// </summary>
    public const string HUMAN_FEMALE = "Human Female";

    //OBSTACLES
    public const string CEMENT_OBSTACLE = "Cement Obstacle";
    /// <summary>
    /// Obstacle keys name a material or object and end in "Obstacle", except RIOT_SHIELD at the end
    /// of the group.
    /// </summary>
    public const string METAL_OBSTACLE = "Metal Obstacle";
    public const string VEHICLE_OBSTACLE = "Vehicle Obstacle";
    public const string BARREL_OBSTACLE = "Barrel Obstacle";
    public const string WOOD_OBSTACLE = "Wood Obstacle";
    /// <summary>
    /// Grouped with the obstacles although its value lacks the Obstacle suffix.
    /// </summary>
    public const string RIOT_SHIELD = "Riot Shield";

    //WEAPONS - BLUDGEONS
    public const string CHAINSAW_WEAPON = "Chainsaw Weapon";
    /// <summary>
    /// The only key in the melee block whose value has no "Weapon" suffix.
    /// </summary>
    public const string SHOPPING_CART = "Shopping Cart";
    public const string LAWNMOWER_WEAPON = "Lawnmower Weapon";
    public const string OFFICE_CHAIR_WEAPON = "Office Chair Weapon";
    public const string WHEELCHAIR_WEAPON = "Wheelchair Weapon";
    /// <summary>
    /// From here many keys name a material or build, such as glass, hollow metal, solid metal or
    /// plastic, rather than one object.
    /// </summary>
    public const string GLASS_WEAPON = "Glass Weapon";
    public const string HOLLOW_METAL_WEAPON = "Hollow Metal Weapon";
    public const string TROPHY_WEAPON = "Trophy Weapon";
    public const string MAILBOX_WEAPON = "Mailbox Weapon";
    public const string TROMBONE_WEAPON = "Trombone Weapon";
    public const string SOLID_METAL_WEAPON = "Solid Metal Weapon";
    public const string SLEDGE_WEAPON = "Sledge Weapon";
    public const string BLADE_WEAPON = "Blade Weapon";
    public const string CROWBAR_WEAPON = "Crowbar Weapon";
    public const string WEIGHT_WEAPON = "Weight Weapon";
    public const string LIGHT_METAL_WEAPON = "Light Metal Weapon";
    public const string LAMP_WEAPON = "Lamp Weapon";
    public const string WOOD_WEAPON = "Wood Weapon";
    public const string MALLET_WEAPON = "Mallet Weapon";
    public const string GUITAR_WEAPON = "Guitar Weapon";
    public const string ELECTRIC_GUITAR_WEAPON = "Electric Guitar Weapon";
    /// <summary>
    /// The value spells Rollingpin as one word, unlike the spaced neighbours, so copy it from here
    /// rather than retyping it.
    /// </summary>
    public const string ROLLINGPIN_WEAPON = "Rollingpin Weapon";
    public const string PLASTIC_WEAPON = "Plastic Weapon";
    public const string RUBBER_WEAPON = "Rubber Weapon";
    public const string TENNIS_WEAPON = "Tennis Weapon";
    public const string CLOTH_WEAPON = "Cloth Weapon";
    public const string CACTUS_WEAPON = "Cactus Weapon";

    /// <summary>
    /// Separated from the block above but written in the same spaced Weapon form.
    /// </summary>
    public const string ZOMBIE_WEAPON = "Zombie Weapon";

    public const string TITANIUM_WEAPON = "Titanium Weapon";

    //WEAPONS - GUNS
    public const string BAZOOKA = "Bazooka";
    public const string CROSSBOW = "Crossbow";
    public const string LASER_GUN = "Laser Gun";
    public const string MACHINE_GUN = "Machine Gun";
    public const string NAIL_GUN = "Nail Gun";
    public const string REVOLVER = "Revolver";
    public const string SHOTGUN = "Shotgun";
    /// <summary>
    /// Despite the GUNS heading, this block also holds thrown or hand-held items such as Shuriken,
    /// Puck, Scalpel, Trash Can and Baseball.
    /// </summary>
    public const string SHURIKEN = "Shuriken";
    public const string PUCK = "Puck";
    public const string SCALPEL = "Scalpel";
    public const string TRASH_CAN = "Trash Can";
    public const string FLAMETHROWER = "Flamethrower";
    public const string BASEBALL = "Baseball";
    public const string PISTOL = "Pistol";
    public const string CANNON = "Cannon";
    public const string COIL_GUN = "Coil Gun";
    public const string FIRE_CANNON = "Fire Cannon";
    /// <summary>
    /// Not an alias of FLAMETHROWER: the values differ by a space and a capital T, so the two are
    /// separate keys.
    /// </summary>
    public const string FLAME_THROWER = "Flame Thrower";
    public const string GATLING_GUN = "Gatling Gun";
    /// <summary>
    /// Its value differs from MACHINE_GUN, so the mounted variant has its own key.
    /// </summary>
    public const string MOUNTED_MACHINE_GUN = "Mounted Machine Gun";


    //HERO SFX

    //SHERIFF
    public const string SHERIFF = "Sheriff";

    //REDNECK
    public const string REDNECK = "Redneck";

    //CONSTRUCTION MAN
    public const string CONSTRUCTION_MAN = "Construction Man";

    //NINJA GIRL
    public const string NINJA_GIRL = "Ninja Girl";

    //PUNK GIRL
    public const string PUNK_GIRL = "Punk Girl";

    //BOY LEVEL 1
    public const string BOY_LEVEL_1 = "Boy_Level_1";

    //ARMY MAN
    public const string ARMY_MAN = "Army Man";

    //HIPSTER
    public const string HIPSTER = "Hipster";

    //HOCKEY GIRL
    public const string HOCKEY_GIRL = "HockeyGirl";

    //HOMELESS
    public const string HOMELESS = "Homeless";

    //SURGEON
    public const string SURGEON = "Surgeon";

    //-----------------
    //  GENERAL SFX
    //-----------------

    //ZOMBIE SFX
    public const string ZOMBIE_READY = "ZombieReady";
    /// <summary>
    /// Event keys from here on are joined PascalCase words, unlike the spaced entity keys above.
    /// </summary>
    public const string ZOMBIE_ATTACK = "ZombieAttack";
    public const string ZOMBIE_HURT = "ZombieHurt";

    public const string ZOMBIE_PAIN = "ZombiePain";

    public const string ZOMBIE_FALL = "ZombieFall";

    //WEAPON SFX
    public const string WEAPON_PICKUP = "WeaponPickup";
    public const string WEAPON_HIT = "WeaponHit";
    public const string GUN_FIRED = "GunFired";

    //OBSTACLE SFX
    public const string HIT_OBSTACLE = "HitObstacle";

    //PLAYER SFX

    //Hero
    public const string PLAYER_FALL = "PlayerFall";
    /// <summary>
    /// Player event values all begin with "Player", keeping them apart from the Zombie-prefixed
    /// events above.
    /// </summary>
    public const string PLAYER_PREP = "PlayerPrep";
    public const string PLAYER_ATTACK = "PlayerAttack";
    public const string PLAYER_HURT = "PlayerHurt";
    public const string PLAYER_CRASH = "PlayerCrash";
    public const string PLAYER_DIE = "PlayerDie";
    public const string PLAYER_FLINCH = "PlayerFlinch";

    //Zombie
    public const string FOOT_STEP = "FootStep";
    /// <summary>
    /// These movement keys sit under a Zombie heading but their values carry no Zombie prefix.
    /// </summary>
    public const string FOOT_TURN = "FootTurn";
    public const string FOOT_JUMP = "FootJump";
    public const string FOOT_LAND = "FootLand";
    public const string BODY_SLIDE = "BodySlide";

    /// <summary>
    /// Stands alone after the movement keys, with no heading of its own.
    /// </summary>
    public const string VAN_MOVE = "VanMove";

}
