/*
 * Exercises combat by driving a running scene. Each test starts a run with Play or
 * TestScene.Playing and sets up bots, track pieces, shells or blasts directly. It then sends input
 * through Execute commands such as tap and swipe, and advances time with Frames or single RunFrame
 * calls. Finally it checks health, the ammo text, achievement counters, sounds and pooled objects.
 * The static helpers read singletons such as PlayerController.instance and UIController.instance,
 * so they only work after a scene has been built. Most tests finish by requiring TestScene.Errors
 * to be empty, so any logged error fails them.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static AchievementController;

/// <summary>Shooting, reload, weapon stats, bullets, bots, touches, blasts, boss, obstacles, effects.</summary>
public class CombatTests
{
	static PlayerController Player => PlayerController.instance;
	static PlayerShooting Gun => Player.GetComponent<PlayerShooting>();
	static bool Mounted => Player.GetComponent<PlayerMovement>().mounted;
	static string Ammo => UIController.instance.ammoText.text;
	/// <summary>
	/// Reads the current amount of an achievement group; the tests use these groups as counters for
	/// shots, kills, hits, reloads and metres.
	/// </summary>
	static int Count(int id) => PlayerDataHelper.instance.GetAchievementGroupSaveByID(id).currentAmount;
	static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();
	/// <summary>
	/// Separates bullets by team: player shots by default, enemy shells when false is passed.
	/// </summary>
	static Bullet[] Shots(bool player = true) => All<Bullet>().Where(b => b.playerBullet == player).ToArray();

	/// <summary>Playing, with the given weapon equipped and loaded.</summary>
	static ScenePlayer Play(int weapon = 0)
	{
		ScenePlayer p = TestScene.Playing();
		// The weapon index only takes effect through SetWeapon and then NewGame, called after the
		// run has started. Fresh tests therefore begin with that weapon's stats and a full
		// magazine, such as 6/6 for the pistol.
		PlayerDataHelper.instance.CurrentWeapon = weapon;
		Gun.SetWeapon();
		Gun.NewGame();
		return p;
	}

	/// <summary>A bot placed by a BotPosition marker; the seed makes its (and the next bots') detection roll scared or aggressive.</summary>
	static BotEnemy Bot(float x, float z, bool ranged = true, bool aggressive = false, int health = 100)
	{
		GameObject marker = new GameObject("Marker");
		// The marker stays inactive while ranged and melee are set, so its activation at the later
		// SetActive(true) already sees the chosen kind.
		marker.SetActive(false);
		marker.transform.position = new Vector3(x, 0, z);
		marker.transform.rotation = Quaternion.Euler(0, 180, 0);
		BotPosition spot = marker.AddComponent<BotPosition>();
		spot.ranged = ranged;
		spot.melee = !ranged;
		marker.SetActive(true);
		// The bot is looked up by position because it is placed exactly on the marker, as
		// ABotMarkerPlacesAPooledBot also asserts.
		BotEnemy bot = All<BotEnemy>().First(b => b.transform.position == marker.transform.position);
		bot.health = health;
		// Seeding comes after placement so that it fixes the detection roll made on later frames.
		// The generator is global, so the seed also governs any bots placed after this one.
		UnityEngine.Random.InitState(aggressive ? 0 : 1);
		return bot;
	}

	static GameObject Piece(ScenePlayer p, string name, Vector3 position)
	{
		// Pieces are looked up by name in the built scene's track pieces, and First returns the
		// same object on every call, so a second call with the same name moves the same piece.
		GameObject piece = p.scene.trackPieces.First(g => g.name == name);
		piece.transform.position = position;
		piece.SetActive(true);
		return piece;
	}

	static void MoveTo(float z)
	{
		// Only z changes, so the player's lane and height are kept while it is moved along the
		// track.
		Player.transform.position = new Vector3(Player.transform.position.x, Player.transform.position.y, z);
	}

	[Fact]
	public void TapFiresThePistolThroughTwoBots()
	{
		ScenePlayer p = Play();
		BotEnemy near = Bot(0, 10), far = Bot(0, 14);
		// One pistol tap spends one round (6/6 to 5/6). The near bot loses 10 and the far one 7,
		// so the single shot reaches both bots, hitting the second for less.
		p.Execute("tap");
		p.Frames(0.2f);
		Assert.Equal("5/6", Ammo);
		Assert.Equal(90, near.health);
		Assert.Equal(93, far.health);
		Assert.Equal(1, Count(PISTOL_SHOOT));
		Assert.True(Player.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.WEAPON_SHOOT));
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(3, new[] { 6, 6, 8 }, SHOTGUN_SHOOT)]
	[InlineData(6, new[] { 5 }, MACHINEGUN_SHOOT)]
	[InlineData(9, new[] { 30 }, ROCKET_SHOOT)]
	public void EachWeaponTypeFiresItsBullets(int weapon, int[] damages, int achievement)
	{
		ScenePlayer p = Play(weapon);
		string full = Ammo;
		p.Execute("tap");
		// A single frame is run, so the bullets are inspected right after they spawn.
		UnityHost.RunFrame(SceneBuilder.FRAME);
		Bullet[] shots = Shots();
		// Damages are compared in sorted order: the shotgun's three pellets deal 6, 6 and 8, the
		// machinegun bullet 5 and the rocket 30.
		Assert.Equal(damages, shots.Select(b => b.damage).OrderBy(d => d));
		// side pellets spread in x, one each way
		Assert.Equal(damages.Length, shots.Select(b => Math.Sign(b.GetComponent<Rigidbody>().velocity.x)).Distinct().Count());
		Assert.Equal(1, Count(achievement));
		// Only a change is checked, because each weapon has a different full magazine text.
		Assert.NotEqual(full, Ammo);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void MachinegunFiresUntilTheNextTapOrAnEmptyMagazine()
	{
		ScenePlayer p = Play(6);
		p.Execute("tap");
		p.Frames(0.5f);
		// The ammo text reads current/capacity. Half a second of auto fire leaves 22 to 26 of 30,
		// meaning 4 to 8 shots, with the range absorbing frame timing.
		int left = int.Parse(Ammo.Split('/')[0]);
		Assert.InRange(left, 22, 26);
		// The second tap stops auto fire, so another half second spends nothing.
		p.Execute("tap");
		p.Frames(0.5f);
		Assert.Equal(left, int.Parse(Ammo.Split('/')[0]));
		// A third tap resumes auto fire. Within 3.5 s it empties the magazine and then stops by
		// itself, with no further tap.
		p.Execute("tap");
		p.Frames(3.5f);
		Assert.Equal("0/30", Ammo);
		Assert.False(Gun.AutoFiring);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ExplosiveShotSplitsItsDamageWithABlast()
	{
		ScenePlayer p = Play(9);
		BotEnemy hit = Bot(0, 10), beside = Bot(1.5f, 10);
		p.Execute("tap");
		p.Frames(0.1f);
		// The rocket's direct hit deals 9 to the struck bot, and its blast deals 21 to both bots.
		// That gives 100 - 9 - 21 = 70 and 100 - 21 = 79, and MAKE_DAMAGE adds all three hits to
		// 51.
		Assert.Equal(100 - 9 - 21, hit.health);
		Assert.Equal(100 - 21, beside.health);
		Assert.Single(All<Explosion>());
		Assert.NotEqual(2.06f, p.scene.camera.transform.position.y);
		Assert.Equal(9 + 21 + 21, Count(MAKE_DAMAGE));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void NoShotWhileTheBullRunsOrWithAnEmptyMagazine()
	{
		ScenePlayer p = Play(9);
		// Three rocket shots 1.1 s apart empty the 3-round magazine. A fourth tap at 0/3 changes
		// nothing, and since no frame is run the check is immediate.
		for (int i = 0; i < 3; i++) { p.Execute("tap"); p.Frames(1.1f); }
		Assert.Equal("0/3", Ammo);
		p.Execute("tap");
		Assert.Equal("0/3", Ammo);
		// After Reload refills the magazine to 3/3, the bull is started. A tap during the bull run
		// neither spends a round nor spawns a bullet.
		Gun.Reload();
		Player.ActivateBull();
		p.Execute("tap");
		p.Frames(0.5f);
		Assert.Equal("3/3", Ammo);
		Assert.Empty(Shots());
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(false, 0)]
	[InlineData(true, 5)]
	public void AShotEndsTheNoShootingRunOutsideABossFight(bool boss, int expected)
	{
		ScenePlayer p = Play();
		// The no-shooting counter is preloaded to 5. A shot resets it to 0 outside a boss fight
		// and leaves it at 5 during one. No frame is run, so the tap command itself must apply the
		// reset.
		PlayerDataHelper.instance.GroupAchievSet(NOSHOOTING_RUN, 5);
		GameController.instance.BossFightActive = boss;
		p.Execute("tap");
		Assert.Equal(expected, Count(NOSHOOTING_RUN));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void PacifistCountsTheWholeMetresRunWithoutAShot()
	{
		ScenePlayer p = Play();
		p.Frames(1f);
		// One second of running covers between 5 and 100 metres. The counter equals
		// GameController.Distance truncated to whole metres by the int cast.
		Assert.InRange(Count(NOSHOOTING_RUN), 5, 100);
		Assert.Equal((int)GameController.instance.Distance, Count(NOSHOOTING_RUN));
		p.Execute("tap");
		// The tap resets the counter, which may already hold 1 again when checked.
		Assert.InRange(Count(NOSHOOTING_RUN), 0, 1);
		// Adding 1000 metres completes a level of the group, and Single requires exactly one
		// notice, named Pacifist.
		GameController.instance.AddDistance(1000f);
		Assert.Equal("Pacifist", All<UIAchievementCompleted>().Single().achievementText.text);
		// NewGame clears the counter for the next run.
		GameController.instance.NewGame();
		Assert.Equal(0, Count(NOSHOOTING_RUN));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ReloadRefillsTheMagazineAfterItsTime()
	{
		ScenePlayer p = Play();
		// The pistol's reload time in seconds, which the reload slider's maximum must match.
		float time = 1.5f;
		p.Execute("tap");
		p.Frames(0.2f);
		// Right after the shot, the shoot slider is shown with the pistol's 0.4 s shot interval as
		// its maximum.
		Assert.True(UIController.instance.shootSlider.gameObject.activeSelf);
		Assert.Equal(0.4f, UIController.instance.shootSlider.maxValue, 3);
		// 0.2 + 0.25 + 1.35 s after the tap, 90 % of the reload has passed and one round is still
		// missing. The remaining 10 % plus 0.05 s brings the magazine to 6/6 and hides the reload
		// slider.
		p.Frames(0.25f + time * 0.9f);
		Assert.Equal("5/6", Ammo);
		Assert.True(UIController.instance.reloadSlider.gameObject.activeSelf);
		Assert.Equal(time, UIController.instance.reloadSlider.maxValue, 3);
		p.Frames(time * 0.1f + 0.05f);
		Assert.Equal("6/6", Ammo);
		Assert.False(UIController.instance.reloadSlider.gameObject.activeSelf);
		Assert.Equal(1, Count(RELOAD));
		Assert.True(Player.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.WEAPON_RELOAD));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void AShotCancelsTheReload()
	{
		ScenePlayer p = Play();
		p.Execute("tap");
		// The second tap, 1.2 s into the reload, fires instead of waiting. The magazine holds 4/6
		// for the next 1.2 s, and 0.8 s later it is back at 6/6 in one step rather than one round
		// at a time.
		p.Frames(1.2f);
		p.Execute("tap");
		p.Frames(1.2f);
		Assert.Equal("4/6", Ammo);
		p.Frames(0.8f);
		Assert.Equal("6/6", Ammo);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void WeaponStatsComeFromItsLevelAndBonuses()
	{
		ScenePlayer p = TestScene.Playing();
		// Upgrades the pistols twice and weapon 9 five times before the gun is set, so Play starts
		// with those stats in place, including the 9/9 magazine.
		PlayerDataHelper.instance.UpgradeWeapon(0);
		PlayerDataHelper.instance.UpgradeWeapon(0);
		for (int i = 0; i < 5; i++)
			PlayerDataHelper.instance.UpgradeWeapon(9);
		Gun.SetWeapon();
		p.Execute("press Play");
		Assert.Equal("9/9", Ammo);
		p.Execute("tap");
		// damage 13 + 10 % from the upgraded explosives, shot interval 0.36 - 1 % from the upgraded pistols
		Assert.Equal(14, Shots().Single().damage);
		// The expected interval is 0.36 × 0.99 = 0.3564 s, compared to four decimals.
		Assert.Equal(0.36f * 0.99f, UIController.instance.shootSlider.maxValue, 4);
		p.Frames(0.5f);
		// Half a second lets the shot interval pass. The DoubleDamage bonus then doubles the same
		// shot: 14 × 2 = 28.
		Player.SetBonus(BonusItemType.DoubleDamage);
		p.Execute("tap");
		Assert.Equal(28, Shots().Single().damage);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void PlayerBulletGrowsShrinksAndStopsAtItsLimit()
	{
		ScenePlayer p = Play();
		p.Execute("tap");
		Bullet shot = Shots().Single();
		float start = shot.transform.position.z, biggest = 0;
		// Steps one frame at a time until the bullet has flown 20 m, recording the largest x scale
		// it reaches.
		while (shot.transform.position.z - start < 20)
		{
			biggest = Math.Max(biggest, shot.transform.localScale.x);
			UnityHost.RunFrame(SceneBuilder.FRAME);
		}
		// The bullet peaks at about 0.2 and has shrunk back to 0.1–0.12 by 20 m.
		Assert.InRange(biggest, 0.19f, 0.2f);
		Assert.InRange(shot.transform.localScale.x, 0.1f, 0.12f);
		// 0.3 s later the bullet is inactive within 2 m past its zLimit, so it stops at the limit
		// instead of flying on.
		p.Frames(0.3f);
		Assert.False(shot.gameObject.activeSelf);
		Assert.InRange(shot.transform.position.z, shot.zLimit, shot.zLimit + 2);
	}

	[Theory]
	[InlineData(true, 0f, true, true)]
	[InlineData(false, 0f, false, false)]
	[InlineData(false, 1.5f, true, false)]
	public void EnemyShellsBurstBeforeThePlayerHitItOrVanishBehind(bool explosive, float x, bool mounted, bool blast)
	{
		ScenePlayer p = Play();
		// A pooled enemy shell is placed 8 m ahead of the player at lane x and fired toward the
		// player with z velocity -300.
		GameObject shell = ObjectPooler.instance.GetPooledObject(p.scene.enemyBulletPrefab);
		shell.transform.position = new Vector3(x, 0.5f, Player.transform.position.z + 8);
		shell.SetActive(true);
		shell.GetComponent<Bullet>().SetBullet(new Vector3(0, 0, -300), Vector3.zero, 10, -50, false, explosive);
		// Expected outcomes: an explosive shell in the player's lane bursts into one blast and the
		// player stays mounted. A plain shell in the lane hits and unmounts the player. A plain
		// shell one lane over passes by. The shell is inactive after a second in every case.
		p.Frames(1f);
		Assert.False(shell.activeSelf);
		Assert.Equal(mounted, Mounted);
		Assert.Equal(blast, All<Explosion>().Length == 1);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void AnAggressiveBotFiresOneShellThatAShotDestroys()
	{
		ScenePlayer p = Play();
		// With the aggressive seed, a bot at z 17 fires on the first frame, and its shell is the
		// only enemy bullet.
		BotEnemy bot = Bot(0, 17, aggressive: true);
		UnityHost.RunFrame(SceneBuilder.FRAME);
		Bullet shell = Shots(false).Single();
		Assert.True(bot.GetComponent<Animator>().GetTrigger("BotAttack"));
		Assert.True(bot.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.ENEMY_SHOOT));
		// The player's shot removes the shell and still hits the bot for 7 (100 to 93). The player
		// stays mounted because the shell never arrives.
		p.Execute("tap");
		p.Frames(0.2f);
		Assert.False(shell.gameObject.activeSelf);
		Assert.Equal(93, bot.health);
		Assert.Empty(Shots(false));
		Assert.True(Mounted);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(90, 0, 0, "Gun", 20)]
	[InlineData(90, 0, 100, "Shovel", 20)]
	[InlineData(60, 9, 50, "Pickaxe", 38)]
	[InlineData(60, 9, 50, "Shovel", 38, false)]
	public void ABotMarkerPlacesAPooledBot(float z, int level, int meleePercent, string weapon, int health, bool pickaxe = true)
	{
		ScenePlayer p = Play();
		// The level data is chosen by its index in the scene's level list and edited before the
		// marker is activated. Changing it afterwards would not affect the bot being placed.
		LevelData data = p.scene.levelList.transform.GetChild(level).GetComponent<LevelData>();
		// A melee share of 0 gives a gun bot and 100 a shovel bot. At 50 the expected bot carries
		// a pickaxe, or a shovel when the pickaxes are removed. Level 0 bots get 20 health and
		// level 9 bots 38.
		data.meleeRangedBotsDistribution = meleePercent;
		if (!pickaxe)
			data.enemies.ForEach(e => e.GetComponent<BotEnemy>().pickaxe = null);
		GameController.instance.currentLevel = data;
		GameObject marker = p.scene.trackPieces.First(g => g.name == "BotPosition" && g.transform.position.z == z);
		marker.SetActive(true);
		BotEnemy bot = All<BotEnemy>().Single();
		Assert.Equal(marker.transform.position, bot.transform.position);
		// The bot's position field is the sign of the marker's x: -1, 0 or 1.
		Assert.Equal(Math.Sign(marker.transform.position.x), bot.position);
		Assert.Equal(health, bot.health);
		Assert.Equal(new[] { weapon }, bot.GetComponentsInChildren<Transform>().Select(t => t.name).Intersect(new[] { "Gun", "Shovel", "Pickaxe" }));
		// Only a shovel bot comes with a Hole obstacle.
		Assert.Equal(weapon == "Shovel", All<Obstacle>().Any(o => o.obstacleType == ObstacleType.Hole));
		// Once the player is 5.5 m past the bot, one frame deactivates it.
		MoveTo(bot.transform.position.z + 5.5f);
		UnityHost.RunFrame(SceneBuilder.FRAME);
		Assert.False(bot.gameObject.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(true, false, 0f)]
	[InlineData(true, true, 1.5f)]
	[InlineData(false, false, 1.5f)]
	public void AnAggressiveBotStepsTowardThePlayerIfTheLaneIsFree(bool aggressive, bool blocked, float x)
	{
		ScenePlayer p = Play();
		// A cactus at x 0 fills the lane to the left of the bot at x 1.5.
		if (blocked)
			Piece(p, "Cactus", new Vector3(0, 0, 20));
		// A melee bot in the right lane can never move right. Moving left is possible only when no
		// cactus is in the way.
		BotEnemy bot = Bot(1.5f, 20, false, aggressive);
		Assert.Equal(!blocked, bot.canMoveLeft);
		Assert.False(bot.canMoveRight);
		// After 0.3 s, an aggressive bot with a free lane has stepped to x 0. A scared bot, or one
		// that is blocked, stays at 1.5. The sound it plays reveals which roll it made.
		p.Frames(0.3f);
		Assert.Equal(x, bot.transform.position.x, 3);
		Assert.True(bot.GetComponent<RandomizedSound>().IsPlaying(aggressive ? RandomizedSound.ENEMY_AGRESSIVE : RandomizedSound.ENEMY_SCARED));
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(100f, true)]
	[InlineData(0f, false)]
	public void AKilledBotCountsAndDropsOneItem(float chance, bool crystal)
	{
		ScenePlayer p = Play();
		// A 10-health bot dies from a single pistol hit of 10.
		BotEnemy bot = Bot(0, 10, health: 10);
		bot.crystalDropChance = chance;
		p.Execute("tap");
		p.Frames(0.1f);
		Assert.True(bot.dead);
		Assert.True(bot.GetComponent<Animator>().GetTrigger("Dead"));
		Assert.True(bot.transform.GetChild(0).gameObject.activeSelf); // DeathFX
		Assert.Equal(1, MissionController.instance.killedEnemies);
		Assert.False(MissionController.instance.missionsProgress.noKills);
		Assert.Equal(1, Count(BOT_KILL));
		Assert.Equal(0.95f, Player.bullFillImage.fillAmount, 3);
		// A drop chance of 100 gives one crystal pickup and no gold. A chance of 0 gives one gold
		// worth 3 and no crystal, so each kill drops exactly one item.
		Assert.Equal(crystal ? 1 : 0, All<BonusPickup>().Count(b => b.bonusType == BonusItemType.Crystal));
		Assert.Equal(crystal ? 0 : 1, All<Gold>().Count(g => g.amount == 3));
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData("bot", "", false, true)]
	[InlineData("bot", "", true, false)]
	[InlineData("jump", "", false, true)]
	[InlineData("jump", "up", false, false)]
	[InlineData("jump", "", true, false)]
	[InlineData("duck", "", false, true)]
	[InlineData("duck", "down", false, false)]
	[InlineData("notJump", "", false, false)]
	[InlineData("notJump", "up", false, true)]
	public void ATouchHitsThePlayerUnlessCleared(string kind, string swipe, bool bull, bool hit)
	{
		ScenePlayer p = Play();
		// Everything is placed 3.5 m ahead, close enough to be reached within the 0.4 s of frames.
		float z = Player.transform.position.z + 3.5f;
		BotEnemy bot = kind == "bot" ? Bot(0, z) : null;
		// Every obstacle case reuses the Cactus piece with different flags, so only the flags
		// distinguish the kinds.
		Obstacle obstacle = kind == "bot" ? null : Piece(p, "Cactus", new Vector3(0, 0, z)).GetComponent<Obstacle>();
		if (obstacle != null)
		{
			obstacle.jumpObstacle = kind == "jump";
			obstacle.duckObstacle = kind == "duck";
			obstacle.notJumpObstacle = kind == "notJump";
		}
		if (bull)
			Player.ActivateBull();
		// A bot or any obstacle unmounts the player, unless the bull is running, in which case the
		// bot dies or the obstacle hides. A jump obstacle is cleared by swiping up and a duck
		// obstacle by swiping down. A notJump obstacle hits only when the player swipes up.
		if (swipe != "")
			p.Execute("swipe " + swipe);
		p.Frames(0.4f);
		Assert.Equal(!hit, Mounted);
		Assert.Equal(bull, bot != null ? bot.dead : !obstacle.gameObject.activeSelf);
		Assert.Equal(hit ? 1 : 0, Count(TOTALHIT_OBSTACLE));
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ABlastHurtsWhatItsTeamMayHit(bool playerTeam)
	{
		ScenePlayer p = Play();
		float z = Player.transform.position.z;
		// The blast sits at x 0, 2 m ahead, with the bot 1.5 m to one side and the cactus 1.5 m to
		// the other, both 1 m past it.
		BotEnemy bot = Bot(1.5f, z + 3);
		Obstacle cactus = Piece(p, "Cactus", new Vector3(-1.5f, 0, z + 3)).GetComponent<Obstacle>();
		GameObject blast = ObjectPooler.instance.GetPooledObject(p.scene.explosionPrefab);
		blast.transform.position = new Vector3(0, 0.5f, z + 2);
		blast.GetComponent<Explosion>().damage = 5;
		blast.GetComponent<Explosion>().player = playerTeam;
		// The blast takes effect on activation, with no frame run. A player blast costs the bot 5
		// and spares the player, while an enemy blast unmounts the player and spares the bot. The
		// cactus ends at 5 health in both cases.
		blast.SetActive(true);
		Assert.Equal(playerTeam ? 95 : 100, bot.health);
		Assert.Equal(5, cactus.health);
		Assert.Equal(playerTeam, Mounted);
		// The blast stays active through 0.9 s and is gone by 1.1 s.
		p.Frames(0.9f);
		Assert.True(blast.activeSelf);
		p.Frames(0.2f);
		Assert.False(blast.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void KillingTheBossEndsTheFightAndTheLevel()
	{
		ScenePlayer p = Play();
		// Placing the player 39 m before the Boss piece starts the fight within 0.1 s.
		MoveTo(p.scene.trackPieces.First(g => g.name == "Boss").transform.position.z - 39);
		p.Frames(0.1f);
		Boss boss = All<Boss>().Single();
		Assert.True(GameController.instance.BossFightActive);
		Assert.True(boss.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.BOSS_START));
		// The boss's lead over the player must be the same after the hit, so the boss keeps pace.
		float lead = boss.transform.position.z - Player.transform.position.z;
		p.Execute("tap");
		p.Frames(0.6f);
		// The first hit leaves 20 health, and two more taps 0.6 s apart kill the boss. That ends
		// the fight, plays the win sound and brings the crystal count to 6.
		Assert.Equal(20, boss.health);
		Assert.True(boss.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.BOSS_HIT));
		Assert.Equal(lead, boss.transform.position.z - Player.transform.position.z, 3); // runs ahead
		p.Execute("tap");
		p.Frames(0.6f);
		p.Execute("tap");
		p.Frames(0.6f);
		Assert.False(boss.gameObject.activeSelf);
		Assert.False(GameController.instance.BossFightActive);
		Assert.True(Player.GetComponent<RandomizedSound>().IsPlaying(RandomizedSound.BOSS_WIN));
		Assert.Equal(6, PlayerDataHelper.instance.Crystals);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void AShotCactusLosesHealthAndHides()
	{
		ScenePlayer p = Play();
		Obstacle cactus = Piece(p, "Cactus", new Vector3(0, 0, Player.transform.position.z + 20)).GetComponent<Obstacle>();
		// With 15 health, the first pistol hit leaves 5 and the second hides the cactus. Each hit
		// leaves one ParticleActivator. The 0.45 s wait exceeds the 0.4 s shot interval.
		cactus.health = 15;
		p.Execute("tap");
		p.Frames(0.45f);
		Assert.Equal(5, cactus.health);
		p.Execute("tap");
		p.Frames(0.2f);
		Assert.False(cactus.gameObject.activeSelf);
		Assert.Equal(2, All<ParticleActivator>().Length); // hit effects
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ATouchedPlankIsKnockedAwayAndComesBackWhenReEnabled()
	{
		ScenePlayer p = Play();
		// The fence stands one lane left and 3 m ahead, so a left swipe runs the player into its
		// second plank.
		GameObject fence = Piece(p, "Fence", new Vector3(-3, 0, Player.transform.position.z + 3));
		Transform plank = fence.transform.GetChild(1);
		Vector3 local = plank.localPosition;
		p.Execute("swipe left");
		p.Frames(0.3f);
		Assert.True(plank.localPosition.x > local.x + 0.5f);
		Assert.NotEqual(Quaternion.identity, plank.rotation);
		// Disabling and re-enabling the fence restores the plank's recorded local position and
		// identity rotation.
		fence.SetActive(false);
		fence.SetActive(true);
		Assert.Equal(local, plank.localPosition);
		Assert.Equal(Quaternion.identity, plank.rotation);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void EffectsPlayForThreeSecondsOfPlayAndPauseWithTheGame()
	{
		ScenePlayer p = Play();
		// The bull's animator speed is recorded while it runs. A hit effect is then played, and a
		// blast is spawned and stopped at once.
		Player.ActivateBull();
		p.Frames(0.1f);
		Animator bull = Player.GetComponent<PlayerMovement>().bull.GetComponent<Animator>();
		float speed = bull.speed;
		GameObject hit = ObjectPooler.instance.GetPooledObject(p.scene.bulletPrefab.GetComponent<Bullet>().hitParticle);
		hit.SetActive(true);
		GameObject blast = ObjectPooler.instance.GetPooledObject(p.scene.explosionPrefab);
		blast.SetActive(true);
		blast.GetComponent<ParticleSystem>().Stop();
		// Pause stops the playing effect and sets the animator speed to 0. Resume restarts only
		// the effect that was playing, so the stopped blast stays stopped, and it restores the
		// speed.
		p.Execute("press Pause");
		Assert.False(hit.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(0f, bull.speed);
		p.Frames(1f);
		p.Execute("press Resume");
		Assert.True(hit.GetComponent<ParticleSystem>().isPlaying);
		Assert.False(blast.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(speed, bull.speed);
		// The hit effect lives for 3 s of play, and the second spent paused does not count: after
		// 2.6 s it is still active, after 3 s it is not.
		p.Frames(2.6f);
		Assert.True(hit.activeSelf);
		p.Frames(0.4f);
		Assert.False(hit.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData("Shoot", "", true)]
	[InlineData("Nope", "", false)]
	[InlineData("Shoot", "empty", false)]
	[InlineData("Shoot", "disabled", false)]
	public void ARandomizedSoundPlaysARandomClipOfANamedSet(string set, string change, bool plays)
	{
		// A scene is built without starting a run. The Shoot set is given two new clips or none,
		// and its audio source is enabled or not.
		TestScene.Build();
		RandomizedSound sounds = Player.GetComponent<RandomizedSound>();
		RandomizedSound.RandomizedSoundSet shoot = sounds.soundSets.First(s => s.setName == "Shoot");
		shoot.audioClips = change == "empty" ? new AudioClip[0] : new[] { new AudioClip(), new AudioClip() };
		shoot.audioSource.enabled = change != "disabled";
		// A clip plays only if the named set exists, has clips and has an enabled source. The clip
		// that plays is then one of that set's clips.
		sounds.PlayRandom(set);
		Assert.Equal(plays, sounds.soundSets.Any(s => s.audioSource.isPlaying));
		Assert.Equal(plays, shoot.audioClips.Contains(shoot.audioSource.clip));
		Assert.Empty(TestScene.Errors);
	}
}
