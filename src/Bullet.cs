/*
 * Runs a pooled projectile for both the player and enemies. OnEnable resets hit points, start z
 * and lifetime, then the shooter calls SetBullet to launch it and set its owner, which fixes which
 * layers it can hit. Update retires it by lifetime, by z limit or, for enemy shots, near the
 * player, and it scales player shots by distance. On contact, CheckCollision damages bullets,
 * bosses, bots, obstacles or the player, shares the damage with an Explosion when the shot is
 * explosive, and then either keeps the bullet for one more hit or deactivates it.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    /// <summary>
    /// Cap on spin speed, applied to the rigidbody in SetBullet.
    /// </summary>
    const float MAX_ANGULAR_SPEED = 50;

    public int damage = 20;

    public bool playerBullet = true;
    public bool explosion = false;
    public GameObject explosionGameobject;

    public GameObject hitParticle;

    /// <summary>
    /// Hit points left for shots that other bullets can destroy, set from healthPoints in OnEnable.
    /// </summary>
    int currentHp;

    public int healthPoints = 10;

    public float explosionRadius = 3;

    /// <summary>
    /// The z position past which the bullet is retired, in the direction of its z speed.
    /// </summary>
    public float zLimit;

    public float lifeSpawn = 10;

    Rigidbody rig;

    /// <summary>
    /// Launch speed, kept for the z-limit test and for relaunching after a pause.
    /// </summary>
    Vector3 speed;

    public bool destroyable;

    bool pausedGravity;
    Vector3 pausedSpeed = Vector3.zero;
    Vector3 pausedAngularSpeed = Vector3.zero;

    public bool shootThrough;

    public GameObject hitSound;

    float startZ;

    float lifeSpawnTimer;

    /// <summary>
    /// Fraction of the damage handed to the explosion or kept for the second hit of a shoot-through
    /// shot.
    /// </summary>
    float damageModifier = 1;

    /// <summary>
    /// Layer bits this bullet reacts to. Player shots hit Shootable, Enemy and Bullets; enemy shots
    /// hit Shootable and Player.
    /// </summary>
    int shootableMask;

    void Awake() {
        rig = GetComponent<Rigidbody>();

        if(playerBullet)
            shootableMask = LayerMask.GetMask("Shootable", "Enemy", "Bullets");
        else
            shootableMask = LayerMask.GetMask("Shootable", "Player");
    }

    void OnEnable() {
        // For example, 10 hit points at a 1.5 multiplier gives 15.
        currentHp = Mathf.RoundToInt(healthPoints * GameController.instance.LevelHPMultiplier);

        startZ = transform.position.z;
        lifeSpawnTimer = lifeSpawn;

        // Clears motion left over from the previous pooled use before SetBullet pushes the bullet
        // again.
        rig.velocity = Vector3.zero;
        rig.angularVelocity = Vector3.zero;

        EventManager.StartListening("Pause", Pause);
        EventManager.StartListening("UnPause", UnPause);
    }

    void OnDisable() {
        EventManager.StopListening("Pause", Pause);
        EventManager.StopListening("UnPause", UnPause);
    }

    void Pause() {
        pausedSpeed = rig.velocity;
        pausedAngularSpeed = rig.angularVelocity;

        pausedGravity = rig.useGravity;
        // Gravity is switched off so the bullet hangs in place while the game is paused.
        rig.useGravity = false;

        rig.velocity = Vector3.zero;
        rig.angularVelocity = Vector3.zero;
    }

    void UnPause() {
        rig.useGravity = pausedGravity;

        // The horizontal parts come from the launch speed, so the shot gets the same push
        // SetBullet gave it; the vertical part keeps the velocity saved at pause.
        pausedSpeed.x = speed.x;
        pausedSpeed.z = speed.z;

        rig.AddForce(pausedSpeed * (0.02f / Time.fixedDeltaTime));

        rig.AddTorque(pausedAngularSpeed);
    }

    public void SetBullet(Vector3 bulletSpeed, Vector3 angularVel, int bulletDamage, float bulletZLimit, bool player, bool expl, bool through = false, float dmgMod = 1) {
        rig.maxAngularVelocity = MAX_ANGULAR_SPEED;

        speed = bulletSpeed;

        rig.velocity = Vector3.zero;

        // With the default force mode, one step adds force × fixedDeltaTime / mass of velocity.
        // This scaling therefore gives speed × 0.02 / mass whatever the physics rate, e.g. -300
        // becomes -6 per second for a mass of 1.
        rig.AddForce(speed * (0.02f / Time.fixedDeltaTime));

        rig.AddTorque(angularVel);

        damage = bulletDamage;
        zLimit = bulletZLimit;

        playerBullet = player;

        explosion = expl;

        shootThrough = through;

        damageModifier = dmgMod;

        // Recomputed because the owner can change between pooled uses.
        if(playerBullet)
            shootableMask = LayerMask.GetMask("Shootable", "Enemy", "Bullets");
        else
            shootableMask = LayerMask.GetMask("Shootable", "Player");
    }


	void Update () {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        if (playerBullet)
        {
            float travledDistance = (transform.position.z - startZ);
            

            // Player shots grow from 0.1 to 0.2 over the first 10 units and shrink back to 0.1 by
            // 20 units, so 5 and 15 units both give 0.15. Beyond 20 units the scale is left as it
            // was.
            if(travledDistance > 0 && travledDistance <= 10)
            {
                float scale = ( 1 + travledDistance / 10) / 10 ;

                transform.localScale = new Vector3(scale, scale, scale);
            }else if (travledDistance > 10 && travledDistance <= 20)
            {
                float scale = (3 - travledDistance / 10) / 10;

                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        else
        {
            // Explosive enemy shots burst without damage once within 1 unit of the player; others
            // retire 3 units behind the player.
            if (transform.position.z <= PlayerController.instance.transform.position.z + 1 && explosion)
            {
                Explode(false);

                gameObject.SetActive(false);
          
            }else if(transform.position.z <= PlayerController.instance.transform.position.z - 3)
            {
                gameObject.SetActive(false);
            }
            
        }

        lifeSpawnTimer -= Time.deltaTime;

        if(lifeSpawnTimer <= 0)
        {
            gameObject.SetActive(false);
        }

        // A shot moving up z retires at or beyond zLimit; one moving down z, or standing still,
        // retires at or below it.
        if ((transform.position.z >= zLimit && speed.z > 0) || (transform.position.z <= zLimit && speed.z <= 0)) {
            gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other) {
        CheckCollision(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        CheckCollision(collision.collider);
    }

    void CheckCollision(Collider other) {
        // Tests the collider's layer bit against the owner's mask.
        if((shootableMask & (1 << other.gameObject.layer)) > 0)
        {
            int damage = this.damage;

            Bullet bullet = other.transform.GetComponent<Bullet>();

            if (bullet != null) {

                // Only destroyable enemy bullets take bullet damage. A hit on any other bullet
                // ends the check with nothing applied.
                if (!bullet.destroyable || bullet.playerBullet) {
                    return;
                }

                bullet.Damage(damage);

                if (hitParticle != null && !explosion)
                {
                    GameObject particle = ObjectPooler.instance.GetPooledObject(hitParticle);

                    particle.transform.position = transform.position;
                    particle.transform.rotation = transform.rotation;

                    particle.SetActive(true);
                }
            }

            if (explosion) {
                // Explosive shots keep only the part not handed to the explosion. For example,
                // damage 20 with modifier 0.25 leaves 15 for the direct hit and 5 for the blast;
                // with the default of 1, the direct hit deals 0.
                damage = this.damage - Mathf.RoundToInt(this.damage * damageModifier);
            }

            Boss boss = other.transform.GetComponent<Boss>();

            if (boss != null) {

                // A boss always stops a shoot-through shot.
                shootThrough = false;

                boss.TakeDamage(damage);
            }

            BotEnemy enemy = other.transform.GetComponent<BotEnemy>();

            if (enemy)
            {
                enemy.TakeDamage(damage);
            }

            Obstacle obstacle = other.transform.GetComponent<Obstacle>();

            if (obstacle)
            {
                obstacle.TakeDamage(damage);

                if (hitParticle != null && !explosion)
                {
                    GameObject particle = ObjectPooler.instance.GetPooledObject(hitParticle);

                    particle.transform.position = transform.position;
                    particle.transform.rotation = transform.rotation;

                    particle.SetActive(true);
                }
            }

            PlayerController player = other.transform.GetComponent<PlayerController>();

            if (player != null) {

                player.HitObstacle (DeathAnimation.Smash);

                // Play Sound

                if(hitSound != null)
                    ObjectPooler.instance.GetPooledObject (hitSound, transform.position, Quaternion.identity, true);
            }
            

            if(explosion)
                Explode(true);

            // A shoot-through shot survives its first hit with reduced damage. Otherwise player
            // shots and destroyable shots are retired, while indestructible enemy shots keep
            // flying.
            if (shootThrough) {
                PrepareForSecondHit();
            } else {
                if (destroyable || playerBullet) {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public void Explode(bool deadly) {

        // Fields are set before SetActive because the explosion deals its area damage from
        // OnEnable.
        GameObject expl = ObjectPooler.instance.GetPooledObject(explosionGameobject);

        expl.transform.position = transform.position;
        expl.transform.rotation = Quaternion.identity;

        expl.GetComponent<Explosion>().damage = Mathf.RoundToInt(damage * damageModifier);
        expl.GetComponent<Explosion>().player = playerBullet;
        expl.GetComponent<Explosion>().deadly = deadly;

        expl.SetActive(true);

        PlayerController.instance.cameraShaker.StartShaking(0,0.15f,0.5f);
    }

    public void Damage(int damage) {

        // Indestructible bullets ignore damage.
        if (!destroyable)
            return;

        currentHp -= damage;

        if (currentHp <= 0) {
            gameObject.SetActive(false);
        }
    }

    private void PrepareForSecondHit()
    {
        shootThrough = false;

        // For example, 20 damage with modifier 0.5 leaves 10 for the next hit.
        this.damage = Mathf.RoundToInt(this.damage * damageModifier);
    }
}
