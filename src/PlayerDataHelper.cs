/*
 * Wraps the saved player state (a PlayerDataStorageV1) together with the game configuration
 * reached through PlayerData.instance.gameDataScriptableObject, and answers shop, progress and
 * bonus questions by combining the two. Saved lists for weapons, vehicles, hats, bonuses and
 * players are read with the same index as the matching configuration lists, so both must keep the
 * same order. Currencies and counters live in a keyed integer list that GetVariable reads and
 * SetVariable writes. Purchase methods take prices from the current state, deduct them, change the
 * item, update achievement progress and then call PlayerData.instance.StorePlayerData. Of those,
 * only BuyBooster checks affordability itself; the rest leave that to the matching CanBuy method.
 * The final weapon stats scale configured values by a percent bonus summed from hats,
 * achievements, the current vehicle and upgrades of specific weapon slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System;
/// <summary>
/// Player data helper - used for all kind of hard calculations on pruchased player parameters
/// </summary>
[System.Serializable]
public class PlayerDataHelper
{
	/// <summary>
	/// Factors applied to the triangular sum of weapon-slot upgrade levels in the GetUpdates*Bonus
	/// methods. Damage gets 2/3 of a percent per summed level; ammo, speed and reload get 1/3.
	/// </summary>
	private const float BONUS_PER_DAMAGE_UPDATE_MOD = 2.0f / 3.0f;
	private const float BONUS_PER_AMMO_UPDATE_MOD = 1.0f / 3.0f;
	private const float BONUS_PER_SPEED_UPDATE_MOD = 1.0f / 3.0f;
	private const float BONUS_PER_RELOAD_UPDATE_MOD = 1.0f / 3.0f;

	//percents
	private const float BONUS_PER_DAMAGE_ACHIEV_MOD = 1.0f;
	/// <summary>
	/// Factors applied to the summed achievement bonuses before rounding. Ammo is counted in full;
	/// speed and reload (the next two) are halved.
	/// </summary>
	private const float BONUS_PER_AMMO_ACHIEV_MOD = 1.0f;
	private const float BONUS_PER_SPEED_ACHIEV_MOD = 1.0f/2.0f;
	private const float BONUS_PER_RELOAD_ACHIEV_MOD = 1.0f /2.0f;

	#region common methods/properties

	/// <summary>
	/// Set only by the first constructor call. Later instances still get their own data, but this
	/// static reference keeps pointing to the first one.
	/// </summary>
	public static PlayerDataHelper instance = null;
	/// <summary>
	/// Every saved value passes through this storage object. ReassignData can replace it without
	/// touching instance.
	/// </summary>
	private PlayerDataStorageV1 data;

	/// <summary>
	/// The warning is logged, and data is still assigned, when another instance already exists, so
	/// a second helper works on its own storage.
	/// </summary>
	public PlayerDataHelper (PlayerDataStorageV1 playerData) {
		if (instance == null)
			instance = this;
		else
			Debug.LogWarning ("PlayerData instance already exists!");
		data = playerData;
	}

	/// <summary>
	/// Swaps the storage behind the existing helper. Every property reads data on each access, so
	/// the new values show up immediately.
	/// </summary>
	public void ReassignData(PlayerDataStorageV1 playerData){
		data = playerData;
	}

	public DateTime LastDailyRewardDate {
		get{ 
			return data.lastDailyRewardDate;
		} 
		set {			
			data.lastDailyRewardDate = value;
		}
	}

    /// <summary>
    /// Reads the shared configuration asset on every access instead of caching it, so
    /// PlayerData.instance must exist before any member that uses it is called.
    /// </summary>
    private GameData GetGameData
    {
        get 
        {
            return PlayerData.instance.gameDataScriptableObject;
        }
    }
    /// <summary>
    /// Get any game int variable by id
    /// </summary>
    /// <param name="varId">Variable unique id</param>
    /// <returns>Value of the variable</returns>
    public int GetVariable(string varId)
    {
		// Linear search by id. The first matching entry wins.
		for(int i=0;i<data.variables.Count;i++)
		{
			// Reading an id that has not been stored yet adds a new entry, so even a getter such
			// as Gold grows the saved list.
			if(data.variables[i].variableId==varId)
				return data.variables[i].value;
		}
		// if previous didnt happend than we need to add new one
		data.variables.Add(new VariableStorage(varId,0));
		// Returns the value of the entry that was just appended, which was created with 0.
		return data.variables[data.variables.Count-1].value;
    }

    /// <summary>
    /// Set any game int variable by id
    /// </summary>
    /// <param name="varId">Variable unique id</param>
    /// <param name="varValue">Value of the variable</param>
    public void SetVariable(string varId, int varValue)
    {
		
		// Only updates entries that already exist. An id that was never read or created is
		// silently ignored. There is no break, so every entry with that id gets the value.
		for(int i=0;i<data.variables.Count;i++)
		{
			if(data.variables[i].variableId==varId)
			{				
				// The entry is copied out, changed and written back into the list, which keeps the
				// change even if VariableStorage is a value type.
				VariableStorage vs  = data.variables[i];
				vs.value = varValue;
				data.variables[i] = vs;
			}
		}
    }

    /// <summary>
    /// Returns an empty string when no tips are configured, which keeps Random.Range from being
    /// called on an empty range.
    /// </summary>
    public string GetRandomTip()
    {
        var tipsList = GetGameData.tips;
        if (tipsList.Count == 0)
        {
            return string.Empty;
        }
        else
            return tipsList[UnityEngine.Random.Range(0, tipsList.Count)];
    }
    #endregion

    #region Money & Progress

    /// <summary>
    /// Gold is stored under the variable id "Cash", not "Gold".
    /// </summary>
    public int Gold
    {
        get { return GetVariable("Cash"); }
        set { SetVariable("Cash", value); }
    }

  
    /// <summary>
    /// Because the setter only updates existing entries, a compound assignment such as Crystals -=
    /// n works: its getter runs first and creates the entry if needed.
    /// </summary>
    public int Crystals
    {
        get { return GetVariable("Crystals"); }
        set 
        {
            SetVariable("Crystals", value);
            
        }
    }

	// common money earning multiplier (percents)
	public float GoldDifficultyMultiplier
	{
		// Used by GetLevelMissionGoldReward as a factor on the part of a level cash multiplier
		// that is above 1.
		get {return PlayerData.instance.goldDifficultyMultiplier;}
	}

    public int TotalTime
    {
        get { return GetVariable("TotalTime"); }
        set { SetVariable("TotalTime", value); }
    }

    public int UpgradesBought
    {
        get { return GetVariable("UpgradesBought"); }
        set { SetVariable("UpgradesBought", value); }
    }

    /// <summary>
    /// Stored as 1 for true and 0 for false. Any other stored value reads as false.
    /// </summary>
    public bool TutorialDone
    {
        get { return GetVariable("TutorialDone") == 1; }
        set { SetVariable("TutorialDone", value?1:0); }
    }

    /// <summary>
    /// Values below PlayerData.instance.minMaxLvlBonusChance are dropped without notice, and the
    /// old value stays.
    /// </summary>
    public int MaxLvlWeaponBonusChance
    {
        get { return GetVariable("MaxLvlWeaponBonusChance"); }
        set 
        {
            if(value>=PlayerData.instance.minMaxLvlBonusChance)
                SetVariable("MaxLvlWeaponBonusChance", value); 
        }
    }

    /// <summary>
    /// Indexes the configured spawn time table with the stored HorseShoeLevel, so that level must
    /// stay within the table's bounds; CheckHorseshoeStatus only writes 0 to 3.
    /// </summary>
    public int HorseShoeTime
    {
        get {
            return PlayerData.instance.gameDataScriptableObject.horseShoeSpawnTime[GetVariable("HorseShoeLevel")];
        }
    }

    #endregion

    #region Horse Shoes
    public int GetHorseShoeLevel() { return GetVariable("HorseShoeLevel"); }
    /// <summary>
    /// Derives HorseShoeLevel entirely from the saved difficulty progress of "Level10", overwriting
    /// whatever was stored.
    /// </summary>
    public void CheckHorseshoeStatus()
    {
        // because of previous bug with bosses check that tenth level is completely completed
        var lvl10i = GetLevelSaveData("Level10");
        // For example, progress 4 or more gives 1, 3 gives 2, 2 gives 3, and 0 or 1 leaves the
        // level at 0. So more progress on that level gives a lower level index.
        int lvl10d = lvl10i.levelDifficulty;
        int newHorse = 0;
        
        if (lvl10d > 3)
            newHorse = 1;
        else if(lvl10d > 2)
            newHorse = 2;
        else if(lvl10d > 1)
            newHorse = 3;
        
        SetVariable("HorseShoeLevel", newHorse);
    }
    #endregion

    #region Missions

    /// <summary>
    /// Flat mission rewards taken from PlayerData.instance. The gold amount is scaled per level by
    /// GetLevelMissionGoldReward.
    /// </summary>
    public int MissionCrystalsReward { get { return PlayerData.instance.crystalsMissionCompletetionReward; } }
    public int MissionGoldReward    { get { return PlayerData.instance.goldMissionCompletetionReward; } }


    /// <summary>
    /// Gets mission gold reward
    /// </summary>
    /// <param name="levelName"></param>
    /// <returns></returns>
    public int GetLevelMissionGoldReward(string levelName, LevelDifficulty difficulty)
    {
        // The level comes from the LevelData prefabs, not from the save, so levelName must match a
        // child of PlayerData.instance.levelList.
        LevelData level = GetLevelPrefabData(levelName);
        float cashMod = level.GetLevelCashMultiplier(difficulty);
        // Only the part above 1 is scaled. For example, a multiplier of 1.5 and a
        // GoldDifficultyMultiplier of 2 give 1 + 0.5 * 2 = 2.0, so a base reward of 100 becomes
        // 200. A multiplier below 1 is used unchanged.
        if (cashMod >= 1) //upscaling based on difficulty and level complexity
        {
            cashMod= 1 + ((level.GetLevelCashMultiplier(difficulty) - 1) * instance.GoldDifficultyMultiplier);
        }
        return Mathf.RoundToInt(MissionGoldReward * cashMod);
    }

    /// <summary>
    /// Surcharge added to weapon gold prices that grows with each purchase. For example, 4 upgrades
    /// bought and an increase of 50 add 200 gold.
    /// </summary>
    public int AdditionalUpgradesPrice
	{
		get { return UpgradesBought * PlayerData.instance.upgradePriceIncrease; }
	}

    /// <summary>
    /// difficulty is 1-based here, and bossKilled is indexed with difficulty - 1.
    /// </summary>
    public bool IsBossDefeated(string level, int difficulty)
    {
        LevelProgress loadedLevel = GetLevelSaveData(level);
        if (loadedLevel.bossKilled[difficulty - 1] == true)
        {
           
            return true;           
        }
        return false;
    }

    /// <summary>
    /// Returns the crystal reward only the first time per difficulty. It marks the boss as killed
    /// in the saved level object, so later calls return 0. It does not store the data itself.
    /// </summary>
    public int GetBossCrystalReward(string level, int difficulty)
    {
        LevelProgress savedLevel = GetLevelSaveData(level);
        if (savedLevel.bossKilled[difficulty - 1] == false)
        {
            // The highest difficulty pays 2 crystals, every other difficulty pays 1.
            int crystalsReward = difficulty == PlayerData.MAX_LEVEL_DIFFICULTY?2:1;
            savedLevel.bossKilled[difficulty - 1] = true;

            return crystalsReward;
        }
        return 0;
    }

    #endregion

    #region Levels

    //used to store levels progress
    private List<LevelProgress> LevelProgress
    {
        // Saved progress per level. levelDifficulty 0 means locked, 1 means unlocked, and each
        // completion through CompleteLevel raises it by one.
        get { return data.levelProgress; }
        set { data.levelProgress = value; }
    }
    
    /// <summary>
    /// Walks the children of PlayerData.instance.levelList and returns the first LevelData whose
    /// levelName matches, or null when none does.
    /// </summary>
    public LevelData GetLevelPrefabData(string levelName)
    {        
        for (int i = 0; i < PlayerData.instance.levelList.transform.childCount; i++)
        {
            LevelData level = PlayerData.instance.levelList.transform.GetChild(i).GetComponent<LevelData>();
            if (level.levelName == levelName)
                return level;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the save has no entry with that name. Most callers here use the result
    /// directly.
    /// </summary>
    public LevelProgress GetLevelSaveData(string levelName)
    {
        for (int i = 0; i < LevelProgress.Count; i++)
        {
            if (levelName == LevelProgress[i].levelName)
                return LevelProgress[i];
        }
        return null;
    }

    /// <summary>
    /// Configuration counterpart of GetLevelSaveData, searched in the gameDataScriptableObject
    /// levelInfo list. Returns null when there is no match.
    /// </summary>
    public LevelInfo GetLevelGameData(string levelName)
    {
        for (int i = 0; i < GetGameData.levelInfo.Count; i++)
        {
            if (levelName == GetGameData.levelInfo[i].levelName)
                return GetGameData.levelInfo[i];
        }
        return null;
    }        

    /// <summary>
    /// A difficulty counts as completed once the saved progress has passed it. For example,
    /// progress 3 reports difficulties 1 and 2 as completed, but not 3.
    /// </summary>
    public bool IsLevelCompleted(string levelName, int difficulty)
    {
        LevelProgress level = GetLevelSaveData(levelName);
        return level.levelDifficulty > difficulty;
    }

    /// <summary>
    /// Moves a locked level (0) to its first difficulty and leaves any higher progress unchanged,
    /// so calling it again does nothing.
    /// </summary>
    public void UnlockLevel(string levelName)
    {
        LevelProgress level = GetLevelSaveData(levelName);
        if (level.levelDifficulty == 0)
            level.levelDifficulty = 1;
    }
    #endregion

    #region Completing missions

    public void SetCompletedMissionReward()
    {
        // Adds to the live PlayerController counters, not to the saved Gold and Crystals
        // variables. Gold is scaled by the game controller's current multiplier and rounded.
        PlayerController.instance.crystals += Mathf.RoundToInt(MissionCrystalsReward);
        PlayerController.instance.gold += Mathf.RoundToInt(MissionGoldReward * GameController.instance.GoldMultiplier);
    }

    /// <summary>
    /// diff is a 0-based index into the configured missions per difficulty, unlike the 1-based
    /// difficulty used for bosses.
    /// </summary>
    public LevelMissions GetAvaliableLevelMissions(string levelName, int diff)
    {
        var levelData = GetLevelGameData(levelName);
        return levelData.availableMissions[diff];
    }

    public LevelMissions GetCompletedLevelMissions(string levelName, int diff)
    {
        var levelSave = GetLevelSaveData(levelName);
        return levelSave.completedMissions[diff];
    }

    //complete level according to player's current stats
    public bool CompleteLevel(LevelData level)
    {
        // Recomputes the horseshoe level from Level10's progress before this completion changes
        // any progress.
        CheckHorseshoeStatus();
        var savedLevel = GetLevelSaveData(level.levelName);

        //if already opened all difficulties - return
        if (savedLevel.levelDifficulty > PlayerData.MAX_LEVEL_DIFFICULTY)
            return false;

        //check if avaliable are completed
		bool result = false;
		// static check - we need to minus startLevel (from 0-index)
		int difficultyToCheck = Mathf.Clamp(savedLevel.levelDifficulty-1,0,3);
		// missions check
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).killHalf 		|| savedLevel.completedMissions[difficultyToCheck].killHalf)
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).machinegun 		|| savedLevel.completedMissions[difficultyToCheck].machinegun)
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).cashCollect 		|| savedLevel.completedMissions[difficultyToCheck].cashCollect)
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).noKills 		|| savedLevel.completedMissions[difficultyToCheck].noKills)
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).pistol 			|| savedLevel.completedMissions[difficultyToCheck].pistol)
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).rocket 			|| savedLevel.completedMissions[difficultyToCheck].rocket)		
		if(!GetAvaliableLevelMissions(level.levelName,difficultyToCheck).shotgun 		|| savedLevel.completedMissions[difficultyToCheck].shotgun)
			result = true;

        // if current level not completed and difficulty of level is max available and all missions are completed
		// or level is new and played for the first time
		if (savedLevel.levelDifficulty <= PlayerData.MAX_LEVEL_DIFFICULTY && result && level.levelDifficulty == savedLevel.levelDifficulty)
        {
            // The analytics event reports the difficulty before the increment below.
            Analytics.CustomEvent("missionsCompleted", new Dictionary<string, object>
                {
                    {"level", savedLevel.levelName},
                    {"difficulty", savedLevel.levelDifficulty.ToString()}
                });
			// Raising progress unlocks the next difficulty. The completionist achievement is
			// recounted right after, so it sees the new value.
			savedLevel.levelDifficulty ++;
            CheckCompletionistAchievementProgress();
            return true;
        }        
        return false;
    }

    /// <summary>
    /// Returns the 1-based position of the last level in the save list that is unlocked. For
    /// example, progress 2, 1, 0 on three levels gives index 1, so it returns 2. Index 0 never
    /// changes the result, so an empty or fully locked list still returns 1.
    /// </summary>
    public int MaxLevelOpened()
    {
        int lastLevelIndex = 0;
        for (int i = 0; i < data.levelProgress.Count; i++)
        {
            if (i > lastLevelIndex && data.levelProgress[i].levelDifficulty >= 1)            
                lastLevelIndex = i;
        }
        return lastLevelIndex+1;
    }

    #endregion

    #region Characters

    /// <summary>
    /// Resolves the selected character and its selected skin from the save, then reads the prefab
    /// from the configuration with the same indices.
    /// </summary>
    public GameObject GetCurrentPlayerSkinPrefab()
    {
        int playerId = data.inventory.player;
        int skinId = data.players[playerId].selectedSkin;
        return GetGameData.playersInfo[playerId].skins[skinId].itemPrefab;
    }

    public GameObject GetPlayerSkinPrefab (int playerId, int skinId)
	{
		return GetGameData.playersInfo [playerId].skins [skinId].itemPrefab;
	}
       
    public GameObject GetPlayerShopSkinPrefab (int playerId, int skinId)
    {
        return GetGameData.playersInfo[playerId].skins[skinId].playerShopPrefab;
    }

    /// <summary>
    /// Searches every saved player's skins by name and returns the first match, or null.
    /// </summary>
    SkinSave GetSkinSave(string name)
    {
        for(int i=0;i< data.players.Count; i++)
        {
            for (int j = 0; j < data.players[i].skins.Count; j++)
            {
                if (data.players[i].skins[j].name == name)
                {
                    return data.players[i].skins[j];
                }
            }
        }
        return null;
    }


    public int CurrentPlayer
    {
        get {
            return data.inventory.player;
        }
        set {
            data.inventory.player = value;
        }
    }

	/// <summary>
	/// The skin selection is stored per character, so this reads and writes the entry of whichever
	/// character CurrentPlayer points to.
	/// </summary>
	public int CurrentPlayerSkin
	{
		get 
		{
            return data.players [CurrentPlayer].selectedSkin;
		}
		set 
		{
            data.players [CurrentPlayer].selectedSkin = value;
		}
	}

	public string GetCharacterName (int id)
	{
		return GetGameData.playersInfo[id].name;
	}

    public string GetCharacterSkinName(int playerId, int skinId)
    {
        return GetGameData.playersInfo[playerId].skins[skinId].name;
    }

    public List<SkinInfo> GetPlayerSkins(int id)
    {
        return GetGameData.playersInfo[id].skins;
    }

    public int GetCharacterPriceGold(int playerId, int skinId)
    {
        return GetGameData.playersInfo[playerId].skins[skinId].priceGold;
	}

    public int GetCharacterPriceCrystals(int playerId, int skinId)
    {
        return GetGameData.playersInfo[playerId].skins[skinId].priceCrystals;        
    }

    public bool CharacterBought(int playerId, int skinId)
    {
        return data.players[playerId].skins[skinId].unlocked;
    }

	/// <summary>
	/// Buyable only while locked and while both the crystal and the gold price are affordable at
	/// the same time.
	/// </summary>
	public bool CanBuyCharacter(int playerId, int skinId)
	{
	    return (!data.players[playerId].skins[skinId].unlocked)
            
			&& GetGameData.playersInfo[playerId].skins[skinId].priceCrystals <= Crystals
            && GetGameData.playersInfo[playerId].skins[skinId].priceGold <= Gold;
	}



    /// <summary>
    /// Matches the name against the configured skins and unlocks the first saved skin with that
    /// name. The break only leaves the inner loop, so if the name appears under several characters
    /// the unlock and the store run once for each match.
    /// </summary>
    public void UnlockPlayer(string name)
    {        
        for (int i = 0; i < GetGameData.playersInfo.Count; i++)
        {            
            for(int j = 0; j < GetGameData.playersInfo[i].skins.Count; j++)
            {
                if(GetGameData.playersInfo[i].skins[j].name == name)
                {
                    GetSkinSave(GetGameData.playersInfo[i].skins[j].name).unlocked = true;


                    PlayerData.instance.StorePlayerData();
                    break;

                }
            }
            
        }

    }

    /// <summary>
    /// Deducts both prices and unlocks without checking affordability or whether the skin is
    /// already owned; CanBuyCharacter is the matching check. The achievement is incremented by 1 on
    /// every call.
    /// </summary>
    public void BuyCharacter(int playerId, int skinId)
	{
		Gold -= GetCharacterPriceGold (playerId, skinId);
		Crystals -= GetCharacterPriceCrystals(playerId, skinId);
        data.players[playerId].skins[skinId].unlocked = true;
		this.GroupAchievIncrement (AchievementController.BUY_CHARACTER,1);
		PlayerData.instance.StorePlayerData ();
	}

	#endregion

	#region Weapons
	public int CurrentWeapon
	{
		get 
		{
            return data.inventory.weapon;
		}
		set 
		{
            data.inventory.weapon = value;
		}
	}

	/// <summary>
	/// Looks up the configured name at the inventory index and searches it again. The result equals
	/// the inventory index unless an earlier entry has the same name.
	/// </summary>
	public int GetCurrentWeaponId
	{
		get 
		{
			return GetWeaponId(GetGameData.weaponInfo[data.inventory.weapon].name);
		}
	}

	public GameObject GetWeaponPrefab(int id)
	{
		return GetGameData.weaponInfo [id].itemPrefab;
	}

	/// <summary>
	/// Returns -1 when no configured weapon has that name.
	/// </summary>
	public int GetWeaponId(string name)
	{		
		for (int i = 0; i < GetGameData.weaponInfo.Count; i++) 
		{
			if (GetGameData.weaponInfo [i].name == name)
				return i;
		}
		return -1;
	}

	public string GetWeaponName(int id)
    {
        return data.weapons[id].name;
    }

	/// <summary>
	/// An owned weapon is priced at its next enhancement plus the growing upgrade surcharge. For
	/// example, level 2 with enhancement 3 costing 300 and a surcharge of 200 gives 500. An unowned
	/// weapon is priced at its current level's enhancement, and a maxed one is free (0).
	/// </summary>
	public int GetWeaponCurrentPriceGold(int id)
	{
		// if unlocked we need to take price for next level, if is it on max - then 0
        if (WeaponBought(id))
        {
            if (data.weapons[id].level >= PlayerData.MAX_WEAPON_LVL)
                return 0;
            else
                return GetGameData.weaponInfo[id].enhancements[data.weapons[id].level + 1].priceGold + AdditionalUpgradesPrice;

        }
        else
			return GetGameData.weaponInfo[id].enhancements[data.weapons[id].level].priceGold + AdditionalUpgradesPrice;
	}

	/// <summary>
	/// Same selection as the gold price, but no upgrade surcharge is added to crystals.
	/// </summary>
	public int GetWeaponCurrentPriceCrystals(int id)
	{
		// if unlocked we need to take price for next level, if is it on max - then 0
		if (WeaponBought (id)) 
		{
            if (data.weapons[id].level >= PlayerData.MAX_WEAPON_LVL)
                return 0;
            else
                return GetGameData.weaponInfo[id].enhancements[data.weapons[id].level + 1].priceCrystals;

        }
        else
			return GetGameData.weaponInfo[id].enhancements[data.weapons[id].level].priceCrystals;
    }

	/// <summary>
	/// levelMod lets callers preview another level. The sum is clamped to 0..MAX_WEAPON_LVL, so
	/// previewing past the top returns the maximum level's damage.
	/// </summary>
	public int GetWeaponCurrentDamage(int id, int levelMod = 0)
	{
        int lvl = Mathf.Clamp(data.weapons[id].level + levelMod, 0, PlayerData.MAX_WEAPON_LVL);
        return GetGameData.weaponInfo[id].enhancements[lvl].damage;
	}

	/// <summary>
	/// Same clamping as GetWeaponCurrentDamage, applied to the ammo of the enhancement.
	/// </summary>
	public int GetWeaponCurrentAmmo(int id, int levelMod = 0)
	{
	    int lvl = Mathf.Clamp(data.weapons[id].level + levelMod, 0, PlayerData.MAX_WEAPON_LVL);
	    return GetGameData.weaponInfo[id].enhancements[lvl].ammo;	
	}

	/// <summary>
	/// Same clamping, returning the raw configured shooting speed without any bonuses.
	/// </summary>
	public float GetWeaponCurrentSpeed(int id, int levelMod = 0)
	{
	    int lvl = Mathf.Clamp(data.weapons[id].level + levelMod, 0, PlayerData.MAX_WEAPON_LVL);
	    return GetGameData.weaponInfo[id].enhancements[lvl].shootingSpeed;


	}

	/// <summary>
	/// Same clamping, returning the raw configured reload speed without any bonuses.
	/// </summary>
	public float GetWeaponCurrentReload(int id, int levelMod = 0)
	{
	    int lvl = Mathf.Clamp(data.weapons[id].level + levelMod, 0, PlayerData.MAX_WEAPON_LVL);
	    return GetGameData.weaponInfo[id].enhancements[lvl].reloadSpeed;
	}

	// get total bonuses (multipliers)
	public int GetWeaponTotalDamage(int level)
	{		
		// Always uses the currently equipped weapon, whatever level is passed. The damage bonus is
		// a percent, so 40 damage with a 25 bonus becomes 40 * 1.25 = 50. level is not clamped
		// here.
		return Mathf.RoundToInt(GetGameData.weaponInfo[GetCurrentWeaponId].enhancements [level].damage * (1+GetCurrentDamageBonus/100.0f));
	}
	public int GetWeaponTotalAmmo(int level)
	{
		// Ammo is scaled up by the current ammo bonus percent and rounded to a whole number.
		return Mathf.RoundToInt(GetGameData.weaponInfo[GetCurrentWeaponId].enhancements [level].ammo * (1+GetCurrentAmmoBonus/100.0f));
	}
	public float GetWeaponTotalSpeed(int level)
	{
		// Speed is scaled down: a value of 0.5 with a 20 bonus becomes 0.5 * 0.8 = 0.4. So a lower
		// value here stands for a better weapon.
		return GetGameData.weaponInfo [GetCurrentWeaponId].enhancements [level].shootingSpeed * (1-GetCurrentShootingSpeedBonus/100.0f);
	}
	public float GetWeaponTotalReload(int level)
	{
		// Reload is reduced the same way as speed. A bonus of 100 or more would give zero or a
		// negative time.
		return GetGameData.weaponInfo [GetCurrentWeaponId].enhancements [level].reloadSpeed * (1 - GetCurrentReloadBonus/100.0f);
	}

    public int GetWeaponLevel(int id)
    {
        return data.weapons[id].level;
    }
    public Weapon GetCurrentWeapon
    {
        get
        {
            // Returns the saved Weapon object itself, so changes made through it go straight into
            // the save.
            return data.weapons[data.inventory.weapon];
        }
    }

    public WeaponType GetCurrentWeaponType
    {
        get
        {
            return GetGameData.weaponInfo[data.inventory.weapon].weaponType;
        }
    }

    public bool WeaponBought (int id)
	{
        return data.weapons[id].unlocked;
    }
    public int WeaponRequiredLevel(int id)
    {
        return GetGameData.weaponInfo[id].requiredLevel;
    }

	/// <summary>
	/// Weapons unlock in chains of three consecutive indices. The first of each group (0, 3, 6,
	/// ...) is always allowed, and any other needs the one just before it, so id 4 needs weapon 3
	/// to be unlocked.
	/// </summary>
	public bool PreviousWeaponUnlocked (int id)
    {

		return id%3==0 || 
				(id%3>0 && data.weapons[id - 1].unlocked );
	}

	public bool CanBuyWeapon(int id)
	{
		// Covers both buying and upgrading: the weapon must be reachable in its chain, both prices
		// affordable, below max level, and its required level at or below MaxLevelOpened.
		if(PreviousWeaponUnlocked(id) 
            &&	Gold >= GetWeaponCurrentPriceGold(id)
			&&  Crystals >= GetWeaponCurrentPriceCrystals(id)
			&& 	GetWeaponLevel(id)<PlayerData.MAX_WEAPON_LVL
            && MaxLevelOpened() >= WeaponRequiredLevel(id))
        {
            return true;
        }
        else            
            return false;		
	}
    
    /// <summary>
    /// Chooses uniformly among owned weapons that can still be upgraded. Returns null when none
    /// can.
    /// </summary>
    public Weapon GetRandomWeaponUpdate()
    {
        List<int> available = new List<int>();
        for(int i=0;i< data.weapons.Count;i++)
        {
            if (data.weapons[i].unlocked)
                if (data.weapons[i].level < PlayerData.MAX_WEAPON_LVL)
                    available.Add(i);
        }
        if (available.Count > 0)
        {
            return data.weapons[available[UnityEngine.Random.Range(0, available.Count)]];
        }        
            return null;
    }

	/// <summary>
	/// Both prices are read before the level or UpgradesBought change, so the player pays for
	/// exactly this step. Affordability is not checked here; see CanBuyWeapon.
	/// </summary>
	public void BuyWeapon(int id)
	{
        Gold -= GetWeaponCurrentPriceGold(id);
        Crystals -= GetWeaponCurrentPriceCrystals(id);

        // An owned weapon goes up one level and the upgrade achievements are recounted. An unowned
        // one is only unlocked, staying at its current level, and the purchase achievements are
        // recounted.
        if (data.weapons[id].unlocked)
        {
            data.weapons[id].level++;
            CheckForUpgradeGunsAchievement(id);
        }            
        else
        {
            data.weapons[id].unlocked = true;
            CheckForBuyGunsAchievement(id);
        }

		// Counted for both purchases and upgrades, so each one raises the gold surcharge on every
		// later weapon price.
		UpgradesBought++;
        PlayerData.instance.StorePlayerData();
    }
	/// <summary>
	/// Raises the level without charging anything and without checking the maximum, but still
	/// increases UpgradesBought and so the surcharge.
	/// </summary>
	public void UpgradeWeapon(int id)
    {        
        data.weapons[id].level++;
		UpgradesBought++;
        PlayerData.instance.StorePlayerData();
    }

    #endregion

    #region Vehicles
    public int CurrentVehicle
	{
		get 
		{
            return data.inventory.vehicle;
		}
		set 
		{
            data.inventory.vehicle = value;
		}
	}

	/// <summary>
	/// Mount counterpart of GetCurrentWeaponId: it resolves the configured name at the inventory
	/// index back to its first index.
	/// </summary>
	public int GetCurrentVehicleId
	{
		get 
		{
			return GetMountId (GetGameData.mountsInfo [data.inventory.vehicle].name);
		}
	}

	public GameObject GetMountPrefab(int id)
	{
		return GetGameData.mountsInfo [id].itemPrefab;
	}

	/// <summary>
	/// Returns -1 when no configured mount has that name.
	/// </summary>
	public int GetMountId(string name)
	{
		for (int i = 0; i < GetGameData.mountsInfo.Count; i++) 
		{
			if (GetGameData.mountsInfo [i].name == name)
				return i;
		}
		return -1;
	}

	public float GetVehicleRespawn(int id, int levelMod = 0)
	{
        // A preview past MAX_VEHICLE_LVL is not clamped; it falls back to the current level. For
        // example, a vehicle at max with levelMod 1 returns its current spawn time.
        if (data.vehicles[id].level + levelMod > PlayerData.MAX_VEHICLE_LVL)
            levelMod = 0;
        return GetGameData.mountsInfo[id].levels[data.vehicles[id].level + levelMod].spawnTime;
	}

	public int GetVehicleLevel(int id)
    {
        return data.vehicles[id].level;
    }

	public string GetVehicleName(int id)
    {
        return data.vehicles[id].name;
    }

	public int GetVehiclePriceGold(int id)
	{
        // The max check runs first, so a vehicle at max level costs 0 even if it is locked.
        if (data.vehicles[id].level >= PlayerData.MAX_VEHICLE_LVL)
            return 0; // if level is too high - we returning 0
        // A locked vehicle is priced at level 0; an owned one at its next level (level + 1).
        if (!data.vehicles[id].unlocked)
        {
            // for sure that level will not be -1 (level == 0)
            return GetGameData.mountsInfo[id].levels[0].priceGold;
        }
        else
            return GetGameData.mountsInfo[id].levels[data.vehicles[id].level+1].priceGold;
	}
	/// <summary>
	/// Same rules as GetVehiclePriceGold, applied to crystals.
	/// </summary>
	public int GetVehiclePriceCrystals(int id)
	{
        if (data.vehicles[id].level >= PlayerData.MAX_VEHICLE_LVL)
            return 0; // if level is too high - we returning 0
        if (!data.vehicles[id].unlocked)        
            return GetGameData.mountsInfo[id].levels[0].priceCrystals;        
        else            
            return GetGameData.mountsInfo[id].levels[data.vehicles[id].level + 1].priceCrystals;
    }

	public bool VehicleBought(int id)
	{
        return data.vehicles[id].unlocked;
    }

	public bool CanBuyVehicle(int id)
	{
        // Allowed when the vehicle is locked, or owned and below max, and both prices are
        // affordable.
        return (((data.vehicles[id].unlocked && data.vehicles[id].level < PlayerData.MAX_VEHICLE_LVL) || (!data.vehicles[id].unlocked)) &&
			GetVehiclePriceCrystals(id) <= Crystals &&
			GetVehiclePriceGold(id) <= Gold)
			? true : false;
	}

    /// <summary>
    /// Chooses uniformly among owned vehicles below max level. Returns null when none are left.
    /// </summary>
    public Vehicle GetRandomVehicleUpdate()
    {
        List<int> available = new List<int>();
        for (int i = 0; i < data.vehicles.Count; i++)
        {
            if (data.vehicles[i].unlocked)
                if (data.vehicles[i].level < PlayerData.MAX_VEHICLE_LVL)
                    available.Add(i);
        }
        if (available.Count > 0)
        {
            return data.vehicles[available[UnityEngine.Random.Range(0, available.Count)]];
        }
        return null;
    }

    /// <summary>
    /// Raises the level for free and without a max check, then stores the save.
    /// </summary>
    public void UpgradeVehicle(int id)
    {
        data.vehicles[id].level++;
        PlayerData.instance.StorePlayerData();    
    }
    
    /// <summary>
    /// Prices are read before the state changes, so a locked vehicle is charged its level 0 price
    /// and then only unlocked. Affordability is not checked here.
    /// </summary>
    public void BuyVehicle(int id)
	{
		Gold -= GetVehiclePriceGold(id);
		Crystals -= GetVehiclePriceCrystals(id);
        
        if (data.vehicles[id].unlocked)                
            data.vehicles[id].level++;        
        else
        {
			// The purchase achievement is incremented only on first unlock, not on upgrades.
			this.GroupAchievIncrement (AchievementController.BUY_VEHICLE,1);
            data.vehicles[id].unlocked = true;
        }
        PlayerData.instance.StorePlayerData();    
	}

    #endregion

    #region Hats
    public int CurrentHat
	{
		get 
		{
            return data.inventory.hat;
		}
		set 
		{
            data.inventory.hat = value;
		}
	}

	public GameObject GetHatPrefab(int hatId)
    {
        return GetGameData.hatInfo[hatId].itemPrefab;
    }

    public bool IsRandomHat
	{
		get 
		{
            return data.inventory.randomHat;
		}
		set 
		{
            data.inventory.randomHat = value;
        }
	}

	/// <summary>
	/// With the random option on, the passed hatId is ignored and a hat is drawn uniformly from the
	/// unlocked ones, including index 0. The result is a save index.
	/// </summary>
	public int CheckIfHatRandom(int hatId)
	{		
        if (data.inventory.randomHat)
        {
            List<int> availableHats = new List<int>();
            for (int i = 0; i < data.hats.Count; i++)
            {
                if (data.hats[i].unlocked)
                    availableHats.Add(i);
            }
            return availableHats[UnityEngine.Random.Range(0, availableHats.Count)];            
        }
        return hatId;		
	}

	/// <summary>
	/// Hat counterpart of GetCurrentWeaponId: it resolves the configured name at the inventory
	/// index back to its first index.
	/// </summary>
	public int GetCurrentHatId
	{
		get 
		{
			return GetHatId (GetGameData.hatInfo[data.inventory.hat].name);
		}
	}

	public int GetHatId(string name)
	{
		for (int i = 0; i < GetGameData.hatInfo.Count; i++) 
		{
			if (GetGameData.hatInfo [i].name == name)
				return i;
		}
		return -1;
	}

	public string GetHatName(int id)
	{
        return data.hats[id].name;
    }
	public int GetHatPriceGold(int id)
	{
        return GetGameData.hatInfo[id].priceGold;
    }
	public int GetHatPriceCrystals(int id)
	{
        return GetGameData.hatInfo[id].priceCrystals;
    }

	/// <summary>
	/// Looks the hat up by configured name and returns its chest sprite, or null when the name is
	/// not found.
	/// </summary>
	public Sprite GetHatSprite(string name)
	{
		for (int i = 0; i < GetGameData.hatInfo.Count; i++) 
		{
			if (GetGameData.hatInfo [i].name == name)
				return GetGameData.hatInfo [i].hatChestSprite;
		}
			return null;	
	}

	// in current stack of hats do not cotain cowboy hat
	private int GetUnlockedHatsNumber()
	{
		int num = 0;
		// Starting at 1 leaves index 0 out of the count. This count selects the hat bonus tier.
		for (int i = 1; i < data.hats.Count; i++) 
		{
            if (data.hats[i].unlocked)
                num++;
		}
		return num;
	}

	public bool HatBought(int id)
	{
        return data.hats[id].unlocked;
    }

	/// <summary>
	/// Buyable only while locked and while both prices are affordable. Unlike weapons, there is no
	/// ordering between hats.
	/// </summary>
	public bool CanBuyHat(int id)
	{
	    return !data.hats[id].unlocked &&  
			GetGameData.hatInfo[id].priceCrystals <= Crystals 
			&& GetGameData.hatInfo[id].priceGold <= Gold;
	}

    
    //special getter for chest used
    //from 1 because cowboy's hat is existing without chest
    public Hat GetRandomHat()
    {        
        // The lower bound of 1 keeps index 0 out of the draw. The upper bound is exclusive, and an
        // already unlocked hat can be returned.
        return data.hats[UnityEngine.Random.Range(1, data.hats.Count)];
    }    

    /// <summary>
    /// Unlocks every saved hat that compares equal to the given one with ==. It then recounts the
    /// hat achievement before storing, so the stored save includes the new count.
    /// </summary>
    public void UnlockHat(Hat hatToUnlock)
    {
        for(int i=0;i< data.hats.Count;i++)
        {
            if (hatToUnlock == data.hats[i])
                data.hats[i].Unlock();
        }
        CheckHatAchievementProgress();
        PlayerData.instance.StorePlayerData();
    }
	/// <summary>
	/// Deducts and unlocks without checking affordability or ownership; CanBuyHat is the matching
	/// check.
	/// </summary>
	public void BuyHat(int id)
    {		
		Gold -= GetHatPriceGold (id);
		Crystals -= GetHatPriceCrystals(id);
        data.hats[id].unlocked = true;
        CheckHatAchievementProgress();
		PlayerData.instance.StorePlayerData ();
    }
    #endregion

    #region Boosters
	 
	/// <summary>
	/// Loops over the saved bonus count but compares the configured bonusInfo entries, so both
	/// lists must share order and length. Returns -1 when the type is missing, and the callers
	/// below use that index directly.
	/// </summary>
	private int GetBoosterItemIndex(BonusItemType type)
	{
		for(int i=0;i<data.bonuses.Count;i++)
		{
			if (GetGameData.bonusInfo [i].bonusType == type)
				return i;
		}
        return -1;
	}

	/// <summary>
	/// Priced at the next bonus level; 0 at or above MAX_BOOSTER_LVL.
	/// </summary>
	public int GetBoosterPriceGold(BonusItemType type)
	{
        int index = GetBoosterItemIndex(type);
        if (data.bonuses[index].level >= PlayerData.MAX_BOOSTER_LVL)
            return 0;
        else
            return GetGameData.bonusInfo[index].bonusLevels[data.bonuses[index].level+1].priceGold;
    }

	/// <summary>
	/// Same rule as GetBoosterPriceGold, applied to crystals.
	/// </summary>
	public int GetBoosterPriceCrystals(BonusItemType type)
    {
        int index = GetBoosterItemIndex(type);
        if (data.bonuses[index].level >= PlayerData.MAX_BOOSTER_LVL)
            return 0;
        else
            return GetGameData.bonusInfo[index].bonusLevels[data.bonuses[index].level+1].priceCrystals;
    }

    public int GetBoosterLevel(BonusItemType type)
    {
        int index = GetBoosterItemIndex(type);            
		return data.bonuses[index].level;
    }

	/// <summary>
	/// Both prices and the level cap must pass. At max level the prices are 0, so the level check
	/// is the one that refuses.
	/// </summary>
	public bool CanBuyBooster(BonusItemType type)
	{
		return (Gold >= GetBoosterPriceGold (type)
			&& Crystals >= GetBoosterPriceCrystals (type) 
			&& GetBoosterLevel (type) < PlayerData.MAX_BOOSTER_LVL) ?
			true : false;
	}

	public void BuyBooster(BonusItemType type)
	{
        // The only purchase here that guards itself, so calling it when the player cannot pay does
        // nothing and stores nothing.
        if (!CanBuyBooster(type))
            return;

        int index = GetBoosterItemIndex(type);
        // Prices are read before the level rises, so the player pays for the level being bought.
        Gold -= GetBoosterPriceGold(type);
		Crystals-=GetBoosterPriceCrystals(type);
		// The achievement fires when the new level reaches the last configured tier. For example,
		// with 5 bonus levels it fires on reaching level 4.
		data.bonuses[index].level++;
        //achievement progress counting
        if (data.bonuses[index].level == GetGameData.bonusInfo[index].bonusLevels.Count - 1)
        {
            if (GetGameData.bonusInfo[index].bonusType == BonusItemType.SpeedUp)
                instance.GroupAchievSet(AchievementController.BULL_BONUS, 1);
            if (GetGameData.bonusInfo[index].bonusType == BonusItemType.DoubleCoins)
                instance.GroupAchievSet(AchievementController.COINS_BONUS, 1);
            if (GetGameData.bonusInfo[index].bonusType == BonusItemType.AutomaticReload)
                instance.GroupAchievSet(AchievementController.RELOAD_BONUS, 1);
            if (GetGameData.bonusInfo[index].bonusType == BonusItemType.Magnet)
                instance.GroupAchievSet(AchievementController.MAGNET_BONUS, 1);
            if (GetGameData.bonusInfo[index].bonusType == BonusItemType.DoubleDamage)
                instance.GroupAchievSet(AchievementController.DAMAGE_BONUS, 1);
        }

        PlayerData.instance.StorePlayerData();
	}

    /// <summary>
    /// Duration at the current saved level. Returns 0 when the type is not configured within the
    /// saved bonus count.
    /// </summary>
    public float GetBonusDuration(BonusItemType bonus)
    {
		for (int i = 0; i < data.bonuses.Count; i++) 
		{
			if (GetGameData.bonusInfo [i].bonusType == bonus)
				return GetGameData.bonusInfo [i].bonusLevels [data.bonuses [i].level].duration;			
		}
		return 0;
    }

	/// <summary>
	/// Searches the whole configured list, not just the saved count, and returns null when the type
	/// is absent.
	/// </summary>
	public GameObject GetBonusGO(BonusItemType bonus)
	{
		for (int i = 0; i < GetGameData.bonusInfo.Count; i++) {
			if (GetGameData.bonusInfo [i].bonusType == bonus)
				return GetGameData.bonusInfo [i].itemPrefab;
		}
		return null;
	}

	public string GetBoosterName(int id)
	{
        return data.bonuses[id].name;
    }

    /// <summary>
    /// WeaponLvlBoost is never offered, and neither is any booster already at MAX_BOOSTER_LVL.
    /// Returns null when nothing qualifies.
    /// </summary>
    public BonusItem GetRandomBonusUpdate()
    {        
        List<int> available = new List<int>();
        for (int i = 0; i < data.bonuses.Count; i++)
        {
            if(GetGameData.bonusInfo[i].bonusType!= BonusItemType.WeaponLvlBoost)
                if (data.bonuses[i].level < PlayerData.MAX_BOOSTER_LVL)
                    available.Add(i);
        }
        if (available.Count > 0)
        {
            return data.bonuses[available[UnityEngine.Random.Range(0, available.Count)]];
        }
        return null;
    }


    #endregion

    #region Crystal exchange
    /// <summary>
    /// Only three pack sizes exist: 1 crystal gives 2000 gold, 10 give 22000 and 50 give 140000.
    /// Any other amount changes nothing but still stores the save. Too few crystals returns before
    /// anything happens.
    /// </summary>
    public void ExchangeCrystals(int crystalsNum)
    {
        if (Crystals < crystalsNum)
            return;

        if(crystalsNum == 1)
        {
            Crystals--;
            Gold += 2000;
        }
        else if(crystalsNum == 10)
        {
            Crystals -= 10;
            Gold += 22000;
        }
        else if(crystalsNum == 50)
        {
            Crystals -= 50;
            Gold += 140000;
        }
        PlayerData.instance.StorePlayerData();
    }
#endregion

    #region BonusesFromUpgrades

    public float GetCurrentAmmoBonus
	{
		get
		{
			// Totals in percent used by GetWeaponTotalAmmo: the hat tier for the current unlocked
			// count, achievement rewards, the current vehicle level and upgrades of the ammo
			// weapon slots. -1 matches no slot, so no preview is added.
			return GetHatAmmoBonus(0) + GetAchievedAmmoBonus + GetVehicleAmmoBonus(this.GetCurrentVehicleId)
				+ GetUpdatesAmmoBonus(-1);
		}
	}

	public float GetCurrentReloadBonus
	{
		get
		{			
			// Same four sources for reload. GetWeaponTotalReload subtracts the result as a
			// percent.
			return GetHatReloadBonus(0) + GetAchievedReloadingSpeedBonus + GetVehicleReloadBonus(this.GetCurrentVehicleId)
				+ GetUpdatesReloadBonus(-1);
		}		
	}

	public float GetCurrentDamageBonus
	{
		get
		{			
			// Same four sources for damage. GetWeaponTotalDamage adds the result as a percent.
			return GetHatDamageBonus(0) + GetAchievedDamageBonus + GetVehicleDamageBonus(this.GetCurrentVehicleId)
				+ GetUpdatesDamageBonus(-1);
		}
	}

	public float GetCurrentShootingSpeedBonus
	{
		get
		{			
			// Same four sources for shooting speed. GetWeaponTotalSpeed subtracts the result as a
			// percent.
			return GetHatShootingBonus(0) + GetAchievedShootingSpeedBonus + GetVehicleShootingBonus(this.GetCurrentVehicleId) + GetUpdatesSpeedBonus(-1);
		}		
	}


	// vehicle bonuses getters
	public int GetVehicleDamageBonus(int id)
	{
        // Vehicle bonuses come from the configured row for the vehicle's current saved level.
        return GetGameData.mountsInfo[id].levels[data.vehicles[id].level].damageBonus;	
	}
	public int GetVehicleAmmoBonus(int id)
	{
        return GetGameData.mountsInfo[id].levels[data.vehicles[id].level].ammoBonus;	
	}
	public int GetVehicleReloadBonus(int id)
	{
		return GetGameData.mountsInfo [id].levels [data.vehicles [id].level].reloadBonus;
	}
	public int GetVehicleShootingBonus(int id)
	{
        return GetGameData.mountsInfo[id].levels[data.vehicles[id].level].shotSpeedBonus;
	}


	// hat bonuses getters
	public int GetHatDamageBonus(int unlockedModifier = 0)
	{
		//we're counting this way for the first BoosterItemBehaviour (which is always hat)       
		int hatId = Mathf.Clamp(GetUnlockedHatsNumber()+unlockedModifier,0,GetGameData.hatBonuses.Count-1);			
		return GetGameData.hatBonuses [hatId].damageBonus;
	}
	public int GetHatAmmoBonus(int unlockedModifier = 0)
	{
		//we're counting this way for the first BoosterItemBehaviour (which is always hat)      
		int hatId = Mathf.Clamp(GetUnlockedHatsNumber()+unlockedModifier,0,GetGameData.hatBonuses.Count-1);			
		return GetGameData.hatBonuses [hatId].ammoBonus;
	}
	public int GetHatReloadBonus(int unlockedModifier = 0)
	{		
		//we're counting this way for the first BoosterItemBehaviour (which is always hat)      
		int hatId = Mathf.Clamp(GetUnlockedHatsNumber()+unlockedModifier,0,GetGameData.hatBonuses.Count-1);			
		return GetGameData.hatBonuses [hatId].reloadBonus;
	}

	public int GetHatShootingBonus(int unlockedModifier = 0)
	{		
		//we're counting this way for the first BoosterItemBehaviour (which is always hat)       
		int hatId = Mathf.Clamp(GetUnlockedHatsNumber()+unlockedModifier,0,GetGameData.hatBonuses.Count-1);			
		return GetGameData.hatBonuses [hatId].shootingSpeedBonus;
	}


    /// <summary>
    /// Only weapon slots 9 to 11 feed damage. Each adds 1 + 2 + ... + level, so levels 2, 0 and 3
    /// give 3 + 0 + 6 = 9, and 9 * 2/3 = 6 percent. Passing one of those slots adds its next level
    /// as a preview, unless it is at max.
    /// </summary>
    public float GetUpdatesDamageBonus(int weaponId = -1)
    {
        int lvlSum = 0;
        for(int i=9; i <= 11; i ++)
        {            
            for (int j = 1; j <= data.weapons[i].level; j++){
                lvlSum += j;                
            }
            if (weaponId == i && data.weapons[i].level < PlayerData.MAX_WEAPON_LVL)
            {
                lvlSum += data.weapons[i].level + 1;
            }
                    
        }
		return lvlSum * BONUS_PER_DAMAGE_UPDATE_MOD;
    }
    /// <summary>
    /// Slots 6 to 8 feed ammo with the same triangular sum and preview rule, at 1/3 percent per
    /// summed level.
    /// </summary>
    public float GetUpdatesAmmoBonus(int weaponId = -1)
    {
        int lvlSum = 0;
        for (int i = 6; i <= 8; i++)
        {
            for (int j = 1; j <= data.weapons[i].level; j++)
            {
                lvlSum += j;
            }

            if (weaponId == i && data.weapons[i].level < PlayerData.MAX_WEAPON_LVL)
            {
                lvlSum += data.weapons[i].level + 1;
            }
        }
		return lvlSum * BONUS_PER_AMMO_UPDATE_MOD;
    }
    /// <summary>
    /// Slots 0 to 2 feed shooting speed, at 1/3 percent per summed level.
    /// </summary>
    public float GetUpdatesSpeedBonus(int weaponId = -1)
    {
        int lvlSum = 0;
        for (int i = 0; i <= 2; i++)
        {
            for (int j = 1; j <= data.weapons[i].level; j++)
            {
                lvlSum += j;
            }
            if (weaponId == i && data.weapons[i].level < PlayerData.MAX_WEAPON_LVL)
            {
                lvlSum += data.weapons[i].level + 1;
            }
        }
		return lvlSum * BONUS_PER_SPEED_UPDATE_MOD;
    }
    /// <summary>
    /// Slots 3 to 5 feed reload, at 1/3 percent per summed level.
    /// </summary>
    public float GetUpdatesReloadBonus(int weaponId = -1)
    {
        int lvlSum = 0;
        for (int i = 3; i <= 5; i++)
        {
            for (int j = 1; j <= data.weapons[i].level; j++)
            {
                lvlSum += j;
            }
            if (weaponId == i && data.weapons[i].level < PlayerData.MAX_WEAPON_LVL)
            {
                lvlSum += data.weapons[i].level + 1;
            }
        }
		return lvlSum * BONUS_PER_RELOAD_UPDATE_MOD;
    }
    #endregion

    #region Achievements and achievement progress counting

    //achievement rewards counting
    private void CheckHatAchievementProgress()
    {
        //achievements : unlock 5 hats
        int unlockedHats = 0;
        // Counts the same way as GetUnlockedHatsNumber, leaving index 0 out, and overwrites the
        // group's amount instead of adding to it.
        for (int i = 1; i < data.hats.Count; i++)
        {
            if (data.hats[i].unlocked)
                unlockedHats++;
        }

        instance.GroupAchievSet(AchievementController.UNLOCK_HAT, unlockedHats);
    }

    private void CheckCompletionistAchievementProgress()
    {
        //achievements : complete 5 levels
        int completedLevels = 0;
        // Each level contributes its completed difficulties, which is progress minus 1. For
        // example, progress 3, 1 and 0 give 2 + 0 + 0 = 2.
        for (int i = 0; i < data.levelProgress.Count; i++)
        {
            int lvlProg = data.levelProgress[i].levelDifficulty;
            // if no progress on this level - then no reward
            if (lvlProg == 0)
                continue;
            else
                completedLevels += (lvlProg - 1);
        }
        instance.GroupAchievSet(AchievementController.COMPLETIONIST, completedLevels);        
    }

    //achievements 
    public CowboyAchievement GetAchievementGroupSaveByID(int groupId)
    {
        // Returns the saved group with the first matching id, or null after logging a warning.
        foreach (var ach in data.achievements)
        {
            if (ach.groupID == groupId)
                return ach;
        }
        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }

    public SingleAchievement GetAchievementSaveByIDs(int groupId, int elementId)
    {
        // A group whose id matches but has too few elements is skipped, and the search continues
        // with the next groups.
        foreach (var ach in data.achievements)
        {
            if (ach.groupID == groupId)
                if (elementId < ach.achievGroup.Count)
                    return ach.achievGroup[elementId];
        }
        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }
    //if in "group" use only one id - then id of group and element will be the same
    public SingleAchievement GetAchievementSaveById(int id)
    {
        // Searches every element of every saved group by its own achievementId, returning the
        // first match.
        foreach (var ach in data.achievements)
        {
            foreach (var element in ach.achievGroup)
            {
                if (element.achievementId == id)
                    return element;
            }
        }
        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }

    /// <summary>
    /// Configuration counterpart of GetAchievementGroupSaveByID, searching the game data instead of
    /// the save.
    /// </summary>
    public CowboyAchievementInfo GetAchievementGroupDataByID(int groupId)
    {
        foreach (var ach in GetGameData.achievements)
        {
            if (ach.groupID == groupId)
                return ach;
        }
        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }

    /// <summary>
    /// Configuration counterpart of GetAchievementSaveByIDs. The bonus getters below rely on saved
    /// and configured elements sharing the same position within a group.
    /// </summary>
    public SingleAchievementInfo GetAchievementDataByIDs(int groupId, int elementId)
    {
        foreach (var ach in GetGameData.achievements)
        {
            if (ach.groupID == groupId)
                if (elementId < ach.achievGroup.Count)
                    return ach.achievGroup[elementId];
        }
        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }
    //if in "group" use only one id - then id of group and element will be the same
    public SingleAchievementInfo GetAchievementDataById(int id)
    {
        foreach (var ach in GetGameData.achievements)
        {
            foreach (var element in ach.achievGroup)
            {
                if (element.achievementId == id)
                    return element;
            }
        }

        Debug.LogWarning("NULL ACHIEVEMENT");
        return null;
    }

    /// <summary>
    /// Only the first saved group with this id receives the amount. How completion is decided is
    /// left to AddAmount.
    /// </summary>
    public void GroupAchievIncrement(int groupID, int amount)
    {
        foreach (var ach in data.achievements)
        {
            if (ach.groupID == groupID)
            {
                ach.AddAmount(amount);
                break;
            }
        }
    }

    /// <summary>
    /// Overwrites the progress of the first matching group through SetAmount. The recount methods
    /// above use this so repeated calls do not add up.
    /// </summary>
    public void GroupAchievSet(int groupID, int amount)
    {
        foreach (var ach in data.achievements)
        {
            if (ach.groupID == groupID)
            {
                ach.SetAmount(amount);
                break;
            }
        }
    }

    /// <summary>
    /// Resets saved progress to 0 for groups whose configuration is flagged oneRunAchievement.
    /// Every saved group needs a configured entry, or the lookup returns null.
    /// </summary>
    public void ResetSingleRunAchievements()
    {
        foreach(var ach in data.achievements)
        {
            if (GetAchievementGroupDataByID(ach.groupID).oneRunAchievement)
                ach.currentAmount = 0;
        }
    }

    //bonuses count
    public int GetAchievedShootingSpeedBonus
    {
        get
        {
            int speedBonus = 0;
            // Adds the configured shootBonus of every completed element, then halves and rounds.
            // For example, two completed elements worth 3 each give 6 * 0.5 = 3.
            foreach (var ach in data.achievements)
            {
                for (int i = 0; i < ach.achievGroup.Count; i++)
                {
                    if (ach.achievGroup[i].completed == true)
                        speedBonus += GetAchievementDataByIDs(ach.groupID, i).shootBonus;
                }
            }
			return Mathf.RoundToInt(speedBonus * BONUS_PER_SPEED_ACHIEV_MOD);
        }
    }

    public int GetAchievedReloadingSpeedBonus
    {
        get
        {
            int reloadBonus = 0;
            // Same walk as the shooting speed bonus, using reloadBonus and halving it.
            foreach (var ach in data.achievements)
            {
                for (int i = 0; i < ach.achievGroup.Count; i++)
                {
                    if (ach.achievGroup[i].completed == true)
                        reloadBonus += GetAchievementDataByIDs(ach.groupID, i).reloadBonus;
                }
            }
			return Mathf.RoundToInt(reloadBonus * BONUS_PER_RELOAD_ACHIEV_MOD);
        }
    }

    public int GetAchievedAmmoBonus
    {
        get
        {
            int ammoBonus = 0;
            // Same walk, using ammoBonus at full weight.
            foreach (var ach in data.achievements)
            {
                for (int i = 0; i < ach.achievGroup.Count; i++)
                {
                    if (ach.achievGroup[i].completed == true)
                        ammoBonus += GetAchievementDataByIDs(ach.groupID, i).ammoBonus;
                }
            }
			return Mathf.RoundToInt(ammoBonus * BONUS_PER_AMMO_ACHIEV_MOD);
        }
    }

    public int GetAchievedDamageBonus
    {
        get
        {
            int damageBonus = 0;
            // Same walk, using damageBonus at full weight.
            foreach (var ach in data.achievements)
            {
                for (int i = 0; i < ach.achievGroup.Count; i++)
                {
                    if (ach.achievGroup[i].completed == true)
                        damageBonus += GetAchievementDataByIDs(ach.groupID, i).damageBonus;
                }
            }
			return Mathf.RoundToInt(damageBonus * BONUS_PER_DAMAGE_ACHIEV_MOD);
        }
    }

    /// <summary>
    /// In case of achievement not reported during the gameplay (no internet, etc) - check it once again when back into game
    /// </summary>
    public void CheckAchievementsReported()
    {
        // Calls ReportAchievementCompleted again for every completed element still flagged
        // unreported.
        foreach(var ach in data.achievements)
        {
            foreach(var element in ach.achievGroup)
            {
                if (element.completed == true && element.reported == false)
                    element.ReportAchievementCompleted();
            }
        }
    }

    /// <summary>
    /// Both return the live lists, so changes made by callers affect the save and the configuration
    /// directly.
    /// </summary>
    public List<CowboyAchievement> GetAchievementsSaveInfo { get { return data.achievements; } }
    public List<CowboyAchievementInfo> GetAchievementsDataInfo { get { return PlayerData.instance.gameDataScriptableObject.achievements; } }
    #endregion

    //for counting progress on "all upgrades of one type bought or all types of upgrades"
    private void CheckForUpgradeGunsAchievement(int weaponId)
    {
        byte count_pistolt = 0;
        byte count_shotgun = 0;
        byte count_machgun = 0;
        byte count_grenade = 0;
        // Counts weapons that are unlocked and at MAX_WEAPON_LVL, grouped by the type in the
        // configuration at the same index.
        for (int i = 0; i < data.weapons.Count;i++)
        {
            if (data.weapons[i].unlocked && data.weapons[i].level == PlayerData.MAX_WEAPON_LVL)
            {                
                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_PISTOL)
                    ++count_pistolt;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_SHOTGUN)
                    ++count_shotgun;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_MACHINEGUN)
                    ++count_machgun;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_EXPLOSIVE)
                    ++count_grenade;
            }
        }

        // One maxed weapon of each of the four types sets the combined group to 1.
        if (count_pistolt != 0 && count_shotgun != 0 && count_machgun != 0 && count_grenade != 0)
        {
            this.GroupAchievSet(AchievementController.UPGRADE_GUNS, 1);
        }

        // If every weapon is maxed and belongs to one of the four counted types, the group is set
        // to 3, overwriting the 1 set just before.
        if(count_pistolt+ count_shotgun+ count_machgun+ count_grenade == data.weapons.Count)
        {
            this.GroupAchievSet(AchievementController.UPGRADE_GUNS, 3);
        }

        // Per-type groups receive the absolute counts, so the recount gives the same result
        // however often it runs.
        this.GroupAchievSet(AchievementController.UPGRADE_PISTOLS, count_pistolt);
        this.GroupAchievSet(AchievementController.UPGRADE_SHOTGUNS, count_shotgun);
        this.GroupAchievSet(AchievementController.UPGRADE_MACHINEGUNS, count_machgun);
        this.GroupAchievSet(AchievementController.UPGRADE_GRANADES, count_grenade);
    }

    //for counting progress on "all upgrades of one type bought or all types of upgrades"
    private void CheckForBuyGunsAchievement(int weaponId)
    {
        byte count_pistolt = 0;
        byte count_shotgun = 0;
        byte count_machgun = 0;
        byte count_grenade = 0;
        // Same recount as the upgrade version, but any unlocked weapon counts, whatever its level.
        for (int i = 0; i < data.weapons.Count; i++)
        {
            if (data.weapons[i].unlocked == true)
            {
                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_PISTOL)
                    ++count_pistolt;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_SHOTGUN)
                    ++count_shotgun;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_MACHINEGUN)
                    ++count_machgun;

                if (GetGameData.weaponInfo[i].weaponType == WeaponType.WEAPON_EXPLOSIVE)
                    ++count_grenade;
            }
        }

        // Owning at least one weapon of every type sets the combined purchase group to 1.
        if(count_pistolt != 0 && count_shotgun != 0 && count_machgun != 0 && count_grenade != 0)
        {
            this.GroupAchievSet(AchievementController.BUY_ALL_GUNS, 1);
        }

        // Owning every weapon, all of the four counted types, raises it to 3.
        if(count_pistolt + count_shotgun + count_machgun + count_grenade == data.weapons.Count)
        {
            this.GroupAchievSet(AchievementController.BUY_ALL_GUNS, 3);
        }

        // Per-type purchase groups are overwritten with the current owned counts.
        this.GroupAchievSet(AchievementController.BUY_ALL_PISTOLS,count_pistolt);
        this.GroupAchievSet(AchievementController.BUY_ALL_SHOTGUNS,count_shotgun);
        this.GroupAchievSet(AchievementController.BUY_ALL_MACHINEGUNS,count_machgun);
        this.GroupAchievSet(AchievementController.BUY_ALL_GRANADES,count_grenade);

    }

}
