/*
 * Drives a three-lane runner character. Update turns buffered input into jumps, slides and lane
 * changes, and ticks the gameplay timers. FixedUpdate slides the rigidbody sideways between lanes
 * and pushes it forward along z on every physics step. Lane changes share the origin, destination
 * and movingTimer fields with CancelMovement, which reverses a move in progress. A hit either
 * starts a tutorial rollback to the last checkpoint, knocks the player off the horse mount, or
 * ends the run through Die and the GameOver event. Pause, UnPause, Revive and NewGame arrive
 * through EventManager subscriptions made in OnEnable.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Upward impulse for a normal jump and downward impulse for a slide; MassiveJump uses three
    /// times this value as a direct velocity change.
    /// </summary>
    public const float JUMP_FORCE = 8;

    /// <summary>
    /// Seconds a lane change takes; FixedUpdate lerps x by movingTimer divided by this value.
    /// </summary>
    private const float MOVING_TIME_TOTAL = 0.15f;
    /// <summary>
    /// Cooldown after landing before CanJump restores canJump.
    /// </summary>
    private const float JUMP_DELAY = 0.05f;
    /// <summary>
    /// Seconds a dismounted horse stays visible, detached from the player, before DisableHorse
    /// hides it.
    /// </summary>
    private const float HORSE_DISABLE_DELAY = 5f;
    /// <summary>
    /// Seconds a slide lasts before Stand clears down.
    /// </summary>
    private const float STAND_DELAY = 0.6f;
    private const float STARS_DISABLE_DELAY = 2f;

    /// <summary>
    /// Seconds the tutorial rollback takes to reach its target.
    /// </summary>
    private const float ROLL_BACK_TIME = 1.2f;

    public GameObject mount;
    public GameObject coins;
    public GameObject bull;
    public GameObject bullDustParticle;

	private ParticleSystem bullDust;
    private GameObject starsParticle;
    private PlayerSound playerSound;

    private Rigidbody rig;
    private Animator anim;
    private Animator horseAnim;

    private GameObject horse;

    /// <summary>
    /// Current lane, -1, 0 or 1, with x = position * MoveScale, so the lanes sit at -1.5, 0 and
    /// 1.5.
    /// </summary>
    private int position;

    private Vector3 speed;
    private Vector3 pauseVelocity = Vector3.zero;

    private float movingTimer;

    private Vector3 origin;
    private Vector3 destination;

    private bool canJump = true;

    /// <summary>
    /// Seconds spent unmounted before an automatic remount; starts at 30 and is replaced on each
    /// UnMount by the vehicle's respawn value.
    /// </summary>
    private float mountTime = 30f;
    public bool mounted;
    private bool massiveJump;

    private float mountTimer;
    private bool jumped;
    private bool down;
    private bool recentlyHit;
    /// <summary>
    /// Length in seconds of the recently-hit window, counted down by unhitTimer in Update.
    /// </summary>
    private int unhitTime = 15;
    private int oldPosition;
    private bool moving;
    /// <summary>
    /// Death type of the last counted hit; Revive and NewGame make the player jump right away when
    /// it was a fall.
    /// </summary>
    private DeathAnimation lastHitObstacle;

    /// <summary>
    /// horizontal and mounting are one-frame requests cleared at the end of Update, while vertical
    /// stays set until a jump or slide consumes it or EnableBull(false) clears it.
    /// </summary>
    private int horizontal;
    private int vertical;
    private bool mounting;

    [HideInInspector]
    public bool rollingBack;
    private float rollbackTimer;

    private float canJumpTimer;
    private bool canJumpTimerActive;
    private float unhitTimer;
    private float disableHorseTimer;
    private bool disableHorseTimerActive;
    private float standTimer;
    private float disableStarsTimer;

    /// <summary>
    /// Physics steps left during which Land ignores ground contact; Jump sets it to 2 and
    /// FixedUpdate counts it down, so contacts in the first two steps after a jump are not taken as
    /// a landing.
    /// </summary>
    private int justJumped;

    public float MoveScale { get { return 1.5f; } }
    public float PlayerPositionX { get { return position * MoveScale; } }
    public float PlayerPosition { get { return position; } }
    public bool Moving { get { return moving; } }

    void Awake()
    {
        playerSound = GetComponent<PlayerSound>();

        rig = GetComponent<Rigidbody>();
        speed = Vector3.zero;

        anim = GetComponentInChildren<Animator>();

        // Spawns the selected mount as a child of the player; in this class it is only toggled
        // active and reparented, never destroyed.
        horse = Instantiate(
            PlayerDataHelper.instance.GetMountPrefab(PlayerDataHelper.instance.GetCurrentVehicleId), 
            transform.position, 
            transform.rotation);
		horse.transform.SetParent (transform);

        anim.SetFloat ("WeaponID", PlayerDataHelper.instance.GetCurrentWeaponId);

        try
        {
            // The stars effect is the parent object of the first ParticleSystem found under the
            // player, and Hit toggles that whole object.
            starsParticle = GetComponentInChildren<ParticleSystem>().transform.parent.gameObject;
        }
        catch
        {
            Debug.LogError("No ParticleSystem on Player object!");
        }
    }

    void OnEnable()
    {
        EventManager.StartListening("Pause", Pause);
        EventManager.StartListening("UnPause", UnPause);
        EventManager.StartListening("Revive", Revive);
        EventManager.StartListening("NewGame", NewGame);
    }

    void OnDisable()
    {
        EventManager.StopListening("Pause", Pause);
        EventManager.StopListening("UnPause", UnPause);
        EventManager.StopListening("Revive", Revive);
        EventManager.StopListening("NewGame", NewGame);
    }

    /// <summary>
    /// Saves the current velocity and freezes the body by disabling gravity and zeroing velocity;
    /// UnPause restores both.
    /// </summary>
    void Pause()
    {
        anim.speed = 0f;
        if (mounted)
            horseAnim.speed = 0f;

        rig.useGravity = false;
        pauseVelocity = rig.velocity;
        rig.velocity = Vector3.zero;
    }

    /// <summary>
    /// Animator speeds are not restored here; FixedUpdate sets them from the run speed on each step
    /// while the game state is playing.
    /// </summary>
    void UnPause()
    {
        rig.useGravity = true;
        rig.velocity = pauseVelocity;
    }

	/// <summary>
	/// Switches the bull ride on or off. The dust effect is created on the first call only, 0.7
	/// above the player, and stopped; startGame suppresses its burst when NewGame hides the bull.
	/// </summary>
	public void EnableBull(bool enable, bool startGame = false)
	{
		if (!bullDust) 
		{
			GameObject bullDustObject = Instantiate (bullDustParticle, transform.position + Vector3.up * 0.7f, transform.rotation);
			bullDustObject.transform.SetParent (transform);
			bullDust = bullDustObject.GetComponent<ParticleSystem>();
			bullDust.Stop ();
		}

        bull.SetActive(enable);

        if (!startGame)
            bullDust.Play();
        anim.SetBool("Bull", enable);

        // Riding the bull hides the horse, points horseAnim at the bull's animator and blocks
        // jumping until the bull is turned off.
        if (enable)
		{
			if (!mounted)
                anim.SetBool("Mount", true);
			horse.SetActive(false);

            horseAnim = bull.GetComponent<Animator>();
            anim.Play("BullRide", -1, 0f);
            horseAnim.Play("MountRun", -1, 0f);

            canJump = false;

            playerSound.PlayAppearSound(PlayerMountState.BULL);
            playerSound.PlayRunSound(PlayerMountState.BULL);
        }
        else
        {
            // Clearing vertical drops any jump or slide request buffered during the ride.
            canJump = true;
			vertical = 0;

			// horseAnim goes back to the horse only if still mounted; otherwise the rider's mount
			// pose is cleared.
			if (mounted)
			{
				horse.SetActive(true);

                horseAnim = horse.GetComponent<Animator>();

                playerSound.PlayRunSound(PlayerMountState.HORSE);
            }
			else
			{
                anim.SetBool("Mount", false);

                playerSound.PlayRunSound(PlayerMountState.UNMOUNTED);
            }
		}
    }

    /// <summary>
    /// Ends an airborne state and starts the JUMP_DELAY cooldown that Update turns into CanJump;
    /// does nothing while justJumped is above zero.
    /// </summary>
    public void Land()
    {
        if (justJumped > 0)
            return;

        CameraFollow.instance.followingY = false;
        jumped = false;
        massiveJump = false;
        canJump = false;
        canJumpTimer = JUMP_DELAY;
        canJumpTimerActive = true;
    }

    /// <summary>
    /// Leaves jumping blocked while the bull is active; EnableBull(false) restores it then.
    /// </summary>
    void CanJump()
    {
        if (!bull.activeInHierarchy)
            canJump = true;
        canJumpTimerActive = false;
    }

    public void Stand()
    {
        down = false;
    }

    /// <summary>
    /// During this window HitObstacle sends any contact straight to Hit, even in the middle of a
    /// lane change.
    /// </summary>
    private void RecentlyHit()
    {
        recentlyHit = true;
        unhitTimer = unhitTime;
    }

    void RecentlyUnHit()
    {
        recentlyHit = false;
    }

    /// <summary>
    /// Reattaches the horse at the player's position, cancels a pending DisableHorse and sends -1,
    /// 0 to the UI mount timer.
    /// </summary>
    public void Mount()
    {
        disableHorseTimerActive = false;

        UIController.instance.SetMountTimer(-1, 0);
        horse.transform.SetParent(transform);
        horse.transform.position = transform.position;
        horse.SetActive(true);
        horseAnim = horse.GetComponent<Animator>();

        anim.SetBool("Mount", true);
        anim.Play("Mount",-1, 0f);
        horseAnim.Play("Mount", -1, 0f);

        mounted = true;
        playerSound.PlayAppearSound(PlayerMountState.HORSE);
        playerSound.PlayRunSound(PlayerMountState.HORSE);
    }

    /// <summary>
    /// The horse plays its death animation and is detached, so it stays behind while the player
    /// runs on, and it is hidden after HORSE_DISABLE_DELAY. The remount countdown restarts from the
    /// vehicle's respawn time, and the player gets 2 seconds of temporary invincibility.
    /// </summary>
    void UnMount()
    {
        anim.SetBool("Mount", false);
        horseAnim.SetTrigger("Dead");
        disableHorseTimer = HORSE_DISABLE_DELAY;
        disableHorseTimerActive = true;
        horse.transform.SetParent(null);

        mounted = false;
        mountTime = PlayerDataHelper.instance.GetVehicleRespawn(PlayerDataHelper.instance.GetCurrentVehicleId, 0);
        mountTimer = 0;
        PlayerController.instance.TempInvincibleOn(2f);

        playerSound.PlayRunSound(PlayerMountState.UNMOUNTED);
    }

    private void DisableHorse()
    {
        horse.SetActive(false);
        disableHorseTimerActive = false;
    }

    /// <summary>
    /// Only a nonzero vertical overwrites the stored one, so a jump or slide request survives
    /// frames with no vertical input until Update can act on it.
    /// </summary>
    public void SetMovementInput(int hor, int vert, bool mountingInput)
    {
        horizontal = hor;

        if (vert != 0)
        	vertical = vert;

        mounting = mountingInput;
    }

    /// <summary>
    /// Applies one upward impulse per airborne period; jumped blocks repeats until Land clears it.
    /// cameraFollow makes the camera track height, which Land switches off again.
    /// </summary>
    public void Jump(bool cameraFollow)
    {
        if (!jumped)
        {
            rig.AddForce(Vector3.up * JUMP_FORCE, ForceMode.Impulse);
            justJumped = 2;
            PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.SIMPLE_JUMP, 1);

            down = false;

            jumped = true;

            // Random.Range with int arguments excludes the maximum, so JumpAnim is 0, 1 or 2.
            anim.SetFloat("JumpAnim", Random.Range(0, 3));
            anim.SetTrigger("Jump");

            if (mounted)
                horseAnim.SetTrigger("Jump");

            if (cameraFollow)
                CameraFollow.instance.followingY = true;

            if (mounted)
                playerSound.PlayJumpSound(PlayerMountState.HORSE);
            else
                playerSound.PlayJumpSound(PlayerMountState.UNMOUNTED);
        }
    }

    /// <summary>
    /// Launches three times harder than Jump and ignores jumped and canJump. Velocity is zeroed
    /// first so the result does not depend on the current fall speed, and massiveJump blocks normal
    /// jumps and slides until landing.
    /// </summary>
    public void MassiveJump()
    {
        anim.SetTrigger("Jump");
        if (mounted)
            horseAnim.SetTrigger("Jump");

        rig.velocity = Vector3.zero;
        rig.AddForce(Vector3.up * JUMP_FORCE * 3, ForceMode.VelocityChange);
        CameraFollow.instance.followingY = true;
        massiveJump = true;

        Vector3 origin = transform.position;
        origin.x = PlayerPositionX;
        // Builds the launch velocity for the coin arc: the upward change plus forward motion, with
        // PlayerSpeed divided by the fixed timestep turning the per-step forward advance into
        // units per second.
        Vector3 velocity = rig.velocity + Vector3.up * JUMP_FORCE * 3 + new Vector3(0f, 0f, GameController.instance.PlayerSpeed * (1f / Time.fixedDeltaTime));
        ObjectPooler.instance.DrawTrajectory(coins, origin, velocity, 0.1f, 0.8f, false);

        if (mounted)
            playerSound.PlayJumpSound(PlayerMountState.HORSE);
        else
            playerSound.PlayJumpSound(PlayerMountState.UNMOUNTED);
    }

    /// <summary>
    /// Only contact with the Ground layer ends a jump or massive jump.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        int layer = LayerMask.NameToLayer("Ground");

        if (collision.gameObject.layer == layer)
        {
            if(jumped || massiveJump)
                Land();
        }
    }

    void Update()
    {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        // A buffered jump waits until the player is grounded and the landing cooldown has passed.
        if (vertical == 1 && !jumped && !massiveJump && canJump)
        {
            Jump(false);
            vertical = 0;
        }

        // Slide: pushes the body down, also in mid-air, and keeps down set for STAND_DELAY.
        if (vertical == -1 && !down && !massiveJump)
        {
            down = true;
            rig.AddForce(Vector3.down * JUMP_FORCE, ForceMode.Impulse);
            standTimer = STAND_DELAY;

            // SlideAnim is 0 or 1, since the int maximum is excluded.
            anim.SetFloat("SlideAnim", Random.Range(0, 2));
            anim.SetTrigger("Down");

            if (mounted && !bull.activeInHierarchy)
                horseAnim.SetTrigger("Down");
            
            vertical = 0;

            if (mounted)
                playerSound.PlayDownSound(PlayerMountState.HORSE);
            else
                playerSound.PlayDownSound(PlayerMountState.UNMOUNTED);
        }

        // Left step: records where the move starts, decrements the lane and aims x at the new
        // lane; FixedUpdate carries out the motion.
        if (horizontal == -1 && position != -1)
        {
            origin = rig.position;
            destination = origin;
            oldPosition = position;
            position--;
            destination.x = position * MoveScale;
            movingTimer = 0f;
            moving = true;

            anim.SetTrigger("Left");
            if (mounted || bull.activeInHierarchy)
                horseAnim.SetTrigger("Left");
        }
        else if(horizontal == -1 && position == -1)
        {
            // Pushing toward the wall from the outer lane nudges the body 0.5 outward. movingTimer
            // starts far beyond MOVING_TIME_TOTAL (0.15 * 20 = 3), so the next FixedUpdate lerp
            // clamps to 1, puts the body back at destination and ends the move.
            anim.SetTrigger("HitLeft");
            if (mounted)
                horseAnim.SetTrigger("HitLeft");
            
            destination = rig.position;
            origin = rig.position;
            origin.x -= 0.5f;
            rig.position = origin;
            movingTimer = MOVING_TIME_TOTAL * 20;
            moving = true;
        }

        if (horizontal == 1 && position != 1)
        {
            origin = rig.position;
            destination = origin;
            oldPosition = position;
            position++;
            destination.x = position * MoveScale;
            movingTimer = 0f;
            moving = true;

            anim.SetTrigger("Right");
            if (mounted || bull.activeInHierarchy)
                horseAnim.SetTrigger("Right");
        }
        else if (horizontal == 1 && position == 1)
        {
            // Mirror of the left wall bump.
            anim.SetTrigger("HitRight");
            if (mounted)
                horseAnim.SetTrigger("HitRight");
            destination = rig.position;
            origin = rig.position;
            origin.x += 0.5f;
            rig.position = origin;
            movingTimer = MOVING_TIME_TOTAL * 20;
            moving = true;
        }

        if (mounting && !mounted)
            Mount();

        horizontal = 0;
        mounting = false;

        if (canJumpTimerActive)
        {
            canJumpTimer -= Time.deltaTime;
            if (canJumpTimer <= 0f)
                CanJump();
        }

        if (recentlyHit)
        {
            unhitTimer -= Time.deltaTime;
            if (unhitTimer <= 0f)
                RecentlyUnHit();
        }

        if (disableHorseTimerActive)
        {
            disableHorseTimer -= Time.deltaTime;
            if (disableHorseTimer <= 0f)
                DisableHorse();
        }

        if (down)
        {
            standTimer -= Time.deltaTime;
            if(standTimer <= 0f)
                Stand();
        }

        if (starsParticle.activeInHierarchy)
        {
            disableStarsTimer -= Time.deltaTime;
            if (disableStarsTimer <= 0f)
                DisableStars();
        }

        // While unmounted the countdown keeps running during invincibility, but the remount waits
        // until invincibility ends; the UI bar is not updated while the bull is on.
        if(!mounted)
        {
            if(!PlayerController.instance.BullON)
            	UIController.instance.SetMountTimer(mountTimer, mountTime);
            mountTimer += Time.deltaTime;
            if (mountTimer > mountTime && !PlayerController.instance.Invincible)
                Mount();
        }
    }

    void FixedUpdate()
    {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        if (justJumped > 0)
            justJumped--;

        Vector3 newPos = rig.position;

        if (!rollingBack)
        {
            if (moving)
            {
                movingTimer += Time.fixedDeltaTime;
                // Syncing y and z to the current body keeps the lerp from touching height or
                // forward progress, so only x moves between lanes.
                origin.z = rig.position.z;
                origin.y = rig.position.y;
                destination.z = rig.position.z;
                destination.y = rig.position.y;

                newPos = Vector3.Lerp(origin, destination, Mathf.Clamp01(movingTimer / MOVING_TIME_TOTAL));
                if (movingTimer >= MOVING_TIME_TOTAL)
                {
                    moving = false;
                }
            }
            else
            {
                // Outside a lane change x is pinned to the lane centre on every step.
                newPos.x = PlayerPositionX;
            }

            speed.z = GameController.instance.PlayerSpeed;

            // Forward advance per step is PlayerSpeed * speedMod scaled by fixedDeltaTime / 0.02,
            // so the speed per second matches a 50 Hz step at any timestep; at a 0.01 step each
            // step moves half as far.
            newPos = newPos + (speed * PlayerController.instance.speedMod * (Time.fixedDeltaTime / 0.02f));

            // Run distance is counted only after the tutorial and outside boss fights.
            if (PlayerDataHelper.instance.TutorialDone && !GameController.instance.BossFightActive)
                GameController.instance.AddDistance(speed.z * PlayerController.instance.speedMod * (Time.fixedDeltaTime / 0.02f));

            rig.MovePosition(newPos);

            anim.speed = 1f + speed.z;
            if (mounted)
                horseAnim.speed = 1f + speed.z;
        }
        else
        {
            // Rollback: each step lerps from the current position toward 2 units behind the
            // tutorial checkpoint, keeping height. The fraction grows to 1 at ROLL_BACK_TIME, so
            // the body eases in and ends exactly on target.
            Vector3 destPos = TutorialController.instance.lastCheckpint + Vector3.back * 2;
            destPos.y = rig.position.y;

            rollbackTimer += Time.fixedDeltaTime;

            newPos = Vector3.Lerp(newPos, destPos, Mathf.Clamp01(rollbackTimer / ROLL_BACK_TIME));
            rig.MovePosition(newPos);

            if (rollbackTimer >= ROLL_BACK_TIME)
            {
                rollingBack = false;
                // The lane is recovered from x; for example x = 1.4 gives round(0.93) = 1.
                position = Mathf.RoundToInt(newPos.x / MoveScale);
            }
        }
    }

    /// <summary>
    /// Returns true if the obstacle hits. A jump obstacle needs jumped, a dodge obstacle needs
    /// down, and one flagged as both is cleared by either; a not-jumping obstacle hits any jumped
    /// player, and with no flag set it always hits. Example: jump and dodge both true, down set and
    /// jumped false gives false.
    /// </summary>
    public bool CheckObstacleHit(bool jumpingObstacle, bool dodgingObstacle, bool notJumpingObstacle)
    {
        if ((jumpingObstacle && !jumped && (!dodgingObstacle || !down))
            || (dodgingObstacle && !down && (!jumpingObstacle || !jumped)) 
            || (!jumpingObstacle && !dodgingObstacle && !notJumpingObstacle) 
            || (notJumpingObstacle && jumped))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A contact reported during a lane change is handled specially once per recently-hit window.
    /// If the lane being left has no obstacle the move is reversed; otherwise it counts as a hit
    /// only when the target lane holds the obstacle, and if neither applies only the window starts.
    /// Example: going from 0 to -1 with an obstacle only on the left, center is false, so
    /// CancelMovement sends the player back to lane 0.
    /// </summary>
    public void HitObstacle(ObstaclePosition obstaclePosition, DeathAnimation deathAnimation, ObstacleType obstacleType)
    {
        if (moving && !recentlyHit)
        {
            RecentlyHit();
            if ((position == -1 && oldPosition == 0 && !obstaclePosition.center) ||
                (position == 0 && oldPosition == -1 && !obstaclePosition.left) ||
                (position == 0 && oldPosition == 1 && !obstaclePosition.right) ||
                (position == 1 && oldPosition == 0 && !obstaclePosition.center)
            )
            {
                CancelMovement();
            }
            else if (position == -1 && obstaclePosition.left)
            {
                Hit(deathAnimation, obstacleType);
            }
            else if (position == 0 && obstaclePosition.center)
            {
                Hit(deathAnimation, obstacleType);
            }
            else if (position == 1 && obstaclePosition.right)
            {
                Hit(deathAnimation, obstacleType);
            }
        }
        else
        {
            Hit(deathAnimation, obstacleType);
        }
    }

    /// <summary>
    /// Resets the run: bull off without dust, rotation frozen, player at the world origin in the
    /// centre lane, and the horse mounted, so each run starts mounted.
    /// </summary>
    public void NewGame()
    {
        if(starsParticle)
            starsParticle.SetActive(false);
		EnableBull (false, true);
        vertical = 0;
        horizontal = 0;
        recentlyHit = false;
        rig.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        transform.rotation = Quaternion.identity;
        transform.position = Vector3.zero;
        jumped = false;
        massiveJump = false;
        canJump = true;
        down = false;
        position = 0;
        oldPosition = 0;
        moving = false;
        PlayerController.instance.alive = true;


        Mount();
        anim.SetBool("Dead", false);

        if (lastHitObstacle == DeathAnimation.Fall)
            Jump(false);
    }

    void DisableStars()
    {
        if(starsParticle)
            starsParticle.SetActive(false);
    }

	/// <summary>
	/// In the tutorial, or while a rollback is already running, a hit only starts the rollback and
	/// counts nothing. Otherwise the hit is recorded, non-fall hits show the stars for
	/// STARS_DISABLE_DELAY, and a mounted player loses the horse instead of dying.
	/// </summary>
	public void Hit(DeathAnimation deathAnimation, ObstacleType obstacleType)
	{
        if (!PlayerDataHelper.instance.TutorialDone || rollingBack)
        {
            if(!rollingBack)
            {
                rollingBack = true;
                rollbackTimer = 0f;
            }
            return;
        }

		lastHitObstacle = deathAnimation;
        AffectAchievements(obstacleType);

        if (deathAnimation != DeathAnimation.Fall)
        {
            if(starsParticle)
                starsParticle.SetActive(true);
            disableStarsTimer = STARS_DISABLE_DELAY;
        }

        anim.SetTrigger("Hit");

        if (mounted)
        {
			UnMount ();
            playerSound.PlayHitSound(PlayerMountState.HORSE);
        }
        else
        {
            Die(deathAnimation);
            playerSound.PlayHitSound(PlayerMountState.UNMOUNTED);
        }
    }

    /// <summary>
    /// Every counted hit adds to the per-run and total hit counters; a bot hit counts as a kill
    /// only when unmounted, the case in which Hit calls Die.
    /// </summary>
    void AffectAchievements(ObstacleType obsType)
    {
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.ONERUNHIT_OBSTACLE, 1);
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.TOTALHIT_OBSTACLE, 1);

        if (obsType == ObstacleType.Cactus)
        {
            PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.HIT_CACTUS, 1);
        }

        if (obsType == ObstacleType.Hole)
        {
            PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.FALL_INTO_HOLE, 1);
        }

        if (obsType == ObstacleType.Bot && !mounted)
        {
            PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.KILLED_BY_BOT, 1);
        }
    }

    /// <summary>
    /// Stops the run sound and forward speed, saves player data, submits the distance score when
    /// the Google Play helper exists, then raises GameOver for other listeners.
    /// </summary>
    void Die(DeathAnimation deathAnimation)
    {
        playerSound.PlayRunSound(PlayerMountState.NONE);
        PlayerController.instance.alive = false;
        anim.SetBool("Dead", true);
        // DeathAnim carries the enum's integer value.
        anim.SetFloat("DeathAnim", (int)deathAnimation);
        speed.z = 0f;
        GameController.instance.StorePlayerData();

        if(GooglePlayScr.Instance != null)
            GooglePlayScr.Instance.SubmitDistanceScore();
        else
            Debug.LogWarning("GPLAY INSTANCE NULL!");

        EventManager.TriggerEvent("GameOver");
    }

    /// <summary>
    /// Brings the player back unmounted, with jumping allowed again.
    /// </summary>
    void Revive()
    {
        if (starsParticle)
            starsParticle.SetActive(false);
        
        playerSound.PlayRunSound(PlayerMountState.UNMOUNTED);

        PlayerController.instance.alive = true;
        canJump = true;
        anim.SetBool("Dead", false);

        if (lastHitObstacle == DeathAnimation.Fall)
            Jump(false);
    }

    /// <summary>
    /// Reverses a lane change in progress. Swapping the ends and setting movingTimer to
    /// MOVING_TIME_TOTAL minus the elapsed time keeps the body in place: 0.05 s into a 0.15 s move
    /// it is a third of the way, and the reversed lerp starts at 0.10 / 0.15, two thirds from the
    /// abandoned lane, the same spot.
    /// </summary>
    void CancelMovement()
    {
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.SIDE_BUMP, 1);
        // A leftward move leaves oldPosition above position and bumps with HitRight.
        if (oldPosition > position)
            anim.SetTrigger("HitRight");
        else
            anim.SetTrigger("HitLeft");
        
        position = oldPosition;
        origin.x = destination.x;
        destination.x = position * MoveScale;
        movingTimer = MOVING_TIME_TOTAL - movingTimer;
    }
}
