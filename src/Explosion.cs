/*
 * Shows a timed blast taken from the pool. On enable it starts its particles and, when deadly,
 * damages everything on the opposing side within its radius once. It deactivates itself after
 * duration seconds, counted only while the game is playing. The owner, damage and deadly flag are
 * set by Bullet.Explode before activation.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

    [HideInInspector]
    public int damage;

    ParticleSystem particles;

    public float duration = 1;
    public float radius = 3;

    [HideInInspector]
    public bool player = true;
    [HideInInspector]
    public bool deadly = true;

    float durationTimer;

    void Awake() {
        particles = GetComponent<ParticleSystem>();
    }

	void OnEnable () {
        // The timer counts down only in the playing state, so a pause stretches the blast's life.
        durationTimer = duration;

        particles.Play();

        Explode();
    }

    void OnDisable()
    {
        particles.Stop();
    }
	
	void Update () {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        durationTimer -= Time.deltaTime;

        if(durationTimer <= 0)
        {
            gameObject.SetActive(false);
        }
	}

    void Explode()
    {
        // Non-deadly blasts are visual only.
        if (!deadly)
            return;

        int mask;

        if (player)
            mask = LayerMask.GetMask("Shootable", "Enemy");
        else
            mask = LayerMask.GetMask("Shootable", "Player");

        // Each collider found is checked for every damageable component, so one object can take
        // several kinds of hit.
        Collider[] cols = Physics.OverlapSphere(transform.position, radius, mask);

        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].transform.GetComponent<Boss>() != null)
                cols[i].transform.GetComponent<Boss>().TakeDamage(damage);

            if (cols[i].transform.GetComponent<BotEnemy>())
            {
                cols[i].transform.GetComponent<BotEnemy>().TakeDamage(damage);
            }

            if (cols[i].transform.GetComponent<Obstacle>())
            {
                cols[i].transform.GetComponent<Obstacle>().TakeDamage(damage);
            }

            if (cols[i].transform.GetComponent<Bullet>() != null) {
                cols[i].transform.GetComponent<Bullet>().Damage(damage);
            }

            if (cols[i].transform.GetComponent<PlayerController>() != null) {
                cols[i].transform.GetComponent<PlayerController>().HitObstacle(DeathAnimation.Smash);
            }
        }
    }
}
