/*
 * Fires the current weapon from a magazine. Input latches a shot, Update enforces the cooldown
 * between shots, spawns pooled bullets set up per weapon type, and refills the magazine after an
 * uninterrupted reload time. Weapon stats come from the player data for the weapon level, and the
 * UI shows cooldown, ammo and reload progress. The machine gun keeps firing on its own through
 * autoFiring until ammo runs out or the shoot input is pressed again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerShooting : MonoBehaviour
{
    /// <summary>
    /// Multiplier on the reload time; 0.5 halves it.
    /// </summary>
    public float reloadMod = 1f;
    public float bulletSpeed = 5000f;
    /// <summary>
    /// Sideways x velocity of the two outer shotgun pellets, which share the z speed of the centre
    /// pellet.
    /// </summary>
    public int shotgunSpread = 200;
    [Range(0f,1f)]
    public float pistolSecondHitModDamage = 0.7f;
    [Range(0f, 1f)]
    public float shotgunSideDamage = 0.7f;
    [Range(0f, 1f)]
    public float explosiveModDamage = 0.7f;

    public GameObject bullet;

    /// <summary>
    /// Muzzle offset from the player's position; each shot adds up to 0.1 of random x and y.
    /// </summary>
    private Vector3 bulletPosMod = new Vector3(0, 0.5f, 0.4f);
    private Animator anim;
    private ParticleSystem particle;
    private PlayerSound playerSoud;

    private bool shooting;
    private bool autoFiring;
    private bool reloading;
    private bool shootReady = true;

    private float shootTimer;
    private int ammoLeft;
    private int ammoTotal;
    /// <summary>
    /// Seconds between shots, also the cooldown slider's maximum.
    /// </summary>
    private float shootSpeed;
    private float reloadSpeed;
    private float reloadTimer;
    private int shotDamage;

    public float MoveScale { get { return 1.5f; } }
    public bool AutoFiring { get { return autoFiring; } set { autoFiring = value; } }
    /// <summary>
    /// Weapon damage scaled by the player's damage multiplier, read at the moment of firing.
    /// </summary>
    int ShotDamage { get { return shotDamage * PlayerController.instance.PlayerDamageMultiplier; } }

    void OnEnable()
    {
        EventManager.StartListening("NewGame", NewGame);
    }

    void OnDisable()
    {
        EventManager.StopListening("NewGame", NewGame);
    }

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        playerSoud = GetComponent<PlayerSound>();
        particle = GetComponentInChildren<CharacterSlots>().weaponSlot.GetComponentInChildren<ParticleSystem>();
        SetWeapon();
        // Starts with a full magazine; SetWeapon alone never raises ammoLeft.
        ammoLeft = ammoTotal;
    }

    /// <summary>
    /// Only an idle, loaded trigger takes input, so a press stays latched until Update fires and
    /// clears it; a later false cannot cancel it.
    /// </summary>
    public void SetShootingInput(bool shoot)
    {
        if (!shooting && ammoLeft > 0)
            shooting = shoot;
    }

    /// <summary>
    /// Loads ammo, cooldown, reload and damage for the equipped weapon's level, or the maximum
    /// level when maxLvl is set, and trims current ammo to a smaller magazine without refilling it.
    /// </summary>
    public void SetWeapon(bool maxLvl = false)
    {
        int level;
        if (maxLvl)
            level = PlayerData.MAX_WEAPON_LVL;
        else level = PlayerDataHelper.instance.GetCurrentWeapon.level;

        ammoTotal = PlayerDataHelper.instance.GetWeaponTotalAmmo(level);
        shootSpeed = PlayerDataHelper.instance.GetWeaponTotalSpeed(level);
        reloadSpeed = PlayerDataHelper.instance.GetWeaponTotalReload(level);
        shotDamage = PlayerDataHelper.instance.GetWeaponTotalDamage(level);
        UIController.instance.shootSlider.maxValue = shootSpeed;
        if (ammoLeft > ammoTotal) ammoLeft = ammoTotal;
        UIController.instance.UpdateAmmo(ammoLeft, ammoTotal, false);
    }

    public void NewGame()
    {
        ammoLeft = ammoTotal;
        autoFiring = false;
        UIController.instance.UpdateAmmo(ammoLeft, ammoTotal, false);
    }

    void Update()
    {
        if (GameController.instance.gameState != GameState.STATE_PLAYING)
            return;

        // Cooldown: the slider shows progress while shootTimer climbs to shootSpeed.
        if (!shootReady)
        {
            UIController.instance.shootSlider.gameObject.SetActive(true);
            UIController.instance.shootSlider.value = shootTimer;
            shootTimer += Time.deltaTime;

            if (shootTimer >= shootSpeed)
            {
                shootReady = true;
                UIController.instance.shootSlider.gameObject.SetActive(false);
            }
        }

        // Auto-fire skips the ammo check here; it is switched off as soon as the magazine empties.
        if ((shooting && ammoLeft > 0 && shootReady) || (autoFiring && shootReady))
        {
            if (PlayerController.instance.CanShoot)
            {
                // Pressing shoot during auto-fire stops it instead of firing, and the rest of this
                // frame, including reload, is skipped.
                if ((autoFiring && shooting))
                {
                    autoFiring = false;
                    shooting = false;
                    return;
                }

                // Any shot cancels a reload in progress and resets its timer.
                reloading = false;
                reloadTimer = 0f;
                if(!GameController.instance.BossFightActive)
                    PlayerDataHelper.instance.GroupAchievSet(AchievementController.NOSHOOTING_RUN, 0);

                Vector3 bulletPos = new Vector3(Random.Range(0f, 0.1f), Random.Range(0f, 0.1f), 0);

                switch (PlayerDataHelper.instance.GetCurrentWeaponType)
                {
                    case WeaponType.WEAPON_PISTOL:
                        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.PISTOL_SHOOT, 1);

                        GameObject newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        Bullet bulletScript = newBullet.GetComponent<Bullet>();
                        // Every bullet flies along +z at bulletSpeed and gets the player's z plus
                        // 50; weapons differ only in the flags, damage and last factor passed to
                        // SetBullet.
                        bulletScript.SetBullet(new Vector3(0f, 0f, bulletSpeed), Vector3.zero, ShotDamage, transform.position.z + 50f, true, false, true, pistolSecondHitModDamage);
                        break;
                    // Shotgun: three pellets for one ammo, a full-damage centre one and two at
                    // ±shotgunSpread with damage rounded from ShotDamage * shotgunSideDamage, e.g.
                    // 10 * 0.7 = 7.
                    case WeaponType.WEAPON_SHOTGUN:
                        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.SHOTGUN_SHOOT, 1);

                        newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        bulletScript = newBullet.GetComponent<Bullet>();
                        bulletScript.SetBullet(new Vector3(0f, 0f, bulletSpeed), Vector3.zero, ShotDamage, transform.position.z + 50f, true, false, false, 1f);

                        newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        bulletScript = newBullet.GetComponent<Bullet>();
                        bulletScript.SetBullet(new Vector3(shotgunSpread, 0f, bulletSpeed), Vector3.zero, Mathf.RoundToInt(ShotDamage * shotgunSideDamage), transform.position.z + 50f, true, false, false, 1f);

                        newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        bulletScript = newBullet.GetComponent<Bullet>();
                        bulletScript.SetBullet(new Vector3(-shotgunSpread, 0f, bulletSpeed), Vector3.zero, Mathf.RoundToInt(ShotDamage * shotgunSideDamage), transform.position.z + 50f, true, false, false, 1f);
                        break;
                    case WeaponType.WEAPON_MACHINEGUN:
                        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.MACHINEGUN_SHOOT, 1);

                        newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        bulletScript = newBullet.GetComponent<Bullet>();
                        bulletScript.SetBullet(new Vector3(0f, 0f, bulletSpeed), Vector3.zero, ShotDamage, transform.position.z + 50f, true, false, false, 1f);
                        // The machine gun turns on auto-fire, so later shots need no input.
                        autoFiring = true;
                        break;
                    case WeaponType.WEAPON_EXPLOSIVE:
                        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.ROCKET_SHOOT, 1);

                        newBullet = ObjectPooler.instance.GetPooledObject(bullet);
                        newBullet.transform.position = transform.position + bulletPosMod + bulletPos;
                        newBullet.transform.rotation = Quaternion.identity;
                        newBullet.SetActive(true);

                        bulletScript = newBullet.GetComponent<Bullet>();
                        bulletScript.SetBullet(new Vector3(0f, 0f, bulletSpeed), Vector3.zero, ShotDamage, transform.position.z + 50f, true, true, false, explosiveModDamage);
                        break;
                }

                if (particle != null)
                    particle.Play();

                anim.SetTrigger("Shoot");
                playerSoud.PlayGunshot();
                // One ammo per trigger, whatever the pellet count.
                ammoLeft--;
                UIController.instance.UpdateAmmo(ammoLeft, ammoTotal, false);
                shootTimer = 0f;
                shootReady = false;
                if (ammoLeft <= 0 && autoFiring)
                    autoFiring = false;
                shooting = false;
            }
        }

        // The magazine refills only after reloadSpeed * reloadMod seconds without firing; 2 s at
        // reloadMod 0.5 takes 1 s.
        if (reloading)
        {
            reloadTimer += Time.deltaTime;
            UIController.instance.UpdateReloadSlider(reloadTimer, (reloadSpeed * reloadMod));
            if (reloadTimer >= reloadSpeed * reloadMod)
            {
                Reload();
            }
        }

        // A reload starts as soon as the cooldown is over and the magazine is not full, even after
        // a single shot.
        if (shootReady && !reloading && ammoLeft < ammoTotal)
        {
            reloading = true;
            reloadTimer = 0f;
            UIController.instance.UpdateAmmo(ammoLeft, ammoTotal, true);
        }
    }

    public void Reload()
    {
        // When already full it only ends the reload, so the reload achievement is not counted.
        if (ammoLeft == ammoTotal)
        {
            reloading = false;
            return;
        }

        // Refills the whole magazine at once, however many rounds were spent.
        PlayerDataHelper.instance.GroupAchievIncrement(AchievementController.RELOAD, 1);
        ammoLeft = ammoTotal;
        reloading = false;
        playerSoud.PlayReload();
        UIController.instance.UpdateAmmo(ammoLeft, ammoTotal, false);
    }
}
