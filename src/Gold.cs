/*
 * Handles a collectible coin whose animated visual is a child of a pooled parent. Being collected
 * or falling behind the player disables the parent. Touching a magnet makes the parent chase a
 * point just ahead of the player each frame. A static count tracks enabled coins, and single-value
 * coins feed the mission totals.
 */
using UnityEngine;

public class Gold : MonoBehaviour {

    const float ROTATION_RANGE_DIFF = 50;

    public int amount = 1;

    /// <summary>
    /// Number of coins currently enabled across all instances.
    /// </summary>
    public static int activeAmount = 0;

    public Animator anim;

    AudioSource audioSource;

    public GameObject cashSoundPrefab;

    bool followingMagnet;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        // Starts the spin at a phase taken from the parent's z, so nearby coins turn out of step.
        // For example, z = 125 gives 125 % 50 / 50 = 0.5.
        anim.Play("CoinsAnimation", -1, (transform.parent.position.z % ROTATION_RANGE_DIFF) / ROTATION_RANGE_DIFF);

        followingMagnet = false;

        EventManager.StartListening("Pause", Pause);
        EventManager.StartListening("UnPause", UnPause);

        // Only single-value coins count for missions; bot drops worth 3 are left out.
        if (amount == 1)
        {
            MissionController.instance.totalCash++;
        }

        activeAmount++;
    }

    void OnDisable()
    {
        EventManager.StopListening("Pause", Pause);
        EventManager.StopListening("UnPause", UnPause);

        activeAmount--;
    }

    void Pause()
    {
        anim.speed = 0;
    }

    void UnPause()
    {
        anim.speed = 1;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            audioSource.Play();

            PlayerController player = other.GetComponent<PlayerController>();

            player.AddGold(amount, true);

            if (amount == 1)
            {
                MissionController.instance.collectedCash++;
            }

            ObjectPooler.instance.GetPooledObject(cashSoundPrefab, transform.position, Quaternion.identity, true);

            transform.parent.gameObject.SetActive(false);
        }else if(other.tag == "Magnet")
        {
            followingMagnet = true;
        }
    }

    void Update()
    {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        // Coins more than 5 units behind the player return to the pool.
        if (PlayerController.instance.transform.position.z > transform.position.z + 5)
        {
            transform.parent.gameObject.SetActive(false);
        }

        if (followingMagnet)
        {
            // The rate grows with player speed; once the factor reaches 1, the coin lands on the
            // target at once.
            Vector3 pos = Vector3.Lerp(transform.parent.position, PlayerController.instance.transform.position + Vector3.forward, Time.deltaTime * PlayerController.instance.PlayerSpeedTotal * ROTATION_RANGE_DIFF);

            transform.parent.position = pos;
        }
    }
}
