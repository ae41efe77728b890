using UnityEngine;

/// <summary>
/// Holds the run's state and the level being played, and raises the run events (NewGame, Pause,
/// UnPause, Revive) that the gameplay scripts listen for.
/// </summary>
public class GameController : MonoBehaviour {
	public static GameController instance = null;

	public GameState gameState;
	public LevelData currentLevel;

	private float distance;

	public float PlayerSpeed { get { return currentLevel.playerSpeed; } }
	public float LevelHPMultiplier { get { return currentLevel.hpMultiplier; } }
	public float CrystalChanceMultiplier { get { return currentLevel.crystalChanceMultiplier; } }
	public float GoldMultiplier { get { return currentLevel.GetLevelCashMultiplier((LevelDifficulty)currentLevel.levelDifficulty); } }
	// The same naming rule UIFillLevelsList uses for the level backgrounds.
	public bool IsCaveLevel { get { return currentLevel.gameObject.name.Contains("Cave"); } }
	public float Distance { get { return distance; } }
	// Set by the Boss when its fight starts and ends.
	public bool BossFightActive { get; set; }

	void Awake(){
		instance = this;
	}

	void OnEnable(){
		EventManager.StartListening("GameOver", GameOver);
	}

	void OnDisable(){
		EventManager.StopListening("GameOver", GameOver);
	}

	// Each whole metre run also counts towards the run without shooting.
	public void AddDistance(float amount){
		int metres = (int)(distance + amount) - (int)distance;
		distance += amount;
		if (metres > 0)
			PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.NOSHOOTING_RUN, metres);
	}

	/// <summary>
	/// Moves the run's whole gold and its crystals into the save and writes it. What was moved is
	/// taken off the run, so a store after a revive (or after the level end) only adds the rest.
	/// </summary>
	public void StorePlayerData(){
		PlayerController player = PlayerController.instance;
		int runGold = (int)player.gold;
		PlayerDataHelper.instance.Gold += runGold;
		PlayerDataHelper.instance.Crystals += player.crystals;
		player.gold -= runGold;
		player.crystals = 0;
		PlayerData.instance.StorePlayerData();
	}

	public void NewGame(){
		gameState = GameState.STATE_PLAYING;
		distance = 0;
		BossFightActive = false;
		PlayerDataHelper.instance.ResetSingleRunAchievements();
		EventManager.TriggerEvent("NewGame");
	}

	public void Pause(){
		if (gameState != GameState.STATE_PLAYING)
			return;
		gameState = GameState.STATE_PAUSED;
		EventManager.TriggerEvent("Pause");
	}

	public void UnPause(){
		if (gameState != GameState.STATE_PAUSED)
			return;
		gameState = GameState.STATE_PLAYING;
		EventManager.TriggerEvent("UnPause");
	}

	// Only after a death.
	public void Revive(){
		if (PlayerController.instance.alive)
			return;
		gameState = GameState.STATE_PLAYING;
		EventManager.TriggerEvent("Revive");
	}

	void GameOver(){
		gameState = GameState.STATE_NONE;
	}
}
