using UnityEngine;

/// <summary>
/// A track obstacle (cactus, hole, crate...). The flags say how the player clears it, as for
/// BotEnemy; a destroyable one can be shot down or smashed by an invincible player.
/// </summary>
public class Obstacle : MonoBehaviour {
	public bool destroyable;
	public int maxHealth = 10;
	public int health;

	public bool jumpObstacle;
	public bool duckObstacle;
	public bool notJumpObstacle;
	public DeathAnimation deathAnimation = DeathAnimation.Smash;
	public ObstacleType obstacleType = ObstacleType.Cactus;

	private ObstaclePosition obstaclePosition;
	// Optional: an obstacle without one plays nothing.
	private RandomizedSound obstacleSounds;

	void Awake(){
		obstaclePosition = GetComponent<ObstaclePosition>();
		obstacleSounds = GetComponent<RandomizedSound>();
	}

	/// <summary>
	/// Health is set on every reuse and scales with the level, e.g. 10 * 1.5 = 15.
	/// </summary>
	void OnEnable(){
		health = Mathf.RoundToInt(maxHealth * GameController.instance.LevelHPMultiplier);
	}

	public void TakeDamage(int amount){
		if (!destroyable)
			return;

		health -= amount;

		if (health <= 0)
			gameObject.SetActive(false);
		else
			PlaySound(RandomizedSound.OBSTACLE_SHOOT);
	}

	void OnTriggerEnter(Collider other){
		if (other.tag != "Player" || GameController.instance.gameState != GameState.STATE_PLAYING)
			return;

		PlayerController player = other.GetComponent<PlayerController>();
		PlayerMovement playerMovement = other.GetComponent<PlayerMovement>();

		if (playerMovement.CheckObstacleHit(jumpObstacle, duckObstacle, notJumpObstacle)) {
			if (player.Invincible) {
				if (destroyable)
					gameObject.SetActive(false);
			} else {
				playerMovement.HitObstacle(obstaclePosition, deathAnimation, obstacleType);
				PlaySound(RandomizedSound.OBSTACLE_HIT);
			}
		}
	}

	void PlaySound(string set){
		if (obstacleSounds != null)
			obstacleSounds.PlayRandom(set);
	}
}
