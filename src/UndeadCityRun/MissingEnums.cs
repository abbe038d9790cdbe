// The game's enums that no file held, with the values and order their users imply.
namespace UndeadCityRun
{
    public enum E_GameState
    {
        Run,
        Checkpoint,
        Dead,
        Menu,
        MurderVan,
        Paused
    }

    public enum E_GameMode
    {
        Human,
        Zombie
    }

    // Names are upgrade-level save keys, shared with E_StoreItem.
    public enum E_PowerUpType
    {
        Boombox,
        DoubleKill,
        Shield,
        IncreasedGold,
        MurderVan
    }

    public enum E_SpecialWeaponType
    {
        RollerBlades
    }

    public enum E_DamageType
    {
        Weapon,
        Bullet,
        Shield,
        Obstacle
    }

    public enum E_BulletPosition
    {
        Center,
        Left,
        Right
    }

    public enum E_ImpactPosition
    {
        Origin,
        Head,
        Belly
    }

    public enum E_HumanType
    {
        Boy,
        Girl
    }

    // Flip swaps 0 and 1.
    public enum E_AIAction
    {
        GoLeft,
        GoRight,
        Jump,
        Duck
    }

    // Flip swaps 0 and 1.
    public enum E_TurnDirection
    {
        Left,
        Right
    }

    public enum E_MeleeWeaponTier
    {
        BRONZE,
        SILVER,
        GOLD
    }

    public enum E_RuncashSource
    {
        Pickup,
        Kill,
        Clear
    }

    public enum E_Boolean
    {
        False,
        True
    }

    public enum E_MurderVanGunType
    {
        Cannon,
        CoilGun,
        FireCannon,
        Flamethrower,
        GatlingGun,
        MountedMachineGun
    }

    public enum E_MurderVanPartType
    {
        Armour,
        Guns,
        Wheels
    }

    // Names are upgrade-level save keys, shared with E_PowerUpType and UdSpecialWeapon.KEY.
    public enum E_StoreItem
    {
        Wheeled,
        Boombox,
        DoubleKill,
        Shield,
        Titanium,
        Weapon
    }

    // Indexes UdMainMenu._menus.
    public enum E_MainMenuScreen
    {
        LandingPage,
        Store
    }

    // Saved as an int.
    public enum E_RewardMode
    {
        Cash,
        CharacterToken,
        FirstAidKit,
        ScorePercentage
    }

    public enum E_ObstacleSound
    {
        Default,
        Cement,
        Metal,
        Vehicle,
        Wood,
        Barrel
    }
}
