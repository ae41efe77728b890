/*
 * Plays Level1 through TestScene, moving the player with RunTo and Place, killing enemies with
 * KillBots and KillBoss, and setting bonuses directly on PlayerController. The assertions read HUD
 * texts, counters on MissionController and saved data on PlayerDataHelper. Killing the boss ends
 * the level, which is what records missions and pays rewards. The tests that must prove something
 * was saved build a second scene on the same folder and read the data back from there.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Coins, bonuses, the bull charge, missions and the level end.</summary>
public class RewardsTests
{
	/// <summary>
	/// Expression-bodied, so each use reads the singleton of the scene built last.
	/// </summary>
	static PlayerController Player => PlayerController.instance;
	static MissionController Missions => MissionController.instance;
	static PlayerDataHelper Data => PlayerDataHelper.instance;

	static void RunTo(ScenePlayer p, float z)
	{
		// Runs whole frames until the player reaches z, capped at 2000 frames so a stalled player
		// cannot hang the test; it may therefore stop short of z.
		for (int i = 0; i < 2000 && p.scene.player.transform.position.z < z; i++)
			UnityHost.RunFrame(SceneBuilder.FRAME);
	}

	/// <summary>Moves the running player ahead in its lane; the track loads up to there.</summary>
	static void Place(ScenePlayer p, float z)
	{
		p.scene.player.transform.position = new Vector3(p.scene.player.transform.position.x, 0, z);
		UnityHost.RunFrame(SceneBuilder.FRAME);
	}

	/// <summary>Runs along the left lane through the coin row (z 25..31).</summary>
	static void CollectRow(ScenePlayer p)
	{
		// The lane change is started at z 14 so it is finished before the row begins at z 25, and
		// the run continues past z 31 so the whole row is covered.
		RunTo(p, 14f);
		p.Execute("swipe left");
		RunTo(p, 33f);
	}

	static void KillBots()
	{
		foreach (BotEnemy bot in Object.FindObjectsOfType<BotEnemy>())
			if (!bot.dead)
				bot.TakeDamage(10000);
	}

	/// <summary>The boss at the track's end appears and is shot down.</summary>
	static void KillBoss(ScenePlayer p)
	{
		// Only moves the player forward to z 112, never back, so a player already past that point
		// keeps its position.
		if (p.scene.player.transform.position.z < 112f)
			Place(p, 112f);
		Boss boss = Object.FindObjectOfType<Boss>();
		// Damage equal to the boss's full health.
		boss.TakeDamage(boss.health);
	}

	/// <summary>A run on a level of no speed: the player stays at the start, clear of the track.</summary>
	static ScenePlayer Standing()
	{
		ScenePlayer p = TestScene.Playing();
		GameController.instance.currentLevel.playerSpeed = 0f;
		return p;
	}

	/// <summary>The track without its pieces that hold a T.</summary>
	static void Without<T>(ScenePlayer p) where T : Component
	{
		// Edits the scene's list of track pieces, for example so that the bull run meets no boss.
		p.scene.trackPieces.RemoveAll(t => t.GetComponent<T>() != null);
	}

	static GameObject[] BonusTimers()
	{
		return Object.FindObjectsOfType<BonusTimerUI>().Select(t => t.gameObject).ToArray();
	}

	static Text Hud(ScenePlayer p, string name) => p.Find<Text>("HUD/" + name);

	// ---- coins ----

	[Fact]
	public void CoinsInTheLaneGoToTheHudGoldWithTheCashSound()
	{
		ScenePlayer p = TestScene.Playing();
		CollectRow(p);
		// 500 starting gold plus the 3 coins in the row gives 503.
		Assert.Equal("503", Hud(p, "Gold").text);
		Assert.Equal(3, Missions.collectedCash);
		Assert.DoesNotContain(Object.FindObjectsOfType<Gold>(), g => g.transform.position.z < 32f);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.name.StartsWith("CashSound") && a.isPlaying);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CoinsLeftBehindHideAndMissTheCashMission()
	{
		ScenePlayer p = TestScene.Playing();
		// The player stays in the middle lane. Coins already well behind it hide, while the rest
		// of the row, beyond z 27, is still present.
		RunTo(p, 32f);
		Assert.DoesNotContain(Object.FindObjectsOfType<Gold>(), g => g.transform.position.z < 27f);
		Assert.Contains(Object.FindObjectsOfType<Gold>(), g => g.transform.position.z > 27f);
		KillBoss(p);
		Assert.Equal(3, Missions.totalCash);
		Assert.Equal(0, Missions.collectedCash);
		// The level ends with 0 of 3 coins collected, so cashCollect is not met.
		Assert.False(Data.GetCompletedLevelMissions("Level1", 0).cashCollect);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CashRowShowsExactlyOneVariantOnEachEnable()
	{
		ScenePlayer p = TestScene.Build();
		CashRandomSelect row = p.scene.trackPieces.Select(t => t.GetComponent<CashRandomSelect>()).First(r => r != null);
		bool[] seen = new bool[2];
		// Across ten enables, each enable must show exactly one variant, and both variants must
		// appear at least once, which relies on the random choice.
		for (int i = 0; i < 10; i++)
		{
			row.gameObject.SetActive(true);
			Assert.Single(row.cash, v => v.activeSelf);
			seen[row.cash[0].activeSelf ? 0 : 1] = true;
			row.gameObject.SetActive(false);
		}
		Assert.True(seen[0] && seen[1]);
	}

	[Fact]
	public void MagnetPullsCoinsFromTheNextLane()
	{
		ScenePlayer p = TestScene.Playing();
		Player.SetBonus(BonusItemType.Magnet);
		RunTo(p, 33f);
		// The player never left the middle lane, yet the magnet still collected the 3 coins in the
		// next lane.
		Assert.Equal(0f, p.scene.player.transform.position.x);
		Assert.Equal("503", Hud(p, "Gold").text);
		Assert.Equal(3, Missions.collectedCash);
		Assert.Empty(TestScene.Errors);
	}

	// ---- bonuses ----

	[Fact]
	public void BonusPickupStartsItsBonus()
	{
		ScenePlayer p = TestScene.Playing();
		// Jumps to z 64 first, then runs over the pickup.
		Place(p, 64f);
		RunTo(p, 72f);
		Assert.False(p.scene.trackPieces.First(t => t.GetComponent<BonusPickup>() != null).activeSelf);
		Assert.Equal("DoubleCoins", Assert.Single(BonusTimers()).GetComponent<BonusTimerUI>().bonusImage.sprite.name);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(BonusItemType.DoubleCoins)]
	[InlineData(BonusItemType.Magnet)]
	[InlineData(BonusItemType.FastReload)]
	[InlineData(BonusItemType.DoubleDamage)]
	[InlineData(BonusItemType.WeaponLvlBoost)]
	public void TimedBonusLastsItsBoosterLevelAndTakenAgainOnlyRefreshes(BonusItemType type)
	{
		ScenePlayer p = Standing();
		Data.BuyBooster(type);
		Player.SetBonus(type);
		GameObject timer = Assert.Single(BonusTimers());
		Assert.Equal(type.ToString(), timer.GetComponent<BonusTimerUI>().bonusImage.sprite.name);
		// One bought booster level gives a 6.5-second duration.
		Assert.Equal(6.5f, timer.GetComponent<Slider>().maxValue);
		p.Frames(4f);
		// Taken again at 4 s: the existing timer is refreshed and no second timer is created.
		Player.SetBonus(type);
		Assert.Same(timer, Assert.Single(BonusTimers()));
		float gold = Player.gold;
		Player.AddGold(1);
		Assert.Equal(gold + (type == BonusItemType.DoubleCoins ? 2f : 1f), Player.gold);
		Assert.Equal(type == BonusItemType.DoubleDamage ? 2 : 1, Player.PlayerDamageMultiplier);
		// 4 + 6 = 10 s after the first take the timer still runs, so the refresh restarted the
		// full 6.5 s; 6.6 s after the refresh it has ended and its effects are undone.
		p.Frames(6f);
		Assert.Single(BonusTimers());
		p.Frames(0.6f);
		Assert.Empty(BonusTimers());
		Assert.False(Player.magnetGO.activeSelf);
		Assert.Equal(1, Player.PlayerDamageMultiplier);
		Player.AddGold(1);
		Assert.Equal(gold + (type == BonusItemType.DoubleCoins ? 3f : 2f), Player.gold);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void GunBonusesReloadAtOnceAndACrystalBonusAddsOne()
	{
		ScenePlayer p = Standing();
		Text ammo = Hud(p, "Ammo");
		// One tap fires one shot. FastReload and DoubleDamage both refill the magazine at once,
		// and FastReload also halves reloadMod.
		p.Tap();
		Assert.Equal("5/6", ammo.text);
		Player.SetBonus(BonusItemType.FastReload);
		Assert.Equal("6/6", ammo.text);
		Assert.Equal(0.5f, p.scene.player.GetComponent<PlayerShooting>().reloadMod);
		p.Frames(1f);
		p.Tap();
		Assert.Equal("5/6", ammo.text);
		Player.SetBonus(BonusItemType.DoubleDamage);
		Assert.Equal("6/6", ammo.text);
		// The weapon boost changes the magazine, so the text leaves 6/6.
		Player.SetBonus(BonusItemType.WeaponLvlBoost);
		Assert.NotEqual("6/6", ammo.text);
		// About 6.1 s after FastReload, reloadMod is back to 1 and the normal magazine is full
		// again.
		p.Frames(5.1f);
		Assert.Equal(1f, p.scene.player.GetComponent<PlayerShooting>().reloadMod);
		Assert.Equal("6/6", ammo.text);
		Player.SetBonus(BonusItemType.Crystal);
		// A crystal bonus adds one to the starting 5; the wait is a frame so the HUD can update.
		p.Frames(0.1f);
		Assert.Equal("6", Hud(p, "Crystals").text);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void BullRunsInvincibleAndFastThenShieldsTwoSeconds()
	{
		ScenePlayer p = TestScene.Playing();
		Without<Boss>(p);
		GameObject bull = p.scene.player.GetComponent<PlayerMovement>().bull;
		Player.SetBonus(BonusItemType.SpeedUp);
		Slider bullTimer = p.Find<Slider>("BullTimer");
		Assert.Equal(5f, bullTimer.maxValue);
		Assert.True(bull.activeSelf);
		Assert.True(Player.Invincible);
		Assert.Contains(p.scene.player.GetComponentsInChildren<ParticleSystem>(), d => d.name.StartsWith("BullDust") && d.isPlaying);
		float z = p.scene.player.transform.position.z;
		p.Frames(1f);
		// During the bull the player covers 25 to 35 units in one second.
		Assert.InRange(p.scene.player.transform.position.z - z, 25f, 35f);
		Assert.NotEqual(2.06f, p.scene.camera.transform.position.y);
		// After 4.8 s the bull is still running; by 5.1 s it has ended and its timer and speed
		// change are removed.
		p.Frames(3.8f);
		Assert.True(bull.activeSelf);
		p.Frames(0.3f);
		Assert.False(bull.activeSelf);
		Assert.Null(p.Find<Slider>("BullTimer"));
		Assert.Equal(1f, Player.speedMod);
		// Invincibility lasts until between 6.8 s and 7.1 s, about two seconds past the end of the
		// bull.
		p.Frames(1.7f);
		Assert.True(Player.Invincible);
		p.Frames(0.3f);
		Assert.False(Player.Invincible);
		Assert.Empty(TestScene.Errors);
	}

	// ---- bull charge ----

	[Fact]
	public void KillsChargeTheBullButtonThatStartsTheBull()
	{
		ScenePlayer p = TestScene.Playing();
		Image fill = p.Find<Image>("BullFill");
		Button button = p.Find<Button>("Bull");
		RunTo(p, 6f);
		KillBots();
		// The charge takes 20 kills and the fill counts down 1/20 per kill. The one kill so far
		// gives 0.95, and 18 more leave one kill short.
		Assert.Equal(0.95f, fill.fillAmount, 3);
		Player.AddKill(18);
		Assert.False(button.interactable);
		Player.AddKill(1);
		Assert.Equal(0f, fill.fillAmount);
		Assert.True(button.interactable);
		Assert.True(button.GetComponent<UIPulsate>().enabled);
		p.Execute("press Bull");
		Assert.True(Player.BullON);
		// Starting the bull refills the bar to 1, and kills made while the bull runs do not charge
		// it.
		Assert.Equal(1f, fill.fillAmount);
		Assert.False(button.interactable);
		Assert.False(button.GetComponent<UIPulsate>().enabled);
		Player.AddKill(20);
		Assert.Equal(1f, fill.fillAmount);
		Assert.Empty(TestScene.Errors);
	}

	// ---- new game ----

	[Fact]
	public void NewGameUndoesEveryRunningBonus()
	{
		ScenePlayer p = TestScene.Playing();
		PlayerShooting shooting = p.scene.player.GetComponent<PlayerShooting>();
		foreach (BonusItemType type in new[] { BonusItemType.SpeedUp, BonusItemType.DoubleCoins, BonusItemType.Magnet, BonusItemType.FastReload, BonusItemType.DoubleDamage, BonusItemType.WeaponLvlBoost })
			Player.SetBonus(type);
		p.Frames(0.5f);
		p.Execute("press Play");
		Assert.Empty(BonusTimers());
		Assert.Null(p.Find<Slider>("BullTimer"));
		Assert.False(Player.magnetGO.activeSelf);
		Assert.False(p.scene.player.GetComponent<PlayerMovement>().bull.activeSelf);
		Assert.False(Player.Invincible);
		Assert.Equal(1f, Player.speedMod);
		Assert.Equal(1, Player.PlayerDamageMultiplier);
		Assert.Equal(1f, shooting.reloadMod);
		Assert.Equal("6/6", Hud(p, "Ammo").text);
		// After a new game, one coin adds exactly one to a run gold of zero, so doubling is off.
		Player.AddGold(1);
		Assert.Equal(1f, Player.gold);
		Assert.Empty(TestScene.Errors);
	}

	// ---- level end and missions ----

	[Fact]
	public void BossDeathPaysRecordsMissionsRaisesDifficultyAndSaves()
	{
		// Saves go to a fresh folder; building again on that folder reloads them, which proves
		// they were written.
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		Data.TutorialDone = true;
		p.Execute("press Play");
		CollectRow(p);
		KillBots();
		Place(p, 112f);
		KillBots();
		KillBoss(p);
		// Exactly one missionsCompleted analytics event is sent.
		Assert.Single(UnityHost.AnalyticsEvents, e => e.Key == "missionsCompleted");

		TestScene.Build(folder);
		LevelMissions met = Data.GetCompletedLevelMissions("Level1", 0);
		Assert.True(met.killHalf && met.cashCollect && met.pistol && !met.noKills);
		// Meeting every mission raises Level1 to difficulty 2 and opens Level2 at difficulty 1.
		Assert.Equal(2, Data.GetLevelSaveData("Level1").levelDifficulty);
		Assert.Equal(1, Data.GetLevelSaveData("Level2").levelDifficulty);
		Assert.Equal(5 + 1 + 1, Data.Crystals);
		Assert.Equal(500 + 3 + 200, Data.Gold);
		Assert.Equal(1, Data.GetAchievementGroupSaveByID(AchievementController.COMPLETIONIST).currentAmount);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ASecondWinOnTheSameDifficultyPaysNothingMore()
	{
		ScenePlayer p = TestScene.Playing();
		Place(p, 112f);
		KillBots();
		KillBoss(p);
		// Rewards after the first win; a second win on the same difficulty must leave them
		// unchanged.
		int crystals = Data.Crystals, gold = Data.Gold;
		p.Execute("press Play");
		Place(p, 112f);
		KillBots();
		KillBoss(p);
		Assert.Equal(crystals, Data.Crystals);
		Assert.Equal(gold, Data.Gold);
		Assert.Equal(2, Data.GetLevelSaveData("Level1").levelDifficulty);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void TheChosenDifficultyRisesOnlyWhenEveryAvailableMissionIsMet()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		Data.TutorialDone = true;
		// Level1 starts at difficulty 2, and Medium (mission index 1) is chosen through the menus
		// before playing.
		Data.GetLevelSaveData("Level1").levelDifficulty = 2;
		foreach (string command in new[] { "press OpenLevelsPanel", "press Level1/Medium", "press OpenMain", "press Play" })
			p.Execute(command);
		// Ending the level without the coin row meets only some missions, so the difficulty stays
		// at 2 while crystals are still paid.
		KillBoss(p);
		Assert.True(Data.GetCompletedLevelMissions("Level1", 1).pistol);
		Assert.Equal(2, Data.GetLevelSaveData("Level1").levelDifficulty);
		Assert.Equal(5 + 1 + 1, Data.Crystals);
		p.Execute("press Play");
		// This time the coin row is collected, every mission is met, the difficulty rises to 3 and
		// one more crystal is paid; after reloading, Hard is open.
		CollectRow(p);
		KillBoss(p);
		Assert.Equal(3, Data.GetLevelSaveData("Level1").levelDifficulty);
		Assert.Equal(5 + 1 + 1 + 1, Data.Crystals);
		Assert.Empty(TestScene.Errors);
		p = TestScene.Build(folder);
		p.Execute("press OpenLevelsPanel");
		Assert.True(p.Find<Button>("Level1/Hard").interactable);
	}

	[Theory]
	[InlineData(1, 0)]
	[InlineData(2, 3)]
	[InlineData(3, 2)]
	[InlineData(4, 1)]
	public void LevelEndRecomputesTheHorseshoeLevelFromLevel10(int level10Difficulty, int horseshoeLevel)
	{
		ScenePlayer p = TestScene.Playing();
		Data.GetLevelSaveData("Level10").levelDifficulty = level10Difficulty;
		KillBoss(p);
		// The horseshoe level follows Level10's difficulty: 1→0, 2→3, 3→2, 4→1.
		Assert.Equal(horseshoeLevel, Data.GetHorseShoeLevel());
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void NoKillsMeetsTheNoKillsMission()
	{
		ScenePlayer p = TestScene.Playing();
		Place(p, 112f);
		KillBoss(p);
		// totalEnemies matches every bot in the scene, and none were killed.
		Assert.Equal(Object.FindObjectsOfType<BotEnemy>().Length, Missions.totalEnemies);
		Assert.Equal(0, Missions.killedEnemies);
		LevelMissions met = Data.GetCompletedLevelMissions("Level1", 0);
		Assert.True(met.noKills);
		Assert.False(met.killHalf);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void BotCoinsDoNotCountIntoTheCashMission()
	{
		ScenePlayer p = TestScene.Playing();
		CollectRow(p);
		Place(p, 80f);
		KillBots();
		RunTo(p, 92f);
		// The bots' coins raise gold from 503 to 506 but leave both cash counters at the row's 3,
		// so the cash mission is still met.
		Assert.Equal("506", Hud(p, "Gold").text);
		Assert.Equal(3, Missions.totalCash);
		Assert.Equal(3, Missions.collectedCash);
		KillBoss(p);
		Assert.True(Data.GetCompletedLevelMissions("Level1", 0).cashCollect);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(0, "pistol")]
	[InlineData(3, "shotgun")]
	[InlineData(6, "machinegun")]
	[InlineData(9, "rocket")]
	public void TheEquippedWeaponTypeMeetsItsMission(int weapon, string mission)
	{
		ScenePlayer p = TestScene.Build();
		Data.TutorialDone = true;
		// Weapon indices 0, 3, 6 and 9 give the four weapon types; each mission flag is read by
		// its field name, and only the matching flag may be set.
		Data.CurrentWeapon = weapon;
		p.Execute("press Play");
		KillBoss(p);
		LevelMissions met = Data.GetCompletedLevelMissions("Level1", 0);
		foreach (string name in new[] { "pistol", "shotgun", "machinegun", "rocket" })
			Assert.Equal(name == mission, (bool)typeof(LevelMissions).GetField(name).GetValue(met));
		Assert.Empty(TestScene.Errors);
	}
}
