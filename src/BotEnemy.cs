/*
 * Drives a pooled lane enemy on a runner track. On enable it rolls its health and weapon; each
 * frame it compares its z with the player's to detect the player, react and attack once, while
 * FixedUpdate slides it between lanes. The lane index in position and the ranged and melee flags
 * are read in OnEnable, so a spawner must set them before activating the object, and
 * CheckMovablePositions must run while the bot stands in its lane. Damage arrives through
 * TakeDamage or from touching an invincible player, and Die pays out a crystal or a coin and stops
 * collisions. Pause and UnPause follow game-wide events only while the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BotEnemy : MonoBehaviour {

    /// <summary>
    /// Distances are the bot's z minus the player's z, so they measure the gap still ahead of the
    /// player. Detection fires first at 30, the lane move or scared reaction at 25, a shot at 18
    /// and a melee swing at 6.
    /// </summary>
    const int PLAYER_DETECTION_DISTANCE = 30;
    const int PLAYER_REACTION_DISTANCE = 25;
    const int PLAYER_ATTACK_DISTANCE = 6;
    const int PLAYER_ATTACK_RANGED_DISTANCE = 18;
    const float DISABLE_TIME = 3f;
    /// <summary>
    /// Base shot damage, scaled by the level's HP multiplier and rounded when the bullet is fired,
    /// e.g. 10 × 1.5 gives 15.
    /// </summary>
    const float BOT_BULLET_DAMAGE = 10;

    /// <summary>
    /// Seconds a one-lane slide takes in FixedUpdate.
    /// </summary>
    private const float MOVING_TIME = 0.15f;

    /// <summary>
    /// Lane index. FixedUpdate targets x = position × MoveScale, and CheckMovablePositions treats
    /// -1 and 1 as the outer lanes.
    /// </summary>
    public int position;
    public int maxHealth = 20;

    /// <summary>
    /// Lane width in world units, e.g. lane -1 sits at x = -1.5.
    /// </summary>
    public float MoveScale
    {
        get { return 1.5f; }
    }

    /// <summary>
    /// Bullet z speed. A negative value sends shots toward lower z, where the player is.
    /// </summary>
    public float bulletSpeed = -300;

    public GameObject projective;

    public GameObject coin;
    public GameObject crystalGO;

    public bool dead;
    public int goldDropAmount = 3;
    /// <summary>
    /// Percent chance on a 0–100 roll, scaled by the game's crystal multiplier. 0.5 means half a
    /// percent when the multiplier is 1.
    /// </summary>
    public float crystalDropChance = 0.5f;

    public EnemyType enemyType = EnemyType.ENEMY_BOTH;

    RandomizedSound botSounds;

    [HideInInspector]
    public bool melee = true;
    [HideInInspector]
    public bool ranged = true;

    public GameObject gun;
    public GameObject shovel;
    public GameObject pickaxe;
    public GameObject shovelPit;

    Rigidbody rig;
    ObstaclePosition obstaclePosition;
    Collider col;
    Animator anim;

    GameObject deathParticles;
    ParticleSystem gunShot;

    /// <summary>
    /// True only when the gun was chosen in OnEnable. It picks between the shooting branch and the
    /// melee branch in Update.
    /// </summary>
    bool canShoot = false;

    bool destroyable = true;

    public int health;

    float movingTimer;
    bool moving;
    /// <summary>
    /// Rigidbody position captured when the bot reacts, used as the start point of the lane slide.
    /// </summary>
    Vector3 origin;

    /// <summary>
    /// Worked out by CheckMovablePositions. They gate the single lane step taken on reaction.
    /// </summary>
    public bool canMoveRight;
    public bool canMoveLeft;

    /// <summary>
    /// One-shot stages, cleared in OnEnable, so each activation detects, reacts and attacks at most
    /// once.
    /// </summary>
    bool playerDetected;
    bool botReacted;
    bool botAgressive;
    bool botAttacked;

    void Awake() {
        col = GetComponent<Collider>();
        obstaclePosition = GetComponent<ObstaclePosition>();
        // The collider is a trigger, so contact with the player is handled in OnTriggerEnter
        // rather than by physics pushes.
        col.isTrigger = true;

        anim = GetComponent<Animator>();

        rig = GetComponent<Rigidbody>();

        botSounds = GetComponent<RandomizedSound>();

        try
        {
            // The death effect is the parent of the first child particle system. If no system
            // exists, the access throws and only an error is logged, leaving deathParticles null;
            // later code checks for that.
            deathParticles = GetComponentInChildren<ParticleSystem>().transform.parent.gameObject;
        }
        catch
        {
            Debug.LogError("Death particle missing!");
        }

        if (gun != null)
        {
            // GetComponentInChildren skips inactive objects by default, so the gun is switched on
            // just long enough to find its muzzle particle system.
            gun.SetActive(true);

            gunShot = gun.GetComponentInChildren<ParticleSystem>();

            gun.SetActive(false);
        }
    }

    void Pause()
    {
        // Freezes the animation and holds any playing particles in place.
        anim.speed = 0;

        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        foreach(ParticleSystem particle in particles)
        {
            if (particle.isPlaying)
                particle.Pause();
        }
    }

    void UnPause()
    {
        // Resumes with the animator sped up by the player's speed, the same rate OnEnable sets.
        anim.speed = 1 + GameController.instance.PlayerSpeed;

        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem particle in particles)
        {
            // Only systems paused by Pause resume; stopped ones stay stopped.
            if (particle.isPaused)
                particle.Play();
        }
    }

    public void CheckMovablePositions()
    {
        // The outer lane has no room further out, so no ray is cast.
        if(position == -1)
        {
            canMoveLeft = false;
        }
        else
        {
            Ray ray = new Ray();
            ray.origin = transform.position;
            // A Shootable collider within one lane width along transform.right blocks the move
            // that lowers position.
            ray.direction = transform.right;

            RaycastHit hit;
            float distance = MoveScale;

            int mask = LayerMask.GetMask("Shootable");

            if (Physics.Raycast(ray, out hit, distance, mask))
            {
                canMoveLeft = false;
            }
            else
            {
                canMoveLeft = true;
            }
        }

            

        if (position == 1)
        {
            canMoveRight = false;
        }
        else
        {
            Ray ray = new Ray();
            ray.origin = transform.position;
            // The mirror ray along -transform.right decides whether position may rise.
            ray.direction = -transform.right;

            RaycastHit hit;
            float distance = MoveScale;

            int mask = LayerMask.GetMask("Shootable");

            if (Physics.Raycast(ray, out hit, distance, mask))
            {
                canMoveRight = false;
            }
            else
            {
                canMoveRight = true;
            }
        }
    }
        
    

    void OnEnable()
    {

        // Counted on every activation, pooled reuse included, toward the mission's enemy total.
        MissionController.instance.totalEnemies++;

        // Health scales with the level and is rounded to the nearest whole, e.g. 20 × 1.5 = 30.
        health = Mathf.RoundToInt(maxHealth * GameController.instance.LevelHPMultiplier);
        moving = false;
        movingTimer = 0;

        dead = false;

        // Re-enables the collider that Die turned off during the previous use of this pooled
        // object.
        col.enabled = true;

        if (deathParticles != null)
            deathParticles.SetActive(false);

        playerDetected = false;
        botReacted = false;
        botAgressive = false;
        botAttacked = false;

        anim.speed = 1 + GameController.instance.PlayerSpeed;

        canShoot = false;

        // All weapon models start hidden, so only the one chosen below shows.
        if (gun != null) {
            gun.SetActive(false);
        }
        if (shovel != null)
        {
            shovel.SetActive(false);
        }
        if (pickaxe != null)
        {
            pickaxe.SetActive(false);
        }

        // A bot that is both ranged and melee picks a gun or a melee tool with equal odds; cave
        // levels use the pickaxe in place of the shovel, and a bot holding only one of them uses it.
        if (gun != null && ranged) {
            if (shovel != null || pickaxe != null) {
                if (melee) {
                    // Coin flip between the gun and a melee tool when both are allowed.
                    if (Random.Range(0, 2) == 0) {
                        // Gun
                        anim.SetFloat("Weapon", 0);

                        canShoot = true;

                        gun.SetActive(true);
                    } else {
                        // Shovel
                        if ((GameController.instance.IsCaveLevel && pickaxe != null) || shovel == null)
                        {
                            // Animator value 2 selects the pickaxe pose; 1 is the shovel and 0 the
                            // gun.
                            anim.SetFloat("Weapon", 2);
                            pickaxe.SetActive(true);
                        }
                        else
                        {
                            anim.SetFloat("Weapon", 1);
                            shovel.SetActive(true);

                            if(shovelPit != null)
                            {
                                // When the bot uses the shovel, a pit object is taken from the
                                // pool and laid at the bot's spot.
                                GameObject pit = ObjectPooler.instance.GetPooledObject(shovelPit);
                                pit.transform.position = transform.position;
                                pit.transform.rotation = transform.rotation;

                                pit.SetActive(true);
                            }
                        }
                    }
                } else {
                    // Gun
                    anim.SetFloat("Weapon", 0);

                    canShoot = true;

                    gun.SetActive(true);
                }
            } else {
                // Gun
                anim.SetFloat("Weapon", 0);

                canShoot = true;

                gun.SetActive(true);
            }
        }
        else
        {
            if (shovel != null || pickaxe != null)
            {
                if (melee)
                {
                    // Shovel
                    if ((GameController.instance.IsCaveLevel && pickaxe != null) || shovel == null)
                    {
                        anim.SetFloat("Weapon", 2);
                        pickaxe.SetActive(true);
                    }
                    else
                    {
                        anim.SetFloat("Weapon", 1);
                        shovel.SetActive(true);

                        if (shovelPit != null)
                        {
                            GameObject pit = ObjectPooler.instance.GetPooledObject(shovelPit);
                            pit.transform.position = transform.position;
                            pit.transform.rotation = transform.rotation;

                            pit.SetActive(true);
                        }
                    }
                }
                else
                {
                    // Reached when the flags allow no weapon this prefab holds, leaving the bot
                    // with no weapon shown.
                    Debug.LogWarning("SOMETHING WRONG WITH BOT MELEE/RANGED OPTIONS..");
                }
            }
            else
            {
                Debug.LogWarning("SOMETHING WRONG WITH BOT MELEE/RANGED OPTIONS..");
            }
        }

        // These subscriptions are paired with the ones removed in OnDisable, so a bot sitting in
        // the pool stops receiving pause events.
        EventManager.StartListening("Pause", Pause);
        EventManager.StartListening("UnPause", UnPause);
    }

    void OnDisable()
    {
        EventManager.StopListening("Pause", Pause);
        EventManager.StopListening("UnPause", UnPause);
    }

    void OnTriggerEnter(Collider other)
    {
        CheckCollision(other);
    }

    void CheckCollision(Collider other) {
        // Only the player counts, and only while the game is running. The dead check covers
        // contacts in the same frame as Die.
        if (other.tag == "Player"  && GameController.instance.gameState == GameState.STATE_PLAYING) {
            if (!dead) {
                PlayerController player = other.GetComponent<PlayerController>();
                PlayerMovement playerMovement = other.GetComponent<PlayerMovement>();

                // The player's movement decides whether the contact is a real hit. An invincible
                // player smashes the bot; otherwise the player takes the bot hit.
                if (playerMovement.CheckObstacleHit(false, false, false))
                {
                    if (player.Invincible)
                    {
                        if (destroyable)
                        {
                            Die();
                        }
                    }
                    else
                    {
                        playerMovement.HitObstacle(obstaclePosition, DeathAnimation.Smash, ObstacleType.Bot);

                        botSounds.PlayRandom(RandomizedSound.ENEMY_PLAYER_HIT);
                    }
                }
            }
        }
    }

    public void TakeDamage(int amount) {

        // The full amount is credited toward the damage achievement, even when it exceeds the
        // remaining health.
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.MAKE_DAMAGE, amount);


        health -= amount;

        // Zero or less kills the bot. For example, 30 health and a 15-point hit leave 15 and play
        // a hurt sound.
        if (health <= 0) {
            Die();
        } else {
            botSounds.PlayRandom(RandomizedSound.ENEMY_BULLET_HIT);
        }
    }

    void Die() {

        // Updates the kill, mission and achievement counters, and marks the no-kills mission as
        // failed.
        PlayerController.instance.AddKill(1);

        MissionController.instance.killedEnemies++;
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.BOT_KILL, 1);

        MissionController.instance.missionsProgress.noKills = false;

        botSounds.PlayRandom(RandomizedSound.ENEMY_DEATH);

        // The 0–100 roll is compared with crystalDropChance × multiplier. For example, 0.5 × 2 = 1
        // drops a crystal when the roll is at most 1; any higher roll drops a coin.
        float chance = Random.Range(0f, 100f);

        if(chance <= (crystalDropChance * GameController.instance.CrystalChanceMultiplier))
        {
            GameObject gameObject = ObjectPooler.instance.GetPooledObject(crystalGO);

            // Pickups spawn half a unit toward lower z, on the player's side; the crystal also
            // sits half a unit higher.
            gameObject.transform.position = transform.position + Vector3.back * 0.5f + Vector3.up * 0.5f;
            gameObject.transform.rotation = Quaternion.identity;

            gameObject.SetActive(true);
        }
        else
        {
            GameObject gameObject = ObjectPooler.instance.GetPooledObject(coin);

            gameObject.transform.position = transform.position + Vector3.back * 0.5f;
            gameObject.transform.rotation = Quaternion.identity;

            // The amount is set before activation, so the coin's OnEnable sees 3 and skips the
            // single-coin mission count.
            gameObject.GetComponentInChildren<Gold>(true).amount = goldDropAmount;

            gameObject.SetActive(true);

            gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

        if (deathParticles != null)
            deathParticles.SetActive(true);

        dead = true;

        // Disabling the collider stops further trigger contacts and keeps overlap queries from
        // finding the corpse.
        col.enabled = false;

        anim.SetTrigger("Dead");
        // Random.Range with ints excludes the top value, so the death variant is 0 or 1.
        anim.SetFloat("DeathAnim", Random.Range(0, 2));
    }

    void Update () {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;
        
        // Once the player is more than 5 units past, the bot returns to the pool. This runs before
        // the dead check, so corpses are cleared too.
        if (PlayerController.instance.transform.position.z - transform.position.z > 5)
        {
            gameObject.SetActive(false);
            return;
        }

        if (dead) {
            return;
        }

        

        // Detection runs before reaction, so botAgressive is already rolled if the player closes
        // both distances in the same frame.
        if (!playerDetected) {
            if (transform.position.z - PlayerController.instance.transform.position.z < PLAYER_DETECTION_DISTANCE) {
                playerDetected = true;

                anim.SetTrigger("PlayerDetected");

                // Coin flip: aggressive bots close in and attack, while the rest play a scared
                // reaction.
                if (Random.Range(0, 2) == 0) {
                    botAgressive = false;
                } else {
                    botAgressive = true;
                }
            }
        }

        if (!botReacted) {
            if (transform.position.z - PlayerController.instance.transform.position.z < PLAYER_REACTION_DISTANCE) {
                botReacted = true;

                // Captured even when no move follows; FixedUpdate only uses it once moving is set.
                origin = rig.position;

                if (botAgressive) {
                    botSounds.PlayRandom(RandomizedSound.ENEMY_AGRESSIVE);

                    // Steps one lane toward the player's lane if unblocked, or prepares to attack
                    // when already in the same lane. For example, with the bot in lane 0 and the
                    // player in lane 1, position becomes 1 and the slide starts.
                    if (PlayerController.instance.PlayerPosition > position) {
                        if (canMoveRight) {
                            position++;

                            moving = true;
                            movingTimer = 0;

                            anim.SetTrigger ("BotMove");
                        }
                    } else if (PlayerController.instance.PlayerPosition < position) {
                        if (canMoveLeft) {
                            position--;

                            moving = true;
                            movingTimer = 0;

                            anim.SetTrigger ("BotMove");
                        }
                    } else {
                        anim.SetTrigger ("BotPrepareAttack");
                    }
                } else {
                    botSounds.PlayRandom(RandomizedSound.ENEMY_SCARED);

                    anim.SetTrigger("BotScared");
                }
            }
        }

        // Attacks wait for any lane slide to finish and fire only once per activation.
        if (!botAttacked && botAgressive && !moving) {
            if (transform.position.z - PlayerController.instance.transform.position.z < PLAYER_ATTACK_RANGED_DISTANCE && canShoot) {
                anim.SetTrigger("BotAttack");

                gunShot.Play();

                botSounds.PlayRandom(RandomizedSound.ENEMY_SHOOT);

                botAttacked = true;

                GameObject gameObject = ObjectPooler.instance.GetPooledObject(projective);

                gameObject.transform.position = transform.position + Vector3.up / 2;
                // A yaw of -180 turns the projectile around its vertical axis; its path comes from
                // the negative z speed passed to SetBullet.
                gameObject.transform.rotation = Quaternion.Euler(0, -180, 0);

                gameObject.SetActive(true);

                Bullet bullet = gameObject.GetComponent<Bullet>();

                // Arguments: velocity (0, 0, bulletSpeed), no spin, damage scaled by level, a z
                // limit 50 units below the bot's z, and an enemy bullet that neither explodes nor
                // passes through.
                bullet.SetBullet(new Vector3(0, 0, bulletSpeed), Vector3.zero, Mathf.RoundToInt(BOT_BULLET_DAMAGE * GameController.instance.LevelHPMultiplier), transform.position.z - 50, false, false, false);
            }
        }

        if (!botAttacked && botAgressive && !moving) {
            // Melee only starts the swing animation. Damage to the player comes from the trigger
            // contact in CheckCollision.
            if (transform.position.z - PlayerController.instance.transform.position.z < PLAYER_ATTACK_DISTANCE && !canShoot) {
                anim.SetTrigger("BotAttack");

                botAttacked = true;
            }
        }
        
    }

    void FixedUpdate() {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        if (dead) {
            return;
        }

        // Slides from origin to the target lane over MOVING_TIME; for example, 0.075 s in puts the
        // bot halfway. The clamp holds it at the target once time runs out.
        if (moving) {
            movingTimer += Time.fixedDeltaTime;

            // This local hides the lane field, so the lane is read as this.position.
            Vector3 position = rig.position;

            // Only x is retargeted; y and z take the body's current values.
            Vector3 newPosition = rig.position;
            newPosition.x = this.position * MoveScale;

            position = Vector3.Lerp(origin, newPosition, Mathf.Clamp01(movingTimer / MOVING_TIME));

            if (movingTimer >= MOVING_TIME) {
                moving = false;
            }

            // MovePosition moves the body as part of the physics step.
            rig.MovePosition(position);
        }
    }
}
