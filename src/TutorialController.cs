using UnityEngine;

/// <summary>
/// The first run is a tutorial: some inputs are locked, a hit rolls the player back to the last
/// checkpoint passed, and passing the last checkpoint ends it for good.
/// </summary>
public class TutorialController : MonoBehaviour {
	public static TutorialController instance = null;

	public bool upLocked;
	public bool downLocked;
	public bool leftLocked;
	public bool rightLocked;
	public bool shootLocked;

	// Where PlayerMovement rolls the player back to after a tutorial hit.
	public Vector3 lastCheckpint;
	public Transform[] checkpoints;

	private Vector3 startCheckpoint;
	private int nextCheckpoint;

	void Awake(){
		instance = this;
		startCheckpoint = lastCheckpint;
	}

	void OnEnable(){
		EventManager.StartListening("NewGame", NewGame);
	}

	void OnDisable(){
		EventManager.StopListening("NewGame", NewGame);
	}

	void Start(){
		NewGame();
	}

	void NewGame(){
		nextCheckpoint = 0;
		lastCheckpint = startCheckpoint;
		if (PlayerDataHelper.instance.TutorialDone)
			Unlock();
	}

	void Update(){
		if (PlayerDataHelper.instance.TutorialDone || GameController.instance.gameState != GameState.STATE_PLAYING)
			return;

		float playerZ = PlayerController.instance.transform.position.z;
		while (nextCheckpoint < checkpoints.Length && playerZ > checkpoints[nextCheckpoint].position.z) {
			lastCheckpint = checkpoints[nextCheckpoint].position;
			nextCheckpoint++;
		}

		if (nextCheckpoint >= checkpoints.Length) {
			PlayerDataHelper.instance.TutorialDone = true;
			PlayerData.instance.StorePlayerData();
			Unlock();
		}
	}

	void Unlock(){
		upLocked = false;
		downLocked = false;
		leftLocked = false;
		rightLocked = false;
		shootLocked = false;
	}
}
