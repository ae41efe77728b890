using UnityEngine;

/// <summary>
/// The boss at a level's end. Appearing starts the fight; its death ends the fight and the level.
/// </summary>
public class Boss : MonoBehaviour {
	public int maxHealth = 500;
	public int health;

	private RandomizedSound bossSounds;
	// How far ahead of the player the boss keeps during the fight.
	private float lead;

	void Awake(){
		bossSounds = GetComponent<RandomizedSound>();
	}

	/// <summary>
	/// Health scales with the level like the bots', e.g. 500 * 1.5 = 750.
	/// </summary>
	void OnEnable(){
		health = Mathf.RoundToInt(maxHealth * GameController.instance.LevelHPMultiplier);
		GameController.instance.BossFightActive = true;
		bossSounds.PlayRandom(RandomizedSound.BOSS_START);
		lead = transform.position.z - PlayerController.instance.transform.position.z;
	}

	// The boss runs ahead of the player until it is beaten, so the fight can't be run past.
	void Update(){
		if (GameController.instance.gameState != GameState.STATE_PLAYING)
			return;
		Vector3 position = transform.position;
		position.z = PlayerController.instance.transform.position.z + lead;
		transform.position = position;
	}

	public void TakeDamage(int amount){
		// A dead boss takes no more hits (e.g. a blast arriving in the same frame).
		if (health <= 0)
			return;

		health -= amount;

		if (health <= 0)
			Die();
		else
			bossSounds.PlayRandom(RandomizedSound.BOSS_HIT);
	}

	void Die(){
		GameController.instance.BossFightActive = false;
		PlayerController.instance.PlayBossDefeated();
		MissionController.instance.LevelCompleted();
		bossSounds.PlayRandom(RandomizedSound.BOSS_DIE);
		gameObject.SetActive(false);
	}
}
