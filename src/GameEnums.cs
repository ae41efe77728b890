/// <summary>
/// Shared enums of the game. Values that are cast or compared as numbers keep their numbers.
/// </summary>

public enum BonusItemType
{
    SpeedUp,
    DoubleCoins,
    Magnet,
    FastReload,
    DoubleDamage,
    WeaponLvlBoost,
    AutomaticReload,
    Crystal
}

// BotPosition casts 0 and 1 to the first two.
public enum EnemyType
{
    ENEMY_RANGED = 0,
    ENEMY_MELEE = 1,
    ENEMY_BOTH = 2
}

// The first value is the default: no run going.
public enum GameState
{
    STATE_NONE,
    STATE_PLAYING,
    STATE_PAUSED
}

// Cast to int for the animator's DeathAnim parameter.
public enum DeathAnimation
{
    Smash,
    Fall
}

public enum ObstacleType
{
    Bot,
    Cactus,
    Hole
}

public enum PlayerMountState
{
    UNMOUNTED,
    HORSE,
    BULL,
    NONE
}

public enum WeaponType
{
    WEAPON_PISTOL,
    WEAPON_SHOTGUN,
    WEAPON_MACHINEGUN,
    WEAPON_EXPLOSIVE
}

// Numbered as the saved 1-based difficulty.
public enum LevelDifficulty
{
    EASY = 1,
    MEDIUM = 2,
    HARD = 3
}

public enum ShopPanelButtonState
{
    STATE_BUY,
    STATE_EQUIP
}
