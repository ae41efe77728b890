// The start's scene builder: does the Unity player's part for the game's scene, which is not
// written as a Unity scene file. It loads the game's content, attaches blank placeholder prefabs
// and sprites by item name, builds in code the objects the scene holds, and wires each button,
// toggle and slider to the handler the scene wires it to. The tests build the same scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds what the builder makes: the scene's main objects and templates, plus the track's streaming
/// state, which is the pieces, which of them are on, and where each coin stood.
/// </summary>
public class GameScene
{
	public GameData gameData;
	public PlayerData playerData;
	public GameObject levelList;
	public GameObject canvas;
	public GameObject player;
	public GameObject track;
	public GameObject camera;
	/// <summary>
	/// Menu panels in the order BuildMenu creates them: Main, Characters, Boosters, CrystalShop,
	/// AchievementsPanel, LevelsPanel, Settings, Weapons, Chest. Only index 0 is shown when built.
	/// </summary>
	public GameObject[] panels;
	public GameObject bulletPrefab;
	public GameObject enemyBulletPrefab;
	public GameObject botPrefab;
	public GameObject coinPrefab;
	public GameObject explosionPrefab;
	/// <summary>
	/// Every piece AddPiece parented under the track, in the order added; LoadTrack scans all of
	/// them on each call.
	/// </summary>
	public readonly List<GameObject> trackPieces = new List<GameObject>();
	/// <summary>
	/// Pieces turned on since the last ResetTrack, so LoadTrack activates each at most once per
	/// run. A piece that later turns itself off stays off until this set is cleared.
	/// </summary>
	readonly HashSet<GameObject> loaded = new HashSet<GameObject>();
	// Where each track coin stands when built; a taken coin hides itself and the magnet moves it.
	internal readonly Dictionary<Transform, Vector3> coinPlaces = new Dictionary<Transform, Vector3>();

	/// <summary>Track pieces come in as the player nears them, as the level's pieces load.</summary>
	public const float LOAD_AHEAD = 40f;

	/// <summary>
	/// Activates each piece not yet loaded whose world z is below the player's z plus LOAD_AHEAD.
	/// With the player at z 0, the coins at 25 and the cactus at 35 come on. The bot marker at 45
	/// follows once the player passes z 5, and the boss at 150 once the player passes z 110.
	/// </summary>
	public void LoadTrack()
	{
		float z = player.transform.position.z;
		foreach (GameObject piece in trackPieces)
		{
			// The test has no lower bound, so a piece behind the player also passes it.
			if (!loaded.Contains(piece) && piece.transform.position.z < z + LOAD_AHEAD)
			{
				loaded.Add(piece);
				piece.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Returns the track to its built state for a new run. It empties the loaded set, turns every
	/// piece off, and puts each recorded coin back at its built local position, turned on, so the
	/// next LoadTrack streams from the start.
	/// </summary>
	public void ResetTrack()
	{
		loaded.Clear();
		foreach (GameObject piece in trackPieces)
			piece.SetActive(false);
		// Coins are turned on while their pieces are off; they show again when LoadTrack
		// reactivates the piece that holds them.
		foreach (KeyValuePair<Transform, Vector3> coin in coinPlaces)
		{
			coin.Key.localPosition = coin.Value;
			coin.Key.gameObject.SetActive(true);
		}
	}
}

/// <summary>Loads the track's pieces ahead of the running player, as the level's pieces load.</summary>
public class TrackLoader : MonoBehaviour
{
	/// <summary>
	/// Build sets this while the track object is inactive, before OnEnable or Update can run.
	/// </summary>
	public GameScene scene;

	/// <summary>
	/// Subscribes to the "NewGame" event so each new game rewinds the track; OnDisable removes the
	/// same handler, so subscriptions stay paired with enable and disable.
	/// </summary>
	void OnEnable()
	{
		EventManager.StartListening("NewGame", ResetTrack);
	}

	void OnDisable()
	{
		EventManager.StopListening("NewGame", ResetTrack);
	}

	void ResetTrack()
	{
		scene.ResetTrack();
	}

	/// <summary>
	/// Pieces stream in only in STATE_PLAYING; in any other state the track is left as it stands.
	/// </summary>
	void Update()
	{
		if (GameController.instance.gameState == GameState.STATE_PLAYING)
			scene.LoadTrack();
	}
}

/// <summary>
/// Builds every object of the scene in code and links them. Each private helper makes one kind of
/// object, and Build calls them in an order where a thing exists before anything that points to it.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// One frame at 60 frames per second, about 0.0167 seconds.
	/// </summary>
	public const float FRAME = 1f / 60f;

	/// <summary>
	/// Objects whose components get fields after AddComponent are made inactive here and turned on
	/// once wired, so their Awake and OnEnable run after the fields are set.
	/// </summary>
	static GameObject Node(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent);
			go.transform.localPosition = Vector3.zero; // at its parent's origin, as a scene places a child
		}
		if (!active)
			go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Makes a template with no parent and passes it to UnityHost.MarkAsPrefab; templates are
	/// handed to components as fields instead of being placed on the track.
	/// </summary>
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		UnityHost.MarkAsPrefab(go);
		return go;
	}

