using UnityEngine;

/// <summary>
/// Counts what the run's missions need and, when a level's boss dies, records the missions met,
/// pays for the new ones and opens the next difficulty or level.
/// </summary>
public class MissionController : MonoBehaviour {
	public static MissionController instance = null;

	public int totalEnemies;
	public int killedEnemies;
	public int totalCash;
	public int collectedCash;
	public LevelMissions missionsProgress = new LevelMissions();

	void Awake(){
		instance = this;
	}

	void OnEnable(){
		EventManager.StartListening("NewGame", NewGame);
	}

	void OnDisable(){
		EventManager.StopListening("NewGame", NewGame);
	}

	void NewGame(){
		totalEnemies = 0;
		killedEnemies = 0;
		totalCash = 0;
		collectedCash = 0;
		missionsProgress = new LevelMissions();
		// Cleared by the first kill.
		missionsProgress.noKills = true;
	}

	/// <summary>
	/// Called by the Boss when it dies. Infinite levels have no end.
	/// </summary>
	public void LevelCompleted(){
		LevelData level = GameController.instance.currentLevel;
		if (level.infinite)
			return;

		PlayerDataHelper helper = PlayerDataHelper.instance;
		PlayerController.instance.crystals += helper.GetBossCrystalReward(level.levelName, level.levelDifficulty);

		WeaponType weapon = helper.GetCurrentWeaponType;
		missionsProgress.killHalf = killedEnemies * 2 >= totalEnemies;
		missionsProgress.cashCollect = collectedCash >= totalCash;
		missionsProgress.pistol = weapon == WeaponType.WEAPON_PISTOL;
		missionsProgress.shotgun = weapon == WeaponType.WEAPON_SHOTGUN;
		missionsProgress.machinegun = weapon == WeaponType.WEAPON_MACHINEGUN;
		missionsProgress.rocket = weapon == WeaponType.WEAPON_EXPLOSIVE;

		int difficulty = level.levelDifficulty - 1;
		LevelMissions available = helper.GetAvaliableLevelMissions(level.levelName, difficulty);
		LevelMissions completed = helper.GetCompletedLevelMissions(level.levelName, difficulty);
		MarkMission(missionsProgress.pistol, available.pistol, ref completed.pistol);
		MarkMission(missionsProgress.shotgun, available.shotgun, ref completed.shotgun);
		MarkMission(missionsProgress.machinegun, available.machinegun, ref completed.machinegun);
		MarkMission(missionsProgress.rocket, available.rocket, ref completed.rocket);
		MarkMission(missionsProgress.killHalf, available.killHalf, ref completed.killHalf);
		MarkMission(missionsProgress.noKills, available.noKills, ref completed.noKills);
		MarkMission(missionsProgress.cashCollect, available.cashCollect, ref completed.cashCollect);

		if (helper.CompleteLevel(level))
			UnlockNextLevel(level.levelName);

		GameController.instance.StorePlayerData();
	}

	/// <summary>
	/// A mission met in this run is saved as completed; the reward is paid only the first time an
	/// available one is met.
	/// </summary>
	void MarkMission(bool met, bool available, ref bool completed){
		if (!met)
			return;
		if (available && !completed)
			PlayerDataHelper.instance.SetCompletedMissionReward();
		completed = true;
	}

	/// <summary>
	/// Opens the level that follows in the game data's level order.
	/// </summary>
	void UnlockNextLevel(string levelName){
		var levels = PlayerData.instance.gameDataScriptableObject.levelInfo;
		for (int i = 0; i < levels.Count - 1; i++) {
			if (levels[i].levelName == levelName) {
				PlayerDataHelper.instance.UnlockLevel(levels[i + 1].levelName);
				return;
			}
		}
	}
}
