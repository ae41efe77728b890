using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's content: what every level, weapon, mount, character, hat, booster and achievement is
/// and costs. PlayerData builds the save from it, PlayerDataHelper reads prices and stats from it.
/// Prefab and sprite fields are set on the asset, not in its data file.
/// </summary>
public class GameData : ScriptableObject
{
    // Variable ids with their starting values.
    public List<VariableStorage> variables = new List<VariableStorage>();
    public List<LevelInfo> levelInfo = new List<LevelInfo>();
    // Groups of three weapons of one type.
    public List<WeaponInfo> weaponInfo = new List<WeaponInfo>();
    public List<MountInfo> mountsInfo = new List<MountInfo>();
    public List<PlayerInfo> playersInfo = new List<PlayerInfo>();
    public List<HatInfo> hatInfo = new List<HatInfo>();
    public List<BonusInfo> bonusInfo = new List<BonusInfo>();
    public List<CowboyAchievementInfo> achievements = new List<CowboyAchievementInfo>();
    public List<string> tips = new List<string>();
    // Seconds between horseshoes, indexed by HorseShoeLevel (0 = no horseshoe).
    public int[] horseShoeSpawnTime;
    // Indexed by the number of unlocked hats besides the first one.
    public List<HatBonus> hatBonuses = new List<HatBonus>();
}

[Serializable]
public class LevelInfo
{
    public string levelName;
    public bool unlockedByDefault;
    // Missions to meet, by 0-based difficulty.
    public LevelMissions[] availableMissions;
}

[Serializable]
public class WeaponInfo
{
    public string name;
    public bool unlockedByDefault;
    public GameObject itemPrefab;
    // Number of opened levels needed to buy it.
    public int requiredLevel;
    public WeaponType weaponType;
    // Levels 0..5; level 0's price is the purchase price.
    public List<WeaponEnhancement> enhancements = new List<WeaponEnhancement>();
}

[Serializable]
public class WeaponEnhancement
{
    public int priceGold;
    public int priceCrystals;
    public int damage;
    public int ammo;
    // Seconds between shots and seconds to reload.
    public float shootingSpeed;
    public float reloadSpeed;
}

[Serializable]
public class MountInfo
{
    public string name;
    public bool unlockedByDefault;
    public GameObject itemPrefab;
    // Levels 0..5; level 0's price is the purchase price.
    public List<MountLevel> levels = new List<MountLevel>();
}

[Serializable]
public class MountLevel
{
    // Seconds until a lost mount comes back.
    public float spawnTime;
    public int priceGold;
    public int priceCrystals;
    // Percent bonuses.
    public int damageBonus;
    public int ammoBonus;
    public int reloadBonus;
    public int shotSpeedBonus;
}

[Serializable]
public class PlayerInfo
{
    public string name;
    public List<SkinInfo> skins = new List<SkinInfo>();
}

[Serializable]
public class SkinInfo
{
    public string name;
    public bool unlockedByDefault;
    public GameObject itemPrefab;
    public GameObject playerShopPrefab;
    public int priceGold;
    public int priceCrystals;
}

[Serializable]
public class HatInfo
{
    public string name;
    public bool unlockedByDefault;
    public GameObject itemPrefab;
    public int priceGold;
    public int priceCrystals;
    public Sprite hatChestSprite;
}

[Serializable]
public class BonusInfo
{
    public string name;
    public BonusItemType bonusType;
    // The pickup handed out by GetBonusGO.
    public GameObject itemPrefab;
    // Levels 0..6.
    public List<BonusLevel> bonusLevels = new List<BonusLevel>();
}

[Serializable]
public class BonusLevel
{
    public int priceGold;
    public int priceCrystals;
    // Seconds the bonus lasts.
    public float duration;
}

[Serializable]
public class HatBonus
{
    // Percent bonuses.
    public int damageBonus;
    public int ammoBonus;
    public int reloadBonus;
    public int shootingSpeedBonus;
}

[Serializable]
public class CowboyAchievementInfo
{
    public int groupID;
    // Progress is cleared at the start of every run.
    public bool oneRunAchievement;
    // Levels of the group, in order of their required amounts.
    public List<SingleAchievementInfo> achievGroup = new List<SingleAchievementInfo>();
}

[Serializable]
public class SingleAchievementInfo
{
    public int achievementId;
    public string name;
    public string description;
    public int requiredAmount;
    // Percent bonuses given once completed.
    public int damageBonus;
    public int ammoBonus;
    public int shootBonus;
    public int reloadBonus;
}