	/// <summary>
	/// A sprite that carries only a name, so each image slot gets a distinct object that can be
	/// told apart by name.
	/// </summary>
	static Sprite Blank(string name)
	{
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// The text defaults to empty, so only labels given a start value, such as Distance with "0",
	/// show anything before a controller writes them.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "")
	{
		Text t = Node(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// Adds an Image, then a Button, on a new child node; a null handler leaves onClick with no
	/// listener.
	/// </summary>
	static Button Btn(string name, Transform parent, UnityAction onClick)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		if (onClick != null)
			b.onClick.AddListener(onClick);
		return b;
	}

	static Slider Sld(string name, Transform parent, bool active = true)
	{
		return Node(name, parent, active).AddComponent<Slider>();
	}

	static ParticleSystem Particles(string name, Transform parent)
	{
		return Node(name, parent).AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// Gives the object one RandomizedSound whose sets come from the const string fields of the
	/// given types. Each distinct value becomes a set with its own AudioSource and one empty clip
	/// named after the value.
	/// </summary>
	static void Sounds(GameObject go, params Type[] constantHolders)
	{
		RandomizedSound sound = go.AddComponent<RandomizedSound>();
		HashSet<string> names = new HashSet<string>();
		// Only public static literal strings count, so static readonly fields are skipped.
		// names.Add returns false for a value already seen, so a value that both RandomizedSound
		// and PlayerSound declare gives the player one set, not two.
		foreach (Type holder in constantHolders)
			foreach (FieldInfo f in holder.GetFields(BindingFlags.Public | BindingFlags.Static))
				if (f.IsLiteral && f.FieldType == typeof(string) && names.Add((string)f.GetValue(null)))
				{
					RandomizedSound.RandomizedSoundSet set = new RandomizedSound.RandomizedSoundSet();
					set.setName = (string)f.GetValue(null);
					set.audioSource = go.AddComponent<AudioSource>();
					set.audioClips = new AudioClip[] { new AudioClip() };
					set.audioClips[0].name = set.setName;
					sound.soundSets.Add(set);
				}
	}

	static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// A kinematic body is not moved by physics; bots use one, while the player and bullets get
	/// non-kinematic bodies.
	/// </summary>
	static Rigidbody Body(GameObject go, bool kinematic, bool gravity)
	{
		Rigidbody rig = go.AddComponent<Rigidbody>();
		rig.isKinematic = kinematic;
		rig.useGravity = gravity;
		return rig;
	}

	/// <summary>Builds the whole scene; the save file and PlayerPrefs go to dataFolder.</summary>
	public static GameScene Build(string dataFolder, int seed = 1)
	{
		// The host is reset before anything is created. The save file and PlayerPrefs then go
		// under dataFolder, and the screen is 1080 by 1920, the size the canvas and panels get
		// below.
		UnityHost.Reset();
		UnityHost.PersistentDataPath = dataFolder;
		UnityHost.SetScreen(1080, 1920, 300);
		// With the same seed, two builds make the same random choices, as long as the same calls
		// happen in the same order.
		UnityEngine.Random.InitState(seed);

		GameScene scene = new GameScene();
		// Layers are looked up by name once and reused; the Shootable index also indexes the
		// camera's cull distance array.
		int ground = LayerMask.NameToLayer("Ground");
		int shootable = LayerMask.NameToLayer("Shootable");
		int enemy = LayerMask.NameToLayer("Enemy");
		int bullets = LayerMask.NameToLayer("Bullets");
		int playerLayer = LayerMask.NameToLayer("Player");

		// ---- effects and pooled prefabs ----
		GameObject hitParticle = Prefab("HitParticle");
		hitParticle.AddComponent<ParticleSystem>();
		hitParticle.AddComponent<ParticleActivator>();

		GameObject cashSound = Prefab("CashSound");
		cashSound.AddComponent<ParticleSystem>();
		cashSound.AddComponent<AudioSource>().clip = new AudioClip();
		cashSound.AddComponent<ParticleActivator>();

		// The explosion is built first because both bullet kinds point to it.
		GameObject explosion = scene.explosionPrefab = Prefab("Explosion");
		explosion.AddComponent<ParticleSystem>();
		explosion.AddComponent<Explosion>();
		explosion.AddComponent<PauseAnimationParticle>();

		// The player's bullet is a small non-kinematic body without gravity and with a trigger
		// sphere, so it keeps the speed it is given and reports hits as trigger events instead of
		// bouncing.
		GameObject bullet = scene.bulletPrefab = Prefab("Bullet");
		bullet.transform.localScale = Vector3.one * 0.1f;
		Body(bullet, false, false);
		bullet.AddComponent<SphereCollider>().isTrigger = true;
		Bullet bulletScript = bullet.AddComponent<Bullet>();
		bulletScript.explosionGameobject = explosion;
		bulletScript.hitParticle = hitParticle;

		// The enemy shell differs from the player bullet only by its Bullets layer, a scale three
		// times larger, playerBullet off, destroyable on and a hit sound.
		GameObject shell = scene.enemyBulletPrefab = Prefab("EnemyShell");
		shell.layer = bullets;
		shell.transform.localScale = Vector3.one * 0.3f;
		Body(shell, false, false);
		shell.AddComponent<SphereCollider>().isTrigger = true;
		Bullet shellScript = shell.AddComponent<Bullet>();
		shellScript.playerBullet = false;
		shellScript.destroyable = true;
		shellScript.explosionGameobject = explosion;
		shellScript.hitParticle = hitParticle;
		shellScript.hitSound = cashSound;

		// With a null parent CoinPrefab makes a template, which the bots get as their coin and the
		// pooler holds.
		GameObject coin = scene.coinPrefab = CoinPrefab("Coin", cashSound, null);

		// A hole obstacle that must be jumped, on the Ground layer with a thin 1.4 by 0.2 by 1
		// trigger box; the bots get it as their shovelPit.
		GameObject pit = Prefab("ShovelPit");
		pit.layer = ground;
		Box(pit, new Vector3(1.4f, 0.2f, 1f), Vector3.zero, true);
		pit.AddComponent<ObstaclePosition>();
		Obstacle pitObstacle = pit.AddComponent<Obstacle>();
		pitObstacle.jumpObstacle = true;
		pitObstacle.obstacleType = ObstacleType.Hole;
		pitObstacle.deathAnimation = DeathAnimation.Fall;
		pit.AddComponent<RangedDisable>();

		// ---- game data with placeholders by item name ----
		GameData gameData = scene.gameData = ScriptableObject.CreateInstance<GameData>();
		// The JSON overwrites the instance's serialized fields. Item prefabs and sprites are then
		// set below from each item's name, replacing whatever the JSON held for them.
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("GameData").text, gameData);
		// Each weapon placeholder gets a Muzzle particle child, and each mount gets an Animator
		// and a PauseAnimationParticle.
		foreach (var weapon in gameData.weaponInfo)
		{
			weapon.itemPrefab = Prefab(weapon.name);
			Particles("Muzzle", weapon.itemPrefab.transform);
		}
		foreach (var mount in gameData.mountsInfo)
		{
			mount.itemPrefab = Prefab(mount.name);
			mount.itemPrefab.AddComponent<Animator>();
			mount.itemPrefab.AddComponent<PauseAnimationParticle>();
		}
		// Every skin of every character gets two prefabs from SkinPrefab, one named as the skin
		// for itemPrefab and one with " Shop" added for playerShopPrefab.
		foreach (var character in gameData.playersInfo)
			foreach (var skin in character.skins)
			{
				skin.itemPrefab = SkinPrefab(skin.name);
				skin.playerShopPrefab = SkinPrefab(skin.name + " Shop");
			}
		foreach (var hat in gameData.hatInfo)
		{
			hat.itemPrefab = Prefab(hat.name);
			hat.itemPrefab.AddComponent<HatScaler>().characterScales = new Vector3[] { Vector3.one };
			hat.hatChestSprite = Blank(hat.name);
		}
		// Each bonus pickup stands on a unit trigger box raised half a unit, so the box's bottom
		// is at the object's origin, and each pickup knows its bonus type.
		foreach (var bonus in gameData.bonusInfo)
		{
			bonus.itemPrefab = Prefab(bonus.name);
			Box(bonus.itemPrefab, Vector3.one, Vector3.up * 0.5f, true);
			bonus.itemPrefab.AddComponent<BonusPickup>().bonusType = bonus.bonusType;
		}
		// The last bonus entry of type Crystal wins; if there is none, crystal stays null and
		// every bot gets a null crystalGO.
		GameObject crystal = null;
		foreach (var bonus in gameData.bonusInfo)
			if (bonus.bonusType == BonusItemType.Crystal)
				crystal = bonus.itemPrefab;

		// ---- enemies: one bot prefab of each kind ----
		GameObject rangedBot = BotPrefab("BotRanged", EnemyType.ENEMY_RANGED, enemy, shell, coin, crystal, pit);
		// The three kinds differ only in their weapons, as BotPrefab shows, and all three go into
		// every level's enemy list.
		GameObject meleeBot = BotPrefab("BotMelee", EnemyType.ENEMY_MELEE, enemy, shell, coin, crystal, pit);
		scene.botPrefab = BotPrefab("Bot", EnemyType.ENEMY_BOTH, enemy, shell, coin, crystal, pit);

		// ---- level list ----
		GameObject levelList = scene.levelList = Node("Levels");
		// Levels follow the order of gameData.levelInfo: child i of the Levels node is level i,
		// and GameController starts on child 0.
		for (int i = 0; i < gameData.levelInfo.Count; i++)
		{
			// Indices 0 to 3 get "Sand", 4 to 6 "Canyon" and 7 onward "Cave"; the look only goes
			// into the object's name, so index 5 is named "<levelName> Canyon".
			string look = i < 4 ? "Sand" : i < 7 ? "Canyon" : "Cave";
			LevelData level = Node(gameData.levelInfo[i].levelName + " " + look, levelList.transform).AddComponent<LevelData>();
			level.levelName = gameData.levelInfo[i].levelName;
			// A level is infinite unless its name starts with "Level", compared case-sensitively.
			level.infinite = !level.levelName.StartsWith("Level");
			// Tuning grows with the index: level 0 has a distribution of 30 and both multipliers
			// at 1.0, and level 4 has 50 and 1.4.
			level.meleeRangedBotsDistribution = 30 + 5 * i;
			level.hpMultiplier = 1f + 0.1f * i;
			level.crystalChanceMultiplier = 1f + 0.1f * i;
			level.enemies.Add(rangedBot);
			level.enemies.Add(meleeBot);
			level.enemies.Add(scene.botPrefab);
		}

		// ---- camera ----
		GameObject cam = scene.camera = Node("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// Objects on the Shootable layer are culled beyond 120 units; the other entries keep their
		// defaults.
		cam.AddComponent<CameraCullDistances>().layerCullDistances[shootable] = 120f;
		CameraFollow follow = cam.AddComponent<CameraFollow>();

		// ---- player data and services ----
		GameObject data = Node("PlayerData", null, false);
		// PlayerData's node was made inactive, so these fields are set before its Awake and
		// OnEnable run at SetActive(true); it is also built before the controllers, player and
		// menu that follow.
		PlayerData playerData = scene.playerData = data.AddComponent<PlayerData>();
		playerData.gameDataScriptableObject = gameData;
		playerData.levelList = levelList;
		playerData.upgradePriceIncrease = 50;
		data.SetActive(true);

		Node("AdManager").AddComponent<AdManager>();
		Node("GooglePlay").AddComponent<GooglePlayScr>();

		// ---- canvas, HUD ----
		GameObject canvas = scene.canvas = Node("Canvas");
		// The canvas matches the 1080 by 1920 screen set at the top.
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<FPSDisplay>();

		// Achievements starts inactive, so its controller wakes only once the notice template and
		// parent are set.
		GameObject achievements = Node("Achievements", canvas.transform, false);
		GameObject notice = Prefab("AchievementNotice");
		notice.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 120);
		UIAchievementCompleted noticeScript = notice.AddComponent<UIAchievementCompleted>();
		noticeScript.achievementText = Label("NoticeText", notice.transform);
		AchievementController achievementController = achievements.AddComponent<AchievementController>();
		achievementController.noticePrefab = notice;
		achievementController.noticeParent = achievements.transform;
		achievements.SetActive(true);

		GameObject hud = Node("HUD", canvas.transform, false);
		UIController ui = hud.AddComponent<UIController>();
		ui.goldText = Label("Gold", hud.transform);
		ui.crystalsText = Label("Crystals", hud.transform);
		ui.distanceText = Label("Distance", hud.transform, "0");
		ui.ammoText = Label("Ammo", hud.transform);
		// The ammo label gets a RectTransform so the reload label's UIFollowObject, which reads it
		// through GetComponent below, has one to follow.
		ui.ammoText.gameObject.AddComponent<RectTransform>();
		ui.shootSlider = Sld("ShootSlider", hud.transform, false);
		ui.reloadSlider = Sld("ReloadSlider", hud.transform, false);
		ui.mountSlider = Sld("MountSlider", hud.transform, false);
		ui.bonusPanel = Node("BonusPanel", hud.transform);
		// The bonus timer is a template rather than a HUD child, with an icon, a slider and five
		// blank sprites named after the bonuses.
		GameObject bonusSlider = ui.bonusSlider = Prefab("BonusTimer");
		BonusTimerUI timer = bonusSlider.AddComponent<BonusTimerUI>();
		timer.bonusImage = Node("Icon", bonusSlider.transform).AddComponent<Image>();
		timer.bonusSlider = bonusSlider.AddComponent<Slider>();
		timer.doubleDamageSprite = Blank("DoubleDamage");
		timer.fastReloadSprite = Blank("FastReload");
		timer.magnetSprite = Blank("Magnet");
		timer.doubleCoinsSprite = Blank("DoubleCoins");
		timer.weaponLvlSprite = Blank("WeaponLvlBoost");
		GameObject reloadLabel = Node("ReloadLabel", hud.transform);
		reloadLabel.AddComponent<RectTransform>();
		reloadLabel.AddComponent<UIFollowObject>().targetObject = ui.ammoText.GetComponent<RectTransform>();
		// The bull timer and the horse icon are handed to the player controller further down.
		GameObject bullTimer = Sld("BullTimer", hud.transform, false).gameObject;
		GameObject horseIcon = Node("HorseIcon", hud.transform);
		hud.SetActive(true);

		// ---- game controllers ----
		GameObject game = Node("GameController", null, false);
		// The controllers share one inactive node and wake together once the level, tutorial and
		// pooler are set. currentLevel is child 0 of the level list, so gameData needs at least
		// one level.
		GameController gameController = game.AddComponent<GameController>();
		gameController.currentLevel = levelList.transform.GetChild(0).GetComponent<LevelData>();
		game.AddComponent<MissionController>();
		TutorialController tutorial = game.AddComponent<TutorialController>();
		// The tutorial starts with every input locked, and its two checkpoints are root objects at
		// z 4 and z 8.
		tutorial.upLocked = tutorial.downLocked = tutorial.leftLocked = tutorial.rightLocked = tutorial.shootLocked = true;
		tutorial.checkpoints = new Transform[] { Node("Checkpoint1").transform, Node("Checkpoint2").transform };
		tutorial.checkpoints[0].position = new Vector3(0, 0, 4);
		tutorial.checkpoints[1].position = new Vector3(0, 0, 8);
		// The pooler gets a pooledAmount of 5 and the six templates built above; the trajectory
		// coin and bull dust made below are not among them.
		ObjectPooler pooler = game.AddComponent<ObjectPooler>();
		pooler.pooledAmount = 5;
		pooler.pooledObjects.AddRange(new GameObject[] { bullet, shell, coin, explosion, hitParticle, cashSound });
		game.SetActive(true);

		// ---- player ----
		GameObject bullDust = Prefab("BullDust");
		bullDust.AddComponent<ParticleSystem>();
		// A second coin template, separate from the dropped coin, for PlayerMovement's coins
		// field.
		GameObject trajectoryCoin = CoinPrefab("TrajectoryCoin", cashSound, null);

		// The player is wired while inactive and is turned on only after its controller, movement
		// and shooting fields are set.
		GameObject player = scene.player = Node("Player", null, false);
		player.tag = "Player";
		player.layer = playerLayer;
		Rigidbody rig = Body(player, false, true);
		// All rotation is frozen, so collisions can't tip the player over; only position follows
		// physics.
		rig.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		// A solid box 0.8 by 2 by 0.8 centred one unit up, so it spans y 0 to 2 above the player's
		// origin, matching the ground's top at y 0.
		Box(player, new Vector3(0.8f, 2f, 0.8f), Vector3.up, false);
		Sounds(player, typeof(RandomizedSound), typeof(PlayerSound));
		player.AddComponent<PlayerSound>();
		PlayerController controller = player.AddComponent<PlayerController>();
		PlayerMovement movement = player.AddComponent<PlayerMovement>();
		PlayerShooting shooting = player.AddComponent<PlayerShooting>();
		player.AddComponent<PlayerInput>();
		GameObject stars = Node("Stars", player.transform);
		Particles("StarsParticle", stars.transform);
		// The magnet is an inactive, tagged child with a trigger sphere of radius 6, handed to
		// PlayerController as magnetGO.
		GameObject magnet = Node("Magnet", player.transform, false);
		magnet.tag = "Magnet";
		SphereCollider magnetArea = magnet.AddComponent<SphereCollider>();
		magnetArea.radius = 6f;
		magnetArea.isTrigger = true;
		GameObject bull = Node("Bull", player.transform, false);
		bull.AddComponent<Animator>();
		bull.AddComponent<PauseAnimationParticle>();

		controller.magnetGO = magnet;
		controller.invincibleUI = bullTimer;
		controller.horseSlider = horseIcon;
		// The bull and horseshoe buttons call the controller's handlers directly; each has a fill
		// image child that the controller holds.
		controller.bullButton = Btn("Bull", hud.transform, controller.ActivateBull);
		controller.bullButton.gameObject.AddComponent<UIPulsate>().enabled = false;
		controller.bullButton.interactable = false; // a run's full charge enables it
		controller.bullFillImage = Node("BullFill", controller.bullButton.transform).AddComponent<Image>();
		controller.horseshoeButton = Btn("Horseshoe", hud.transform, controller.ActivateHorseshoe);
		controller.horseshoeFillImage = Node("HorseshoeFill", controller.horseshoeButton.transform).AddComponent<Image>();
		movement.bull = bull;
		movement.bullDustParticle = bullDust;
		movement.coins = trajectoryCoin;
		shooting.bullet = bullet;
		player.SetActive(true);
		// The camera's follow target is set once the player is on.
		follow.player = player.transform;

		// Pause, Resume and Revive sit on the HUD and call the game controller directly.
		Btn("Pause", hud.transform, gameController.Pause);
		Btn("Resume", hud.transform, gameController.UnPause);
		Btn("Revive", hud.transform, gameController.Revive);

		// The shadow is a separate root object that follows the player's transform instead of
		// being its child.
		GameObject shadow = Node("PlayerShadow", null, false);
		shadow.AddComponent<FreezeShadowRotation>().followObject = player.transform;
		shadow.SetActive(true);
		Node("Mountains").AddComponent<MountainsIncoming>();

		// ---- ground and a short hand-placed track ----
		GameObject groundGO = Node("Ground");
		// The ground box is 10 wide, 1 high and 1200 long, centred at y -0.5 and z 500, so its top
		// is at y 0 and it covers z -100 to 1100.
		groundGO.layer = ground;
		groundGO.transform.position = new Vector3(0, -0.5f, 500f);
		Box(groundGO, new Vector3(10f, 1f, 1200f), Vector3.zero, false);

		GameObject decor = Node("Decor");
		for (int i = 0; i < 2; i++)
		{
			GameObject rock = Node("Rock" + i, decor.transform);
			// Relative to Decor, the rocks sit at (4, 0, 0) and (5, 0, 10); each gets its own quad
			// mesh and Standard material before Combine runs once on the parent.
			rock.transform.localPosition = new Vector3(4f + i, 0, 10f * i);
			rock.AddComponent<MeshFilter>().sharedMesh = Quad();
			rock.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
		}
		decor.AddComponent<CombineChildren>().Combine();

		GameObject track = scene.track = Node("Track");
		// Pieces are made at world positions, and SetParent keeps world positions by default, so
		// parenting under the track at the origin leaves them where they were placed.
		AddPiece(scene, BotMarker(new Vector3(0, 0, 45f), true, false));
		AddPiece(scene, BotMarker(new Vector3(1.5f, 0, 60f), false, true));
		AddPiece(scene, CoinRow(new Vector3(-1.5f, 0, 25f), cashSound));
		AddPiece(scene, Cactus(new Vector3(1.5f, 0, 35f), shootable));
		AddPiece(scene, Fence(new Vector3(-3f, 0, 50f)));
		// The double-coins pickup is an instance of the object PlayerDataHelper returns, placed at
		// z 70; ResetTrack below turns it off along with the rest.
		GameObject pickup = UnityEngine.Object.Instantiate(PlayerDataHelper.instance.GetBonusGO(BonusItemType.DoubleCoins));
		pickup.transform.position = new Vector3(0, 0, 70f);
		AddPiece(scene, pickup);
		AddPiece(scene, BotMarker(new Vector3(-1.5f, 0, 90f), true, true));
		AddPiece(scene, BossAt(new Vector3(0, 0, 150f), enemy));
		// Turns every piece off before the first run, so nothing shows until LoadTrack reaches it.
		scene.ResetTrack();
		// The track is turned off while TrackLoader is added, so the loader's OnEnable runs at
		// SetActive(true), after its scene field is set.
		track.SetActive(false);
		track.AddComponent<TrackLoader>().scene = scene;
		track.SetActive(true);

		// ---- menu ----
		scene.panels = BuildMenu(scene, canvas.transform, gameController);
		return scene;
	}

	/// <summary>
	/// Parents a piece under the track and lists it. For each Gold inside, inactive ones included,
	/// it records the local position of the Gold's parent, the coin root CoinPrefab made, for
	/// ResetTrack to restore; a repeated key overwrites.
	/// </summary>
	static void AddPiece(GameScene scene, GameObject piece)
	{
		piece.transform.SetParent(scene.track.transform);
		scene.trackPieces.Add(piece);
		foreach (Gold coin in piece.GetComponentsInChildren<Gold>(true))
			scene.coinPlaces[coin.transform.parent] = coin.transform.parent.localPosition;
	}

	/// <summary>
	/// A unit square in the XY plane from (0, 0) to (1, 1). Both triangles, 0-2-1 and 2-3-1, wind
	/// clockwise seen from -Z, the side Unity renders as the front.
	/// </summary>
	static Mesh Quad()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		return mesh;
	}

	/// <summary>
	/// A character placeholder with an Animator, a Body renderer and the two slots CharacterSlots
	/// points to: the hat 1.8 up and the weapon at (0.4, 1.1, 0.3).
	/// </summary>
	static GameObject SkinPrefab(string name)
	{
		GameObject skin = Prefab(name);
		skin.AddComponent<Animator>();
		CharacterSlots slots = skin.AddComponent<CharacterSlots>();
		GameObject body = Node("Body", skin.transform);
		body.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new Material[] { new Material(Shader.Find("Standard")) };
		slots.weaponSlot = Node("WeaponSlot", skin.transform).transform;
		slots.hatSlot = Node("HatSlot", skin.transform).transform;
		slots.hatSlot.localPosition = new Vector3(0, 1.8f, 0);
		slots.weaponSlot.localPosition = new Vector3(0.4f, 1.1f, 0.3f);
		return skin;
	}

	/// <summary>
	/// Makes a coin root with a GoldTrigger child that holds the trigger sphere, audio, Gold and
	/// Animator. With no parent it is a template, otherwise a placed child; AddPiece and ResetTrack
	/// rely on Gold's parent being this root.
	/// </summary>
	static GameObject CoinPrefab(string name, GameObject cashSound, Transform parent)
	{
		GameObject coin = parent == null ? Prefab(name) : Node(name, parent);
		GameObject trigger = Node("GoldTrigger", coin.transform);
		trigger.AddComponent<SphereCollider>().isTrigger = true;
		trigger.AddComponent<AudioSource>();
		Gold gold = trigger.AddComponent<Gold>();
		gold.anim = trigger.AddComponent<Animator>();
		gold.cashSoundPrefab = cashSound;
		return coin;
	}

	/// <summary>
	/// Every kind gets a kinematic, gravity-free body with a 1 by 2 by 1 trigger box. Only
	/// non-melee kinds get the inactive Gun and only non-ranged kinds the Shovel and Pickaxe, so
	/// ENEMY_BOTH gets all three.
	/// </summary>
	static GameObject BotPrefab(string name, EnemyType type, int layer, GameObject shell, GameObject coin, GameObject crystal, GameObject pit)
	{
		GameObject bot = Prefab(name);
		bot.layer = layer;
		Box(bot, new Vector3(1f, 2f, 1f), Vector3.up, true);
		Body(bot, true, false);
		bot.AddComponent<Animator>();
		Sounds(bot, typeof(RandomizedSound));
		bot.AddComponent<ObstaclePosition>();
		GameObject death = Node("DeathFX", bot.transform);
		death.AddComponent<RestoreTransform>();
		Particles("DeathParticles", death.transform);
		BotEnemy botEnemy = bot.AddComponent<BotEnemy>();
		botEnemy.enemyType = type;
		botEnemy.projective = shell;
		botEnemy.coin = coin;
		botEnemy.crystalGO = crystal;
		botEnemy.shovelPit = pit;
		if (type != EnemyType.ENEMY_MELEE)
		{
			botEnemy.gun = Node("Gun", bot.transform, false);
			Particles("GunShot", botEnemy.gun.transform);
		}
		if (type != EnemyType.ENEMY_RANGED)
		{
			botEnemy.shovel = Node("Shovel", bot.transform, false);
			botEnemy.pickaxe = Node("Pickaxe", bot.transform, false);
		}
		return bot;
	}

	/// <summary>
	/// An inactive spawn marker. A rotation of 180 about Y points its forward to -Z, back toward
	/// the lower z where the player starts; the ranged and melee flags are copied to BotPosition as
	/// given.
	/// </summary>
	static GameObject BotMarker(Vector3 position, bool ranged, bool melee)
	{
		GameObject marker = Node("BotPosition", null, false);
		marker.transform.position = position;
		marker.transform.rotation = Quaternion.Euler(0, 180, 0);
		BotPosition botPosition = marker.AddComponent<BotPosition>();
		botPosition.ranged = ranged;
		botPosition.melee = melee;
		return marker;
	}

	/// <summary>
	/// Two variant children of three coins each: variant 0 at z 0, 2 and 4, variant 1 at z 1, 3 and
	/// 5, all 0.5 up, handed to CashRandomSelect as its cash array.
	/// </summary>
	static GameObject CoinRow(Vector3 position, GameObject cashSound)
	{
		GameObject row = Node("Coins", null, false);
		row.transform.position = position;
		CashRandomSelect select = row.AddComponent<CashRandomSelect>();
		select.cash = new GameObject[2];
		for (int v = 0; v < 2; v++)
		{
			select.cash[v] = Node("Variant" + v, row.transform);
			for (int i = 0; i < 3; i++)
				CoinPrefab("Coin" + i, cashSound, select.cash[v].transform).transform.localPosition = new Vector3(0, 0.5f, i * 2f + v);
		}
		return row;
	}

	/// <summary>
	/// An inactive cactus on the given layer, Shootable in Build: a jumpable, destroyable obstacle
	/// whose unit trigger box has its bottom at the origin, with the ObstaclePosition right flag
	/// set.
	/// </summary>
	static GameObject Cactus(Vector3 position, int layer)
	{
		GameObject cactus = Node("Cactus", null, false);
		cactus.layer = layer;
		cactus.transform.position = position;
		Box(cactus, new Vector3(1f, 1f, 1f), Vector3.up * 0.5f, true);
		cactus.AddComponent<ObstaclePosition>().right = true;
		Obstacle obstacle = cactus.AddComponent<Obstacle>();
		obstacle.jumpObstacle = true;
		obstacle.destroyable = true;
		obstacle.obstacleType = ObstacleType.Cactus;
		obstacle.deathAnimation = DeathAnimation.Smash;
		cactus.AddComponent<RandomScaleRotation>();
		cactus.AddComponent<RangedDisable>();
		return cactus;
	}

	/// <summary>
	/// Two planks at x 1.2 and 1.8 relative to the fence, each 0.5 up, each a trigger box with its
	/// own MovingObstacle.
	/// </summary>
	static GameObject Fence(Vector3 position)
	{
		GameObject fence = Node("Fence", null, false);
		fence.transform.position = position;
		for (int i = 0; i < 2; i++)
		{
			GameObject plank = Node("Plank" + i, fence.transform);
			plank.transform.localPosition = new Vector3(1.2f + i * 0.6f, 0.5f, 0);
			Box(plank, new Vector3(0.5f, 1f, 0.3f), Vector3.zero, true);
			plank.AddComponent<MovingObstacle>();
		}
		return fence;
	}

	static GameObject BossAt(Vector3 position, int layer)
	{
		GameObject boss = Node("Boss", null, false);
		boss.layer = layer;
		boss.transform.position = position;
		// A 3 by 3 by 1 trigger box centred 1.5 up, so it rests on the boss's origin.
		Box(boss, new Vector3(3f, 3f, 1f), Vector3.up * 1.5f, true);
		Sounds(boss, typeof(RandomizedSound));
		// a health the starting pistol beats in a few shots
		boss.AddComponent<Boss>().maxHealth = 30;
		return boss;
	}

	/// <summary>
	/// A full-screen 1080 by 1920 panel, created inactive; BuildMenu turns on only the main one.
	/// </summary>
	static GameObject Panel(string name, Transform parent)
	{
		GameObject panel = Node(name, parent, false);
		panel.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
		return panel;
	}

	/// <summary>
	/// Fills the menu while the Menu node is inactive and returns its panels. Later sections find
	/// their panel by its index in names, so reordering that array moves content onto other panels.
	/// </summary>
	static GameObject[] BuildMenu(GameScene scene, Transform canvas, GameController gameController)
	{
		GameObject menu = Node("Menu", canvas, false);
		Sounds(menu, typeof(RandomizedSound));
		UIMenuController menuController = menu.AddComponent<UIMenuController>();
		string[] names = { "Main", "Characters", "Boosters", "CrystalShop", "AchievementsPanel", "LevelsPanel", "Settings", "Weapons", "Chest" };
		GameObject[] panels = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
			panels[i] = Panel(names[i], menu.transform);
		menuController.panels = panels;
		panels[0].SetActive(true);
		// target is copied inside the loop because a lambda reading panels[i] would share the one
		// loop variable, which equals names.Length by the time any button is clicked.
		for (int i = 0; i < names.Length; i++)
		{
			GameObject target = panels[i];
			Btn("Open" + names[i], menu.transform, () => { menuController.PlayButtonSound(); menuController.SelectPanel(target); });
		}

		// main panel: play, daily and ad chests
		Transform main = panels[0].transform;
		Btn("Play", main, gameController.NewGame);
		GameObject playLabel = Node("PlayLabel", main, false);
		playLabel.AddComponent<Text>();
		// The localization key is set while the label is inactive, so LocalizedItem has it when it
		// wakes.
		playLabel.AddComponent<LocalizedItem>().localizationContent = "@PLAY";
		playLabel.SetActive(true);
		// Rewards is built inactive, so its manager wakes with its buttons and text already set.
		GameObject rewards = Node("Rewards", main, false);
		MenuRewardsManager rewardsManager = rewards.AddComponent<MenuRewardsManager>();
		rewardsManager.dailyRewardButton = Btn("DailyReward", rewards.transform, rewardsManager.GetDailyReward);
		rewardsManager.dailyRewardButton.gameObject.AddComponent<UIPulsate>().enabled = false;
		rewardsManager.dailyRewardButton.interactable = false; // the rewards manager enables it when a chest is due
		rewardsManager.dailyRewardText = Label("DailyRewardTime", rewards.transform);
		rewardsManager.adsRewardButton = Btn("AdChest", rewards.transform, rewardsManager.ShowAd).gameObject;
		rewards.SetActive(true);

		// chest panel and its controller
		GameObject chest = Node("ChestController", menu.transform, false);
		// The chest controller is a Menu child, not part of the Chest panel, but its reward text
		// and image are placed on that panel, index 8.
		Sounds(chest, typeof(RandomizedSound));
		BoxController box = chest.AddComponent<BoxController>();
		box.rewardText = Label("ChestReward", panels[8].transform);
		box.rewardImage = Node("ChestRewardImage", panels[8].transform).AddComponent<Image>();
		chest.SetActive(true);

		// characters tab
		Transform chars = panels[1].transform;
		GameObject tabGO = Node("CharactersTab", chars, false);
		UICharactersTab tab = tabGO.AddComponent<UICharactersTab>();
		tab.money = Label("Money", tabGO.transform);
		tab.crystals = Label("CharCrystals", tabGO.transform);
		tab.characterPrice = Label("CharacterPrice", tabGO.transform);
		tab.characterPriceCrystals = Label("CharacterPriceCrystals", tabGO.transform);
		tab.actionButton = Btn("BuyOrEquip", tabGO.transform, tab.UniversalButtonAction);
		tab.buyText = Label("BuyText", tab.actionButton.transform, "BUY").gameObject;
		tab.equipText = Label("EquipText", tab.actionButton.transform, "EQUIP").gameObject;
		for (int c = 0; c < scene.gameData.playersInfo.Count; c++)
		{
			// id copies c so each lambda keeps its own index instead of the loop variable's final
			// value.
			int id = c;
			Btn("Character" + c, tabGO.transform, () => tab.SelectCharacter(id));
		}
		// The skin buttons number the largest skin count among characters: with 3 and 5 skins
		// there are five buttons, Skin0 to Skin4, whichever character is selected.
		int maxSkins = 0;
		foreach (var character in scene.gameData.playersInfo)
			maxSkins = Math.Max(maxSkins, character.skins.Count);
		for (int s = 0; s < maxSkins; s++)
		{
			int id = s;
			Btn("Skin" + s, tabGO.transform, () => tab.SelectSkin(id));
		}
		tabGO.SetActive(true);

		// boosters
		Transform boosters = panels[2].transform;
		// One booster item per bonus entry, named by its type, with PlayerData.MAX_BOOSTER_LVL
		// star images.
		foreach (var bonus in scene.gameData.bonusInfo)
		{
			GameObject item = Node("Booster" + bonus.bonusType, boosters, false);
			UIBoosterItem booster = item.AddComponent<UIBoosterItem>();
			booster.bonusItem = bonus.bonusType;
			booster.priceText = Label("Price" + bonus.bonusType, item.transform);
			booster.actionButton = Btn("Buy" + bonus.bonusType, item.transform, booster.UpgradeBooster);
			booster.cashPriceImage = Node("CashIcon", item.transform).AddComponent<Image>();
			booster.crystalPriceImage = Node("CrystalIcon", item.transform).AddComponent<Image>();
			booster.inactiveStar = Blank("StarOff");
			booster.activeStar = Blank("StarOn");
			booster.starImages = new Image[PlayerData.MAX_BOOSTER_LVL];
			for (int i = 0; i < booster.starImages.Length; i++)
				booster.starImages[i] = Node("Star" + i, item.transform).AddComponent<Image>();
			item.SetActive(true);
		}

		// crystal shop
		GameObject shopGO = Node("Shop", panels[3].transform, false);
		UICrystalShop shop = shopGO.AddComponent<UICrystalShop>();
		// The buttons for 1, 10 and 50 go into the matching exchange field by value; each click
		// plays the exchange sound, then exchanges.
		foreach (int amount in new int[] { 1, 10, 50 })
		{
			int n = amount;
			Button b = Btn("Exchange" + n, shopGO.transform, () => { shop.PlayCrystalExchange(); shop.Exchange(n); });
			if (n == 1) shop.exchange1 = b; else if (n == 10) shop.exchange10 = b; else shop.exchange50 = b;
		}
		// BuyCrystals is always asked for 10 here, after the button sound.
		Btn("BuyCrystals", shopGO.transform, () => { shop.PlayButtonSound(); shop.BuyCrystals(10); });
		shopGO.SetActive(true);

		// achievements panel
		GameObject achievementItem = Prefab("AchievementItem");
		// A list-entry template with labels, a progress slider and three star images, left
		// inactive. UIAchievementPanel gets it, with the panel's own node as the root.
		UIAchievementItem itemScript = achievementItem.AddComponent<UIAchievementItem>();
		itemScript.achievementName = Label("Name", achievementItem.transform);
		itemScript.achievementDescription = Label("Description", achievementItem.transform);
		itemScript.achievementProgress = Label("Progress", achievementItem.transform);
		itemScript.statsBonusText = Label("Bonus", achievementItem.transform);
		itemScript.statsBonusNameText = Label("BonusName", achievementItem.transform);
		itemScript.progressSlider = Node("ProgressSlider", achievementItem.transform).AddComponent<Slider>();
		itemScript.activeStarSprite = Blank("StarOn");
		itemScript.inactiveStarSprite = Blank("StarOff");
		itemScript.starsImage = new Image[3];
		for (int i = 0; i < 3; i++)
			itemScript.starsImage[i] = Node("Star" + i, achievementItem.transform).AddComponent<Image>();
		achievementItem.SetActive(false);
		GameObject achievementPanel = Node("AchievementList", panels[4].transform, false);
		UIAchievementPanel achievementList = achievementPanel.AddComponent<UIAchievementPanel>();
		achievementList.achievementRoot = achievementPanel;
		achievementList.achievementPrefab = achievementItem;
		achievementPanel.SetActive(true);

		// levels list
		GameObject list = Node("LevelList", panels[5].transform, false);
		// A 1000 by 1800 list with a size fitter and a vertical layout; UIFillLevelsList gets the
		// LevelSelector template, the Levels node, and an on and off sprite for each look.
		list.AddComponent<RectTransform>().sizeDelta = new Vector2(1000, 1800);
		list.AddComponent<ContentSizeFitter>();
		list.AddComponent<VerticalLayoutGroup>();
		UIFillLevelsList fill = list.AddComponent<UIFillLevelsList>();
		fill.levelPrefab = LevelSelectorPrefab();
		fill.levelList = scene.levelList;
		fill.activeSand = Blank("SandOn"); fill.inactiveSand = Blank("SandOff");
		fill.activeCanyon = Blank("CanyonOn"); fill.inactiveCanyon = Blank("CanyonOff");
		fill.activeCave = Blank("CaveOn"); fill.inactiveCave = Blank("CaveOff");
		list.AddComponent<UIElementDisabler>();
		list.SetActive(true);

		// sound settings: controls on the settings panel, the mixer on an object that is on from the start
		GameObject settings = Node("SoundSettings", panels[6].transform);
		// MixLevels is wired while its node is inactive and turned on only once its sliders, mute
		// toggle and handlers are set.
		MixLevels mix = Node("Mixer", menu.transform, false).AddComponent<MixLevels>();
		mix.masterMixer = new AudioMixer();
		mix.sfxVol = Sld("SFX", settings.transform);
		mix.musicVol = Sld("Music", settings.transform);
		// Both sliders run from -80 to 0, and each change goes straight to its mixer handler.
		mix.sfxVol.minValue = mix.musicVol.minValue = -80f;
		mix.sfxVol.maxValue = mix.musicVol.maxValue = 0f;
		mix.sfxVol.onValueChanged.AddListener(mix.SetSFXVol);
		mix.musicVol.onValueChanged.AddListener(mix.SetMusicVol);
		mix.mute = Node("Mute", settings.transform).AddComponent<Toggle>();
		mix.mute.onValueChanged.AddListener(mix.ToogleSound);
		// Reverb is wired to SetReverb but kept in no field.
		Toggle reverb = Node("Reverb", settings.transform).AddComponent<Toggle>();
		reverb.onValueChanged.AddListener(mix.SetReverb);
		mix.gameObject.SetActive(true);

		// Until now every node under Menu, including those already turned on, has stayed inactive
		// in the hierarchy; this call wakes them all with their fields set.
		menu.SetActive(true);
		return panels;
	}

	/// <summary>
	/// A level entry template, left inactive at the end, with Easy, Medium and Hard buttons; each
	/// button's onClick calls its own UIDifficultyButton.SelectButton.
	/// </summary>
	static GameObject LevelSelectorPrefab()
	{
		GameObject selector = Prefab("LevelSelector");
		selector.AddComponent<RectTransform>().sizeDelta = new Vector2(1000, 300);
		selector.AddComponent<LayoutElement>();
		selector.AddComponent<Image>();
		selector.AddComponent<UILevelDifficultySelection>();
		string[] names = { "Easy", "Medium", "Hard" };
		for (int i = 0; i < 3; i++)
		{
			GameObject buttonGO = Node(names[i], selector.transform, false);
			buttonGO.AddComponent<Image>();
			buttonGO.AddComponent<Button>();
			UIDifficultyButton difficulty = buttonGO.AddComponent<UIDifficultyButton>();
			// i + 1 gives difficulty values 1, 2 and 3 for Easy, Medium and Hard.
			difficulty.levelDifficulty = (LevelDifficulty)(i + 1);
			difficulty.buttonText = Label("Text", buttonGO.transform, names[i]);
			difficulty.buttonText.gameObject.AddComponent<Shadow>();
			difficulty.starImage = Node("Star", buttonGO.transform).AddComponent<Image>();
			difficulty.enabledSprite = Blank("DifficultyOn");
			difficulty.disabledSprite = Blank("DifficultyOff");
			difficulty.selectedSprite = Blank("DifficultySelected");
			buttonGO.GetComponent<Button>().onClick.AddListener(difficulty.SelectButton);
			buttonGO.SetActive(true);
		}
		selector.SetActive(false);
		return selector;
	}
}
