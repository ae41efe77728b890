/*
 * Runs the player's state during a run as a singleton. Awake builds the chosen skin with its hat
 * and weapon. Update only ticks while the game is playing: it sends changed distance, gold and
 * crystal totals to the UI, counts down the horseshoe cooldown and short invincibility, and ends
 * each timed bonus whose timer runs out. SetBonus starts a bonus by setting its flag, timer and
 * effect, and the NewGame event undoes every active bonus at once. AddKill fills the bull meter
 * and ActivateBull spends it through the SpeedUp bonus, while other components read damage, speed,
 * invincibility and shooting permission through the properties.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour {
	/// <summary>
	/// Number of kills that fills the bull meter; AddKill also caps the count at this value.
	/// </summary>
	private const int BULL_KILL_NEEDED = 20;
	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static PlayerController instance = null;

    public float speedMod = 1f;
    /// <summary>
    /// Gold earned this run, kept as a float and truncated when added to the saved total for
    /// display.
    /// </summary>
    public float gold;
    public int crystals;
	

    
	public bool alive = true;

	public GameObject magnetGO;

	public GameObject invincibleUI;
	public GameObject horseSlider;

	private bool invincible;
	private bool doubleGold;
	private bool magnet;
	private bool fastReload;
	private bool doubleDamage;
	private bool weaponBoost;

	private float invincibleTimer;
	private float doubleGoldTimer;
	private float magnetTimer;
	private float fastReloadTimer;
	private float doubleDamageTimer;
	private float weaponBoostTimer;

	private GameObject doubleGoldUI;
	private GameObject magnetUI;
	private GameObject fastReloadUI;
    private GameObject doubleDamageUI;
	private GameObject weaponBoostUI;

	/// <summary>
	/// Short invincibility, separate from bull mode and shown through the renderer's _God material
	/// float; it is used after a revive, when mounting and when the bull ends.
	/// </summary>
	private bool tempInvincible;
	private float tempInvincibleTimer;

	/// <summary>
	/// Doubled once when its bonus starts and halved when it ends, so a repeat pickup only
	/// refreshes the timer.
	/// </summary>
	private int damageMultiplier = 1;
	private int goldMultiplier = 1;


	/// <summary>
	/// Last values sent to the UI, so Update only calls the UI setters when a total changes.
	/// </summary>
	private int currentDistance;
	private int currentGold;
	private int currentCrystals;

	/// <summary>
	/// The first skinned mesh that isn't part of the hat; its first material carries the _God flag.
	/// </summary>
	private SkinnedMeshRenderer playerRenderer;

	private PlayerMovement playerMovement;
	private PlayerShooting playerShooting;
	[HideInInspector]public CameraFollow cameraShaker;

    // Bull ability controling
    public Button bullButton;
    public Image bullFillImage;
    private int bullKillCount;
    public Button horseshoeButton;
    public Image horseshoeFillImage;
    private float horseshoeTimer;

	public bool RollingBack{
		get{ 
			return playerMovement.rollingBack;
		}
	}

	public float PlayerPositionX{
		get{ 
			return playerMovement.PlayerPositionX;
		}
	}

	/// <summary>
	/// Rounded to the nearest whole number from the movement component's value.
	/// </summary>
	public int PlayerPosition{
		get{
			return Mathf.RoundToInt (playerMovement.PlayerPosition);
		}
	}

	/// <summary>
	/// Game speed times speedMod, which SetBonus raises to 2 during bull mode.
	/// </summary>
	public float PlayerSpeedTotal{
		get{ 
			return GameController.instance.PlayerSpeed*speedMod;
		}
	}

	public int PlayerDamageMultiplier{
		get{
			return damageMultiplier;
		}
	}

	public bool Moving{
		get{ 
			return playerMovement.Moving;
		}
	}

	/// <summary>
	/// True during bull mode or short invincibility; HitObstacle ignores hits while it holds.
	/// </summary>
	public bool Invincible{
		get { 
			return invincible || tempInvincible;
		}
	}

	public bool BullON{
		get { 
			return invincible;
		}
	}

	/// <summary>
	/// Shooting is blocked during bull mode and outside the playing state.
	/// </summary>
	public bool CanShoot{ 
		get{ 
			return !invincible && GameController.instance.gameState == GameState.STATE_PLAYING;
		}
	}

	/// <summary>
	/// Paired with OnDisable so a disabled player gets no Revive or NewGame events.
	/// </summary>
	void OnEnable(){
		EventManager.StartListening("Revive", Revive);
		EventManager.StartListening ("NewGame", NewGame);
	}

	void OnDisable(){
		EventManager.StopListening("Revive", Revive);
		EventManager.StopListening ("NewGame", NewGame);
	}


    /// <summary>
    /// Add kill when player collide with animals
    /// </summary>
    public void AddKill(int count)
    {
        // Kills made while the bull is running don't count toward the next one.
        if (invincible)
        {
            return;
        }

        bullKillCount += count;
        // The fill image drains as kills add up: 5 of 20 kills gives 1 - 0.25 = 0.75, and the
        // clamp holds it at 0 once the goal is reached or passed.
        bullFillImage.fillAmount = 1 - Mathf.Clamp((float)bullKillCount / BULL_KILL_NEEDED, 0, 1);
        if (bullKillCount >= BULL_KILL_NEEDED)
        {
            // Capping keeps the count at the goal however many kills arrive before the button is
            // pressed.
            bullKillCount = BULL_KILL_NEEDED;
            bullButton.interactable = true;
            bullButton.GetComponent<UIPulsate>().enabled = true;
        }
    }

    /// <summary>
    /// Activate bull from button
    /// </summary>
    public void ActivateBull()
    {
        // Bull mode is the SpeedUp bonus, so its duration comes from PlayerDataHelper; the meter
        // then returns to empty progress, shown as a full fill image.
        SetBonus(BonusItemType.SpeedUp);
        bullKillCount = 0;
        bullFillImage.fillAmount = 1;
        bullButton.interactable = false;
        bullButton.GetComponent<UIPulsate>().enabled = false;
    }


    public void ActivateHorseshoe()
    {
        // Mounting is refused while already mounted or while the bull model is shown.
        if(playerMovement.mounted || playerMovement.bull.activeInHierarchy)
        {
            return;
        }
        playerMovement.Mount();
        // Starts the cooldown that Update counts down before the button is usable again; one
        // second of short invincibility covers the mount.
        horseshoeTimer = PlayerDataHelper.instance.HorseShoeTime;
        horseshoeButton.interactable = false;
        horseshoeFillImage.fillAmount = 1;
        TempInvincibleOn(1);
    }
    
	void Awake(){
		if (instance == null) {
			instance = this;
		} else {
			Destroy (this.gameObject);
		}
		cameraShaker = Camera.main.GetComponent<CameraFollow> ();
		// The skin prefab comes from saved player data and becomes a child of this object; the hat
		// and weapon are placed at the skin's slot transforms.
		GameObject player = Instantiate (PlayerDataHelper.instance.GetCurrentPlayerSkinPrefab());
		player.transform.SetParent (this.transform);
		Transform wslot = player.GetComponent<CharacterSlots>().weaponSlot;
		Transform hslot = player.GetComponent<CharacterSlots>().hatSlot;
		// A hat id can resolve to no prefab, and then no hat is spawned.
		GameObject hatPrefab = PlayerDataHelper.instance.GetHatPrefab(PlayerDataHelper.instance.CheckIfHatRandom(PlayerDataHelper.instance.GetCurrentHatId));
		if (hatPrefab != null) {
			GameObject hat = Instantiate (hatPrefab, hslot.position, hslot.rotation);
			hat.transform.SetParent (hslot);
		}
		GameObject weapon = Instantiate (PlayerDataHelper.instance.GetWeaponPrefab(PlayerDataHelper.instance.GetCurrentWeaponId),wslot.position, wslot.rotation);
		weapon.transform.SetParent (wslot);
		playerMovement = GetComponent<PlayerMovement> ();
		playerShooting = GetComponent<PlayerShooting> ();

		SkinnedMeshRenderer[] r = GetComponentsInChildren<SkinnedMeshRenderer> ();
		for (int i = 0; i < r.Length; i++) {
			// Renderers whose grandparent is the hat slot belong to the hat, so the loop takes the
			// first one that isn't.
			if (r [i].transform.parent.parent != hslot) {
				playerRenderer = r [i];
				break;
			}
		}

		// Both totals are still zero here; Update sends the real sums once play starts.
		UIController.instance.SetGold (currentGold);
		UIController.instance.SetCrystals (currentCrystals);
	}

	void Update(){
		// Nothing ticks outside the playing state, so bonus timers and the cooldown pause then.
		if (GameController.instance.gameState != GameState.STATE_PLAYING) {
			return;
		}

		if(currentDistance != (int)GameController.instance.Distance){
			currentDistance = (int)GameController.instance.Distance;
			UIController.instance.SetDistance (currentDistance);
		}

		// Shown gold is the saved total plus this run's gold, truncated.
		if(currentGold != PlayerDataHelper.instance.Gold + (int)gold){
			currentGold = PlayerDataHelper.instance.Gold + (int)gold;
			UIController.instance.SetGold (currentGold);
		}
		if(currentCrystals != PlayerDataHelper.instance.Crystals + crystals){
			currentCrystals = PlayerDataHelper.instance.Crystals + crystals;
			UIController.instance.SetCrystals (currentCrystals);
		}

        // Check for horseshoe status
        if (!horseshoeButton.interactable)
        {
            // The cooldown only runs while the button is disabled, and the fill shows the time
            // left: with HorseShoeTime 10, after 4 seconds it is 0.6. NewGame leaves the timer at
            // 0 with the button off, so the first playing frame takes it below zero and enables
            // the button.
            horseshoeTimer -= Time.deltaTime;
            horseshoeFillImage.fillAmount = Mathf.Clamp(horseshoeTimer / PlayerDataHelper.instance.HorseShoeTime, 0, 1);
            if (horseshoeTimer <= 0)
            {
                horseshoeTimer = 0;
                horseshoeButton.interactable = true;
            }
        }

		if(tempInvincible){
			
			tempInvincibleTimer -= Time.deltaTime;

			if(tempInvincibleTimer <= 0){
				TempInvincibleOff ();
			}

		}

		if(invincible){
			
			invincibleTimer -= Time.deltaTime;
			
			// Bull mode ends on timeout or as soon as a boss fight starts. The longer short
			// invincibility set at its start is replaced by a 2-second grace period, the bull
			// model is hidden and speed returns to normal.
			if(invincibleTimer <= 0 || GameController.instance.BossFightActive){
				TempInvincibleOff ();

				TempInvincibleOn (2.0f);
				playerMovement.EnableBull (false, false);
				invincible = false;
				speedMod = 1.0f;
				if(invincibleUI){
					invincibleUI.SetActive (false);
					// The horse slider only comes back when the player isn't mounted, matching
					// SetBonus, which only hides it in that case.
					if(!playerMovement.mounted){
						horseSlider.SetActive (true);
					}
					cameraShaker.StopShaking();
				}
			} else {
				if(invincibleUI != null){
					// SetBonus set the slider's maximum to the full duration, so the slider drains
					// to zero.
					invincibleUI.GetComponent<Slider> ().value = invincibleTimer;
				}
			}
		}

		if(doubleGold){

			doubleGoldTimer -= Time.deltaTime;
			
			if(doubleGoldTimer <= 0){
				doubleGold = false;
				// Halving undoes the single doubling made when the bonus started.
				goldMultiplier /= 2;
				doubleGoldUI.SetActive (false);
				// Clearing the reference lets the next pickup take a new slider from the pool.
				doubleGoldUI = null;
			} else {
				if(doubleGoldUI != null){
					doubleGoldUI.GetComponent<BonusTimerUI> ().bonusSlider.value = doubleGoldTimer;
				}
			}
		}

		if(magnet){
			
			magnetTimer -= Time.deltaTime;
			
			if(magnetTimer <= 0){
				magnet = false;
				// The magnet object is active only while this bonus runs.
				magnetGO.SetActive (false);
				magnetUI.SetActive (false);
				magnetUI = null;
			} else {
				if(magnetUI != null){
					magnetUI.GetComponent<BonusTimerUI> ().bonusSlider.value = magnetTimer;
				}
			}
		}

		if(fastReload){
			
			fastReloadTimer -= Time.deltaTime;
			
			if(fastReloadTimer <= 0){
				fastReload = false;
				// Returns reload to normal after the bonus's 0.5 factor.
				playerShooting.reloadMod = 1f;
				fastReloadUI.SetActive (false);
				fastReloadUI = null;
			} else {
				if(fastReloadUI != null){
					fastReloadUI.GetComponent<BonusTimerUI> ().bonusSlider.value = fastReloadTimer;
				}
			}
		}

		if(doubleDamage){
			
			doubleDamageTimer -= Time.deltaTime;
			
			if(doubleDamageTimer <= 0){
				doubleDamage = false;
				damageMultiplier /= 2;
				doubleDamageUI.SetActive (false);
                doubleDamageUI = null;
			} else {
				if(doubleDamageUI != null){
					doubleDamageUI.GetComponent<BonusTimerUI> ().bonusSlider.value = doubleDamageTimer;
				}
			}
		}

		if(weaponBoost){
			
			weaponBoostTimer -= Time.deltaTime;

			if(weaponBoostTimer <= 0){
				weaponBoost = false;
				// Reverts the weapon level that SetWeapon(true) raised.
				playerShooting.SetWeapon (false);
				weaponBoostUI.SetActive (false);
				weaponBoostUI = null;
			} else {
				if(weaponBoostUI != null){
					weaponBoostUI.GetComponent<BonusTimerUI> ().bonusSlider.value = weaponBoostTimer;
				}
			}
		}

	}
	public void PlayBossDefeated(){
		GetComponent<PlayerSound> ().PlayBossDefeated ();
	}

	/// <summary>
	/// Each timed case sets its flag and resets its timer to the full duration from
	/// PlayerDataHelper, so picking up an active bonus restarts it instead of stacking. A UI slider
	/// is only created when none is shown.
	/// </summary>
	public void SetBonus(BonusItemType bonus){
		switch (bonus) {
		case BonusItemType.SpeedUp:
			if(!playerMovement.mounted){
				horseSlider.SetActive (false);
			}
                playerMovement.EnableBull(true, false);
                invincible = true;
			invincibleTimer = PlayerDataHelper.instance.GetBonusDuration (BonusItemType.SpeedUp);
            // Short invincibility lasts one second past the bull timer; Update replaces it with a
            // 2-second grace period when the bull ends.
            TempInvincibleOn (invincibleTimer + 1.0f);
			speedMod = 2f;
			cameraShaker.StartShaking (invincibleTimer, 0.04f, 1.0f);
			invincibleUI.GetComponent<Slider> ().maxValue = invincibleTimer;
			invincibleUI.SetActive (true);
			// Auto-fire is switched off, in line with CanShoot being false during bull mode.
			playerShooting.AutoFiring = false;
			break;
		case BonusItemType.DoubleCoins:
			
			// The flag guards the doubling, so a second pickup leaves the multiplier at 2 rather
			// than 4.
			if (!doubleGold) {
				goldMultiplier*=2;
			}
			doubleGold = true;
			doubleGoldTimer = PlayerDataHelper.instance.GetBonusDuration(BonusItemType.DoubleCoins);
			if (doubleGoldUI == null) {
				CreateBonusUISlider (ref doubleGoldUI, doubleGoldTimer, BonusItemType.DoubleCoins);
			}
			break;
		case BonusItemType.Magnet:
			
			magnet = true;
			magnetTimer = PlayerDataHelper.instance.GetBonusDuration(BonusItemType.Magnet);
			magnetGO.SetActive (true);
			if (magnetUI == null) {
				CreateBonusUISlider (ref magnetUI, magnetTimer, BonusItemType.Magnet);
			}
			break;
		case BonusItemType.FastReload:
			
			fastReload = true;
			fastReloadTimer = PlayerDataHelper.instance.GetBonusDuration (BonusItemType.FastReload);
			// Half the normal reload factor, followed by an immediate reload.
			playerShooting.reloadMod = 0.5f;
			if (fastReloadUI == null) {
				CreateBonusUISlider (ref fastReloadUI, fastReloadTimer, BonusItemType.FastReload);
			}

			playerShooting.Reload ();
			break;
		case BonusItemType.Crystal:
			// Crystals have no timer and just add one to this run's count.
			crystals++;
			break;
		case BonusItemType.DoubleDamage:

			if (!doubleDamage) {
				damageMultiplier*=2;
			}
			doubleDamage = true;
			doubleDamageTimer = PlayerDataHelper.instance.GetBonusDuration (BonusItemType.DoubleDamage);
			if (doubleDamageUI == null) {
				CreateBonusUISlider (ref doubleDamageUI, doubleDamageTimer, BonusItemType.DoubleDamage);
			}
			playerShooting.Reload ();
			break;
		case BonusItemType.WeaponLvlBoost:

			playerShooting.SetWeapon (true);
			weaponBoost = true;
			weaponBoostTimer = PlayerDataHelper.instance.GetBonusDuration (BonusItemType.WeaponLvlBoost);
			if (weaponBoostUI == null) {
				CreateBonusUISlider (ref weaponBoostUI, weaponBoostTimer, BonusItemType.WeaponLvlBoost);
			}
			playerShooting.Reload ();
			break;
		}
	}

	/// <summary>
	/// Takes a slider from the pool, parents it to the bonus panel and sets its maximum to the
	/// duration, and the ref stores it in the caller's field; Update later writes the remaining
	/// time into it.
	/// </summary>
	public void CreateBonusUISlider(ref GameObject bonusUI, float maxValue, BonusItemType bonusItem){
		bonusUI = ObjectPooler.instance.GetPooledObject (UIController.instance.bonusSlider);
		bonusUI.transform.SetParent (UIController.instance.bonusPanel.transform);
		bonusUI.GetComponent<BonusTimerUI> ().SetBonusSlider (maxValue, bonusItem);
		bonusUI.SetActive (true);
	}

	void Revive(){
		// Gives three seconds of short invincibility after a revive.
		TempInvincibleOn (3);
	}

	public void TempInvincibleOn(float seconds){
		// Sets the shader float _God to 1 on the renderer's first material to show invincibility;
		// TempInvincibleOff sets it back to 0.
		playerRenderer.materials[0].SetFloat ("_God", 1);
		tempInvincible = true;
		tempInvincibleTimer = seconds;
	}

	void TempInvincibleOff(){
		playerRenderer.materials[0].SetFloat ("_God", 0);
		tempInvincible = false;
	}

	/// <summary>
	/// Runs on the NewGame event. It clears this run's gold and crystals, the bull meter and every
	/// active bonus, undoing each bonus's effect much as its expiry in Update does.
	/// </summary>
	public void NewGame(){
		gold = 0;
		crystals = 0;
		tempInvincible = false;
        
        bullKillCount = 0;
        bullFillImage.fillAmount = 1;
        bullButton.GetComponent<UIPulsate>().enabled = false;
        horseshoeTimer = 0;
        bullButton.interactable = false;
        // The button starts disabled with its timer at 0, and the first playing Update turns it
        // on; a HorseShoeTime of 0 hides the button entirely.
        horseshoeButton.interactable = false;
        if (PlayerDataHelper.instance.HorseShoeTime == 0)
        {
            horseshoeButton.interactable = false;
            horseshoeButton.gameObject.SetActive(false);
        }
        else
            horseshoeButton.gameObject.SetActive(true);
		TempInvincibleOff ();

		if(invincible){
			invincible = false;
			speedMod = 1.0f;
			magnetGO.SetActive (false);
			if(invincibleUI){
				invincibleUI.SetActive (false);
			}
			cameraShaker.StopShaking();
		}

		if(doubleGold){
			doubleGold = false;
			goldMultiplier /= 2;
			if(doubleGoldUI){
				doubleGoldUI.SetActive (false);
				doubleGoldUI = null;
			}
		}

		if(magnet){
			magnet = false;
			magnetGO.SetActive (false);
			if(magnetUI){
				magnetUI.SetActive (false);
				magnetUI = null;
			}
		}

		if(fastReload){
			fastReload = false;
			playerShooting.reloadMod = 1f;
			if(fastReloadUI){
				fastReloadUI.SetActive (false);
				fastReloadUI = null;
			}
		}

		if(doubleDamage){
			doubleDamage=false;
			damageMultiplier/=2;
			if(doubleDamageUI){
				doubleDamageUI.SetActive (false);
				doubleDamageUI = null;
			}
		}

		if(weaponBoost){
			weaponBoost = false;
			playerShooting.SetWeapon(false);
			if(weaponBoostUI){
				weaponBoostUI.SetActive (false);
				weaponBoostUI = null;
			}
		}
	}

	public void AddGold(int number, bool withMultipliers = true){
		if(withMultipliers){
			// For example, 5 gold with double coins (2) and a game multiplier of 1 adds 10;
			// passing false skips both multipliers.
			gold+=number*goldMultiplier*GameController.instance.GoldMultiplier;
		} else {
			gold+=number;
		}
	}

	public void AddCrystals(int number){
		crystals+=number;
	}

	public void HitObstacle(DeathAnimation deathAnimation){
		// The hit only lands when the player is neither mid-move nor invincible.
		if(!Moving && !Invincible){
			playerMovement.Hit (deathAnimation, ObstacleType.Bot);
		}
	}

	public void Stand(){
		playerMovement.Stand ();
	}

	public void Land(){
		playerMovement.Land ();
	}
}
