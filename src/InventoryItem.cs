/*
 * Serializable save records for the player's collectables and level progress, stored inside the
 * binary-serialized player data object. Skins, hats, weapons and vehicles inherit the name and
 * unlocked flag from InventoryItem. Players, bonuses and levels are standalone records that are
 * matched by name against the game's descriptions.
 */
using System;
using System.Collections.Generic;

[Serializable]
public abstract class InventoryItem  {
	public string name;
	public bool unlocked;

	public virtual void Unlock() {
		unlocked = true;
	}
}

[Serializable]
public class PlayerSkin {
	public string name;
	public List<SkinSave> skins = new List<SkinSave>();
	public int selectedSkin;

	public PlayerSkin(string playerName) {
		name = playerName;
	}
}

[Serializable]
public class SkinSave : InventoryItem {
	public SkinSave(string skinName, bool unlock) {
		name = skinName;
		unlocked = unlock;
	}
}

[Serializable]
public class Hat : InventoryItem {
	public Hat(string hatName, bool unlock) {
		name = hatName;
		unlocked = unlock;
	}
}

[Serializable]
public class Weapon : InventoryItem {
	public int level;

	public Weapon(string weaponName, bool unlock) {
		name = weaponName;
		unlocked = unlock;
	}

	public void Upgrade() {
		// The level stops rising at 4, so further calls leave it unchanged.
		if (level < 4) {
			level++;
		}
	}
}

[Serializable]
public class Vehicle : InventoryItem {
	public int level;

	public Vehicle(string mountName, bool unlock) {
		name = mountName;
		unlocked = unlock;
	}
}

[Serializable]
public class BonusItem {
	public string name;
	public int level;

	public BonusItem(string bonusName) {
		name = bonusName;
	}
}

[Serializable]
public class CurrentInventory {
	public int player;
	public int hat;
	public int vehicle;
	public int weapon;
	public bool randomHat;
}


[Serializable]
public class LevelMissions {
	public bool pistol;	
	public bool shotgun;	
	public bool machinegun;	
	public bool rocket;	
	public bool killHalf;	
	public bool noKills;	
	public bool cashCollect;
}

[Serializable]
public class LevelProgress {
	public string levelName;
	public int levelDifficulty;
	public bool[] bossKilled = new bool[3];
	public LevelMissions[] completedMissions = new LevelMissions[3];

	public LevelProgress (string name, bool unlocked) {
		levelName = name;
		// A level that is unlocked by default starts at difficulty 1; any other level keeps
		// difficulty 0.
		if (unlocked) {
			levelDifficulty = 1;
		}
		// Fills every mission slot so the LevelMissions fields can be read without null checks.
		// bossKilled needs no fill because bool elements default to false.
		for (int i=0; i< completedMissions.Length; i++) {
			completedMissions[i] = new LevelMissions();
		}
	}
}
