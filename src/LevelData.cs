using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings of one level; sits on each child of PlayerData.levelList.
/// </summary>
public class LevelData : MonoBehaviour {
	public string levelName;
	// The 1-based difficulty being played.
	public int levelDifficulty = 1;
	public bool infinite;
	// Percent of melee bots where a spawn point allows both kinds.
	public int meleeRangedBotsDistribution = 50;
	public List<GameObject> enemies = new List<GameObject>();
	public float playerSpeed = 0.3f;
	public float hpMultiplier = 1f;
	public float crystalChanceMultiplier = 1f;
	// One per difficulty, EASY first.
	public float[] cashMultipliers = { 1f, 1.5f, 2f };

	/// <summary>
	/// A random enemy prefab of the given type; prefabs of ENEMY_BOTH fit every type. Null when the
	/// level has none that fits.
	/// </summary>
	public GameObject GetRandomEnemyPrefab(EnemyType enemyType){
		List<GameObject> fitting = new List<GameObject>();
		for (int i = 0; i < enemies.Count; i++) {
			EnemyType type = enemies[i].GetComponent<BotEnemy>().enemyType;
			if (type == enemyType || type == EnemyType.ENEMY_BOTH)
				fitting.Add(enemies[i]);
		}
		if (fitting.Count == 0)
			return null;
		return fitting[Random.Range(0, fitting.Count)];
	}

	public float GetLevelCashMultiplier(LevelDifficulty difficulty){
		return cashMultipliers[(int)difficulty - 1];
	}
}
