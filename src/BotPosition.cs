using UnityEngine;

/// <summary>
/// Spawn marker that pulls a bot from the pool and sets it up before activation, so the bot's
/// OnEnable sees lane and type.
/// </summary>
public class BotPosition : MonoBehaviour {

    public bool ranged = true;
    public bool melee = true;
    
	void OnEnable () {
        EnemyType enemyType;

        if(ranged && melee)
        {
            // A roll below the level's distribution gives melee, e.g. 30 means about 30% melee.
            enemyType = Random.Range(0, 100) >= GameController.instance.currentLevel.meleeRangedBotsDistribution ? EnemyType.ENEMY_RANGED : EnemyType.ENEMY_MELEE;
        }
        else if (ranged)
        {
            enemyType = EnemyType.ENEMY_RANGED;
        }
        else
        {
            enemyType = EnemyType.ENEMY_MELEE;
        }

        GameObject enemyGameObject = ObjectPooler.instance.GetPooledObject(GameController.instance.currentLevel.GetRandomEnemyPrefab(enemyType));

        enemyGameObject.transform.position = transform.position;
        enemyGameObject.transform.rotation = transform.rotation;

        BotEnemy bot = enemyGameObject.GetComponent<BotEnemy>();

        // Lane index from x with the bot's lane width, e.g. x = -1.5 gives lane -1.
        bot.position = Mathf.RoundToInt(transform.position.x / bot.MoveScale);
        // Runs while the bot is still inactive, so the raycast uses its new position before it
        // starts moving.
        bot.CheckMovablePositions();

        bot.ranged = enemyType == EnemyType.ENEMY_RANGED;
        bot.melee = enemyType == EnemyType.ENEMY_MELEE;

        enemyGameObject.SetActive(true);
    }
}
