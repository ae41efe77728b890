/*
 * Keeps the game's single persistent player record, loads it from disk or from a cloud payload,
 * reconciles it against the GameData descriptions and writes it back. Awake keeps the first
 * instance alive across scenes, copies the inspector defaults into initialData, then loads
 * player.dat. Every load path runs through UpdateData, which adds missing entries, drops entries
 * that are no longer described, orders lists to match the descriptions and then replaces data.
 * Stored bytes are BinaryFormatter output passed through a repeating-key XOR. PlayerDataHelper is
 * re-pointed at data after it is replaced.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

/// <summary>
/// This is a value type, so an element read from a List is a copy. Changing one means writing the
/// modified copy back, as UpdateData does for the bonus-chance minimum.
/// </summary>
[Serializable]
public struct VariableStorage {
	public string variableId;
	public int value;

	public VariableStorage(string id, int val) {
		variableId = id;
		value = val;
	}
}

[Serializable]
public class PlayerDataStorageV1 
{
	// Storages
	public CurrentInventory inventory;
	/// <summary>
	/// Any of these lists can arrive null from the inspector or from a save that lacks them;
	/// UpdateData creates each missing list before reconciling it.
	/// </summary>
	public List<LevelProgress> levelProgress;
	public List<PlayerSkin> players;
	public List<Vehicle> vehicles;
	public List<Hat> hats;
	public List<Weapon> weapons;
	public List<BonusItem> bonuses;
	public List<CowboyAchievement> achievements;
	public List<VariableStorage> variables;

	public DateTime lastDailyRewardDate;
}


public class PlayerData : MonoBehaviour 
{
	/// <summary>
	/// EncryptOrDecrypt uses this key in both directions. Changing it makes existing saves fail to
	/// deserialize, so LoadPlayerData falls back to the defaults.
	/// </summary>
	private const string enckey = "ENCRYPTION_KEY_PLACEHOLDER";
	public const int MAX_LEVEL_DIFFICULTY = 3;
	public const int MAX_WEAPON_LVL = 5;
	public const int MAX_BOOSTER_LVL = 6;
	public const int MAX_VEHICLE_LVL = 5;
	/// <summary>
	/// When set, UpdateData ignores the save it is handed and reconciles the current data instead,
	/// so the loaded or cloud save is discarded.
	/// </summary>
	public bool needReset;
	public GameData gameDataScriptableObject;
	public GameObject levelList;
	public int minMaxLvlBonusChance = 2;
	public int upgradePriceIncrease;
	public float goldDifficultyMultiplier = 0.2f;
	public int goldMissionCompletetionReward = 200;
	public int crystalsMissionCompletetionReward = 1;

	/// <summary>
	/// The live record. It starts as the inspector-serialized value and is replaced by the
	/// reconciled result of each load.
	/// </summary>
	[SerializeField]
	private PlayerDataStorageV1 data;
	/// <summary>
	/// A separate copy of the inspector defaults. ResetData adopts it as live data and then takes a
	/// fresh copy.
	/// </summary>
	private PlayerDataStorageV1 initialData;

    private PlayerDataHelper playerDataHelper;
    /// <summary>
    /// Shared formatter used only when reading from a file; the other paths create their own.
    /// </summary>
    private BinaryFormatter formatter = new BinaryFormatter();

	private string filePath;

    public static PlayerData instance = null;
    
    void Awake() 
    {
        // Singleton
        if (instance == null) 
        {
            // A serialize-then-deserialize round trip gives a separate copy of the inspector
            // defaults. It must run before LoadPlayerData replaces data.
            initialData = GetPlayerData(GetEncryptedDataInBytes());
            instance = this;
			DontDestroyOnLoad(gameObject);
            // This must be set before LoadPlayerData and StorePlayerData, because both open this
            // path.
            filePath = Application.persistentDataPath + "/player.dat";
			LoadPlayerData();
			// The helper is created after loading so that it wraps the reconciled object rather
			// than the defaults.
			playerDataHelper = new PlayerDataHelper(data);
		} 
        else if (instance != this) 
        {
			// A later copy of this object, for example from reloading a scene, removes itself so
			// the first instance stays the only one.
			Destroy(this.gameObject);
        }
    }


	public void ResetData() {
		// The stored copy becomes live data. The next line clones it again, so later edits to data
		// cannot change the defaults used by a later reset. The result is reconciled, handed to
		// the helper and saved.
		data = initialData;
		initialData = GetPlayerData(GetEncryptedDataInBytes());
		UpdateData (data);
        playerDataHelper.ReassignData(data);
		StorePlayerData(); 
	}

	/// <summary>
	/// Most lists go through two passes. The forward pass takes each description i, finds the entry
	/// with the same name, and swaps it into index i or inserts a default entry there. The backward
	/// pass then removes entries whose name is not described. Example: descriptions [A,B,C] and
	/// save [C,X,A]. A swaps to index 0, giving [A,X,C]. B is inserted at 1, giving [A,B,X,C]. C
	/// swaps from 3 to 2, giving [A,B,C,X]. Removal then drops X.
	/// </summary>
	private void UpdateData(PlayerDataStorageV1 save) {
		if (needReset) {
			// The passed save is replaced here, so with needReset every change below lands on the
			// current data.
			save = data;
		}
		//Check if variation in data

		#region Cheking inventory info

		if (save.levelProgress == null) {
			// Null lists are created first so the loops below can read Count.
			save.levelProgress = new List<LevelProgress>();
		}

		if (save.players == null) {
			save.players = new List<PlayerSkin>();
		}

		if (save.vehicles == null) {
			save.vehicles = new List<Vehicle>();
		}

		if (save.hats == null) {
			save.hats = new List<Hat>();
		}

		if (save.weapons == null) {
			save.weapons = new List<Weapon>();
		}

		if (save.bonuses == null) {
			save.bonuses = new List<BonusItem>();
		}

		if (save.achievements == null) {
			save.achievements = new List<CowboyAchievement>();
		}

		if (save.variables == null) {
			save.variables = new List<VariableStorage>();
		}

		//check all variables in description
		for (int i =0; i< gameDataScriptableObject.variables.Count; i++) {
			bool variablePresent = false;
			for (int j=0; j< save.variables.Count; j++) {
				if (gameDataScriptableObject.variables[i].variableId == save.variables[j].variableId) {
					variablePresent = true;
					break;
				}
			}

			// Variables are only added or removed, not reordered. A new one takes the
			// description's default value.
			if (!variablePresent) {
				save.variables.Add(new VariableStorage(gameDataScriptableObject.variables[i].variableId, 
					gameDataScriptableObject.variables[i].value));
			}
		}

		// delete variables that not presented in scriptable object description
		for (int i=save.variables.Count-1; i>=0; i--) {
			bool varDataPresent = false;
			for (int j=0; j< gameDataScriptableObject.variables.Count; j++) {
				if (save.variables[i].variableId == gameDataScriptableObject.variables[j].variableId) {
					varDataPresent = true;
					break;
				}
			}
			if (!varDataPresent) {
				// Iterating backwards keeps RemoveAt from shifting entries that have not been
				// checked yet.
				save.variables.RemoveAt(i);
			}
		}

		// this is a hack to upprove old player data versions
		for  (int i=0; i< save.variables.Count; i++) {
			// Raises a stored MaxLvlWeaponBonusChance up to minMaxLvlBonusChance. With the default
			// minimum of 2, a stored 1 becomes 2, while a stored 3 is kept.
			if (save.variables[i].variableId == "MaxLvlWeaponBonusChance") {
				if (save.variables[i].value < minMaxLvlBonusChance) {
					// Copy, modify and write back, because indexing a List of structs returns a
					// copy.
					VariableStorage newVarStore = save.variables[i];
					newVarStore.value = minMaxLvlBonusChance;
					save.variables[i] = newVarStore;
				} 
			}
		}

		//Cheking levels and creating new ones if they absent
		for (int i = 0; i < gameDataScriptableObject.levelInfo.Count; i++) {
			bool levelPresentInStorage = false;
			for (int j=0; j<save.levelProgress.Count; j++) {
				if (gameDataScriptableObject.levelInfo[i].levelName == save.levelProgress[j].levelName) {
					levelPresentInStorage = true;
					// With unique names, entries before i already match descriptions before i. So
					// the match sits at j >= i, and index i exists.
					if (i != j) {
						LevelProgress swapLevelProgress = save.levelProgress[i];
						save.levelProgress[i] = save.levelProgress[j];
						save.levelProgress[j] = swapLevelProgress;
					}
					break;
				}
			}

			if (!levelPresentInStorage) {
				// Count is at least i here, so inserting at i is valid and places the new default
				// level in description order.
				save.levelProgress.Insert(i, new LevelProgress(gameDataScriptableObject.levelInfo[i].levelName, gameDataScriptableObject.levelInfo[i].unlockedByDefault));
			}
		}

		//deleting levels that not presented in game data description
		for (int i = save.levelProgress.Count - 1; i>=0; i--) {
			bool levelstoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.levelInfo.Count; j++) {
				if (save.levelProgress[i].levelName == gameDataScriptableObject.levelInfo[j].levelName) {
					levelstoragePresentInData = true;
					break;
				}
			}
			if (!levelstoragePresentInData) {
				// Levels at or beyond the description count that were not matched end up here and
				// are removed.
				save.levelProgress.RemoveAt(i);
			}
		}

		//cheking weapon and creating new ones if they are absent
		for (int i =0; i < gameDataScriptableObject.weaponInfo.Count; i++) {
			bool weaponPresentInStorage = false;
			for (int j=0; j< save.weapons.Count; j++) {
				if (save.weapons[j].name == gameDataScriptableObject.weaponInfo[i].name) {
					weaponPresentInStorage = true;
					if (i != j) {
						Weapon swapWeapon = save.weapons[i];
						save.weapons[i] = save.weapons[j];
						save.weapons[j] = swapWeapon;
					}
					break;
				}
			}
			if (!weaponPresentInStorage) {
				save.weapons.Insert(i, new Weapon (gameDataScriptableObject.weaponInfo[i].name, gameDataScriptableObject.weaponInfo[i].unlockedByDefault));
			}
		}

		//deleting weapon that not presented in game data definition
		for (int i = save.weapons.Count - 1; i>=0; i--) {
			bool weaponStoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.weaponInfo.Count; j++) {
				if (save.weapons[i].name == gameDataScriptableObject.weaponInfo[j].name) {
					weaponStoragePresentInData = true;
					break;
				}
			}
			if (!weaponStoragePresentInData) {
				save.weapons.RemoveAt(i);
			}
		}

		//checking vehicles and creating new ones if they absent
		for (int i =0; i < gameDataScriptableObject.mountsInfo.Count; i++) {
			bool vehiclePresentInStorage = false;
			for (int j=0; j< save.vehicles.Count; j++) {
				if (save.vehicles[j].name == gameDataScriptableObject.mountsInfo[i].name) {
					vehiclePresentInStorage = true;
					if (i != j) {
						Vehicle swapVehicle = save.vehicles[i];
						save.vehicles[i] = save.vehicles[j];
						save.vehicles[j] = swapVehicle;
					}
					break;
				}
			}
			if (!vehiclePresentInStorage) {
				save.vehicles.Insert(i, new Vehicle (gameDataScriptableObject.mountsInfo[i].name, gameDataScriptableObject.mountsInfo[i].unlockedByDefault));
			}
		}

		//deleting vehicles that not presented in game data description
		for (int i = save.vehicles.Count - 1; i>=0; i--) {
			bool vehicleStoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.mountsInfo.Count; j++) {
				if (save.vehicles[i].name == gameDataScriptableObject.mountsInfo[j].name) {
					vehicleStoragePresentInData = true;
					break;
				}
			}
			if (!vehicleStoragePresentInData) {
				save.vehicles.RemoveAt(i);
			}
		}


		//checking player skins and creating new ones if they absent
		for (int i=0; i< gameDataScriptableObject.playersInfo.Count; i++) {
			bool playerPresentInStorage = false;
			for (int j=0; j< save.players.Count; j++) {
				if (save.players[j].name == gameDataScriptableObject.playersInfo[i].name) {
					playerPresentInStorage = true;
					// Skins of the matched player are aligned by the same swap-or-insert rule
					// before the player itself is swapped into index i.
					for (int k=0; k< gameDataScriptableObject.playersInfo[i].skins.Count; k++) {
						bool skinPresentInStorage = false;
						for (int m=0; m<save.players[j].skins.Count; m++) {
							if (save.players[j].skins[m].name == gameDataScriptableObject.playersInfo[i].skins[k].name) {
								skinPresentInStorage = true;
								if (k != m) {
									SkinSave swapSkin = save.players[j].skins[k];
									save.players[j].skins[k] = save.players[j].skins[m];
									save.players[j].skins[m] = swapSkin;
								}
								break;
							}
						}
						if (!skinPresentInStorage) {
							save.players[j].skins.Insert(k, new SkinSave(gameDataScriptableObject.playersInfo[i].skins[k].name, 
								gameDataScriptableObject.playersInfo[i].skins[k].unlockedByDefault));
						}
					}
					if (i != j) {
						PlayerSkin swapPlayer = save.players[i];
						save.players[i] = save.players[j];
						save.players[j] = swapPlayer;
					}
					break;
				}
			}

			if (!playerPresentInStorage) {
				save.players.Insert(i, new PlayerSkin(gameDataScriptableObject.playersInfo[i].name));
				// A newly added player gets every described skin in description order, each
				// unlocked or not per its default.
				for (int k = 0; k < gameDataScriptableObject.playersInfo[i].skins.Count; k++) {
					save.players[i].skins.Add (new SkinSave(gameDataScriptableObject.playersInfo[i].skins[k].name, 
						gameDataScriptableObject.playersInfo[i].skins[k].unlockedByDefault));
				}
			}
		}

		//deleting skins that not presented in game data description
		for (int i = save.players.Count - 1; i>=0; i--) {
			bool playerStoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.playersInfo.Count; j++) {
				if (save.players[i].name == gameDataScriptableObject.playersInfo[j].name) {
					playerStoragePresentInData = true;
					//removing absent skins
					for (int k= save.players[i].skins.Count - 1; k >= 0; k--) {
						bool skinStoragePresentInData = false;
						for (int m=0; m<gameDataScriptableObject.playersInfo[j].skins.Count; m++) {
							if (save.players[i].skins[k].name == gameDataScriptableObject.playersInfo[j].skins[m].name) {
								skinStoragePresentInData = true;
								break;
							}
						}
						if (!skinStoragePresentInData) {
							save.players[i].skins.RemoveAt (k);
						}
					}
					break;
				}
			}
			if (!playerStoragePresentInData) {
				save.players.RemoveAt(i);
			}
		}

		//checking hats and creating new ones if they absent
		for (int i =0; i < gameDataScriptableObject.hatInfo.Count; i++) {
			bool hatPresentInStorage = false;
			for (int j=0; j< save.hats.Count; j++) {
				if (save.hats[j].name == gameDataScriptableObject.hatInfo[i].name) {
					hatPresentInStorage = true;
					if (i != j) {
						Hat swapHat = save.hats[i];
						save.hats[i] = save.hats[j];
						save.hats[j] = swapHat;
					}
					break;
				}
			}
			if (!hatPresentInStorage) {
				save.hats.Insert(i, new Hat(gameDataScriptableObject.hatInfo[i].name, gameDataScriptableObject.hatInfo[i].unlockedByDefault));
			}
		}

		//deleting hats that not presented in game data description
		for (int i = save.hats.Count - 1; i>=0; i--) {
			bool hatStoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.hatInfo.Count; j++) {
				if (save.hats[i].name == gameDataScriptableObject.hatInfo[j].name) {
					hatStoragePresentInData = true;
					break;
				}
			}
			if (!hatStoragePresentInData) {
				save.hats.RemoveAt(i);
			}
		}

		// cheking miscelaneous bonuses and creating new ones if they absent
		for (int i =0; i < gameDataScriptableObject.bonusInfo.Count; i++) {
			bool bonusPresentInStorage = false;
			for (int j=0; j< save.bonuses.Count; j++) {
				if (save.bonuses[j].name == gameDataScriptableObject.bonusInfo[i].name) {
					bonusPresentInStorage = true;
					if (i != j) {
						BonusItem swapBonus = save.bonuses[i];
						save.bonuses[i] = save.bonuses[j];
						save.bonuses[j] = swapBonus;
					}
					break;
				}
			}
			if (!bonusPresentInStorage) {
				// A new bonus starts at level 0.
				save.bonuses.Insert(i, new BonusItem(gameDataScriptableObject.bonusInfo[i].name));
			}
		}

		//deleting bonuses that not presented in game data description
		for (int i = save.bonuses.Count - 1; i>=0; i--) {
			bool bonusStoragePresentInData = false;
			for (int j=0; j< gameDataScriptableObject.bonusInfo.Count; j++) {
				if (save.bonuses[i].name == gameDataScriptableObject.bonusInfo[j].name) {
					bonusStoragePresentInData = true;
					break;
				}
			}
			if (!bonusStoragePresentInData) {
				save.bonuses.RemoveAt(i);
			}
		}


		//cheking achievements and creating new ones if they absent
		for (int i=0; i< gameDataScriptableObject.achievements.Count; i++) {
			bool achievementGroupPresentInStorage = false;
			for (int j=0; j< save.achievements.Count; j++) {
				if (save.achievements[j].groupID == gameDataScriptableObject.achievements[i].groupID) {
					achievementGroupPresentInStorage = true;

					//cheking if each achievement in group exist and add non-existent to scriptableObject
					for (int k=0; k< gameDataScriptableObject.achievements[i].achievGroup.Count; k++) {
						bool achievementGroupItemPresentInStorage = false;
						for (int m = 0; m < save.achievements[j].achievGroup.Count; m++) {
							if (save.achievements[j].achievGroup[m].achievementId == gameDataScriptableObject.achievements[i].achievGroup[k].achievementId) {
								achievementGroupItemPresentInStorage = true;
								//swapping achievement if different positions
								if (k != m) {
									SingleAchievement swapAchievement = save.achievements[j].achievGroup[k];
									save.achievements[j].achievGroup[k] = save.achievements[j].achievGroup[m];
									save.achievements[j].achievGroup[m] = swapAchievement;
								}
								break;
							}
						}
						if (!achievementGroupItemPresentInStorage) {
							// A missing achievement is built from its description entry and
							// inserted at k, so the group matches description order.
							save.achievements[j].achievGroup.Insert(k, new SingleAchievement(gameDataScriptableObject.achievements[i].achievGroup[k]));
						}
					}

					//swapping achievement groups if subscripts are different
					if (i != j) {
						CowboyAchievement swapGroup = save.achievements[i];
						save.achievements[i] = save.achievements[j];
						save.achievements[j] = swapGroup;
					}
					break;
				}
			}

			if (!achievementGroupPresentInStorage) {
				// A missing group is built from its whole description, including all of its
				// achievements.
				save.achievements.Insert(i, new CowboyAchievement(gameDataScriptableObject.achievements[i]));
			}
		}

		//checking if all achievements in player data present in gamedata description
		for (int i = save.achievements.Count - 1; i>=0; i--)  {
			//check presence of group
			bool achievementGroupInDescription = false;
			for (int j=0; j<gameDataScriptableObject.achievements.Count; j++) {
				if (gameDataScriptableObject.achievements[j].groupID == save.achievements[i].groupID) {
					achievementGroupInDescription = true;
					// Inside a described group, achievements without a matching id are removed,
					// iterating from the end.
					for (int k = save.achievements[i].achievGroup.Count - 1; k>=0; k--) {
						bool achievementInGroupDescription = false;
						for (int m=0; m < gameDataScriptableObject.achievements[j].achievGroup.Count; m++) {
							if (save.achievements[i].achievGroup[k].achievementId 
								== gameDataScriptableObject.achievements[j].achievGroup[m].achievementId) {
								achievementInGroupDescription = true;
								break;
							}
						}
						if (!achievementInGroupDescription) {
							save.achievements[i].achievGroup.RemoveAt(k);
						}
					}
					break;
				}
			}
			if (!achievementGroupInDescription) {
				save.achievements.RemoveAt(i);
			}
		}
		#endregion
		// The reconciled object becomes the live record, so any holder of the old reference, such
		// as PlayerDataHelper, must be reassigned.
		data = save;
	}

	//Process data fron game Services
	public void ProcessDataFromCloud(byte[] gameData) {
		try {
			// Deserialization runs before UpdateData, so a payload that fails to decode throws
			// before data is touched and is only logged.
			UpdateData(GetPlayerData(gameData));
			playerDataHelper.ReassignData(data);
		}
		catch (Exception ex) {
			Debug.Log("Error while loading saved game: " + ex.ToString());
		}
	}


    //Loads player data
    public void LoadPlayerData()
    {
		// Without a save file, the inspector defaults are reconciled and used; nothing is written
		// until StorePlayerData runs.
		if (File.Exists(filePath))
		{
			using (FileStream file = new FileStream(filePath, FileMode.Open)) 
			{
				try 
				{
					UpdateData(GetPlayerData(file));
				}
				catch (Exception ex)
				{
					// A save that cannot be decoded is kept on disk. The current defaults are
					// reconciled in its place and overwrite the file on the next store.
					Debug.LogWarning("Save corrupt! " + ex.ToString());
					UpdateData(data);
				}
			}
		}
		else
		{	
			UpdateData(data);
        }
	}
    //Stores player data
    public void StorePlayerData() 
    {
        // FileMode.Create truncates an existing file, so each store fully replaces the previous
        // save.
        using (FileStream file = new FileStream(filePath, FileMode.Create))
		{
			byte[] toWrite = GetEncryptedDataInBytes();
			file.Write(toWrite, 0, toWrite.Length);
		}
	}

	private PlayerDataStorageV1 GetPlayerData(FileStream fs) 
	{
		// The whole file is read into memory, then un-XORed before deserializing.
		byte [] storedBytes = new byte[fs.Length];
		fs.Read(storedBytes, 0, (int)fs.Length);
		MemoryStream ms = new MemoryStream(EncryptOrDecrypt(storedBytes, enckey));
		return (PlayerDataStorageV1)formatter.Deserialize(ms);
	}

	private PlayerDataStorageV1 GetPlayerData(byte[] gameData) 
	{
		// A null payload gives null. ProcessDataFromCloud's catch then logs the exception that
		// UpdateData raises on it, unless needReset makes UpdateData use data instead.
		if (gameData == null) 
		{
			return null;
		}
        BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream(EncryptOrDecrypt(gameData, enckey));
		return (PlayerDataStorageV1)bf.Deserialize (ms);
    }

	public byte[] GetEncryptedDataInBytes() 
	{
		// With no live record there is nothing to serialize, and null is returned.
		if (data == null) 
		{
			return null;
		}
        BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();
		bf.Serialize (ms, data);
		// Serialize the live record, then XOR the bytes; GetPlayerData reverses this by XORing
		// again before deserializing.
		return EncryptOrDecrypt (ms.ToArray(), enckey);
	}

    /// <summary>
    /// Each byte is XORed with the low byte of the key character at index i modulo the key length.
    /// With a 3-character key, byte 7 uses key[1]. Applying the function twice restores the input,
    /// so one function both encodes and decodes.
    /// </summary>
    private byte[] EncryptOrDecrypt(byte[] data, string key) {
        byte[] result = new byte[data.Length];
        for (int i =0; i < data.Length; i++) {
            result[i] = (byte)(data[i] ^ (byte)key[i % key.Length]);
        }
        return result;
    }
}
