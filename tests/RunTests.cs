/*
 * Tests for the running game, driven through ScenePlayer, which presses buttons, swipes, taps and
 * steps frames, while the PlayerMovement, GameController, PlayerController, CameraFollow and HUD
 * singletons are read back. The cases cover starting and restarting, running, lanes, jumps,
 * slides, the tutorial, hits, unmounting and remounting, revive, pause, the horseshoe, the camera
 * and the scene props. The helpers build a running scene, optionally with the track switched off,
 * and read achievement counters. Most tests end by asserting that TestScene.Errors is empty, so
 * any logged error fails the test even when the other checks pass.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The run: new game, running, lanes, jumps, tutorial, hits, revive, pause, horseshoe, camera, followers.</summary>
public class RunTests
{
	/// <summary>
	/// World distance between neighbouring lanes: lane -1 sits at x = -1.5, lane 0 at 0 and lane 1
	/// at 1.5, which is why lane checks compare x with lane * LANE.
	/// </summary>
	const float LANE = 1.5f;

	static PlayerMovement Move(ScenePlayer p) => p.scene.player.GetComponent<PlayerMovement>();
	static Vector3 Pos(ScenePlayer p) => p.scene.player.transform.position;
	static Animator Rider(ScenePlayer p) => p.scene.player.GetComponentInChildren<Animator>();
	/// <summary>
	/// Picks the first Animator whose name starts with the first mount's name; First throws if no
	/// such Animator exists, so this is only valid while the mount object is in the scene.
	/// </summary>
	static Animator Horse(ScenePlayer p) => Object.FindObjectsOfType<Animator>().First(a => a.name.StartsWith(p.scene.gameData.mountsInfo[0].name));
	/// <summary>
	/// Current progress of an achievement group, read from the player save; used to count hits,
	/// jumps, bumps and purchases.
	/// </summary>
	static int Ach(int id) => PlayerDataHelper.instance.GetAchievementGroupSaveByID(id).currentAmount;
	static UIController Hud => UIController.instance;

	/// <summary>A run on an empty road (no bots or obstacles ahead).</summary>
	static ScenePlayer EmptyRoad()
	{
		// Switching the track off removes every bot and obstacle ahead, so only the player's own
		// movement and inputs change state.
		ScenePlayer p = TestScene.Playing();
		p.scene.track.SetActive(false);
		return p;
	}

	/// <summary>
	/// The first hit, by a cactus, only knocks the rider off the mount; the second hit, now on
	/// foot, is the one that kills and picks the death animation; the tenth of a second lets the
	/// death play out.
	/// </summary>
	static void Die(ScenePlayer p, DeathAnimation how = DeathAnimation.Smash)
	{
		Move(p).Hit(DeathAnimation.Smash, ObstacleType.Cactus);
		Move(p).Hit(how, ObstacleType.Bot);
		p.Frames(0.1f);
	}

	[Fact]
	public void PlayStartsRunOnHorseInMiddleLaneWithSavedMoneyAndFullAmmo()
	{
		// Build leaves the game in the menu; the Play button is what starts the run.
		ScenePlayer p = TestScene.Build();
		p.Execute("press Play");

		Assert.Equal(GameState.STATE_PLAYING, GameController.instance.gameState);
		Assert.Equal(0, Move(p).PlayerPosition);
		Assert.Equal(0f, Pos(p).x);
		Assert.True(Move(p).mounted);
		Assert.True(Rider(p).GetBool("Mount"));
		Assert.Equal(PlayerDataHelper.instance.Gold.ToString(), Hud.goldText.text);
		Assert.Equal(PlayerDataHelper.instance.Crystals.ToString(), Hud.crystalsText.text);
		Assert.Equal("0", Hud.distanceText.text);
		Assert.Equal("6/6", Hud.ammoText.text);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void NewGameAfterDeathResetsPlayerCameraPoolShootingAndMissions()
	{
		// The run is dirtied before restarting: a lane change, a fired bullet, two obstacle hits
		// and four killed enemies, so each value below can be seen going back to its start.
		ScenePlayer p = EmptyRoad();
		p.Execute("swipe right");
		p.Frames(0.5f);
		p.Execute("tap");
		Die(p);
		MissionController.instance.killedEnemies = 4;
		Assert.Equal(2, Ach(AchievementController.ONERUNHIT_OBSTACLE));
		Assert.NotEmpty(Object.FindObjectsOfType<Bullet>());

		p.Execute("press Play");

		Assert.Equal(GameState.STATE_PLAYING, GameController.instance.gameState);
		Assert.True(PlayerController.instance.alive);
		Assert.True(Move(p).mounted);
		Assert.Equal(0, Move(p).PlayerPosition);
		// The new run starts near the track start (z under 1) in the middle lane.
		Assert.True(Pos(p).z < 1f && Pos(p).x == 0f);
		Assert.Equal(0f, p.scene.camera.transform.position.x, 2);
		Assert.Equal("6/6", Hud.ammoText.text);
		Assert.Equal("0", Hud.distanceText.text);
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Assert.Equal(0, MissionController.instance.killedEnemies);
		Assert.Equal(0, Ach(AchievementController.ONERUNHIT_OBSTACLE));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void RunningCoversPlayerSpeedPerStep()
	{
		ScenePlayer p = EmptyRoad();
		float z = Pos(p).z, d = GameController.instance.Distance;

		p.Frames(1f);

		// PlayerSpeed is a distance per physics step of 0.02 s, so one second covers PlayerSpeed /
		// 0.02 units; for example, 0.3 per step gives 15 units per second, and both the position
		// and Distance must grow by that much.
		float expected = GameController.instance.PlayerSpeed / 0.02f;
		Assert.Equal(expected, Pos(p).z - z, 0);
		Assert.Equal(expected, GameController.instance.Distance - d, 0);
		Assert.Equal(((int)GameController.instance.Distance).ToString(), Hud.distanceText.text);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void DistanceHoldsDuringBossFight()
	{
		ScenePlayer p = EmptyRoad();
		// During a boss fight the player keeps moving (more than 7 units in half a second) while
		// Distance stays frozen.
		GameController.instance.BossFightActive = true;
		float z = Pos(p).z, d = GameController.instance.Distance;

		p.Frames(0.5f);

		Assert.True(Pos(p).z - z > 7f);
		Assert.Equal(d, GameController.instance.Distance);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData("left", -1, "HitLeft")]
	[InlineData("right", 1, "HitRight")]
	public void SwipeMovesOneLaneAndBumpsAtTheEdge(string side, int lane, string bump)
	{
		ScenePlayer p = EmptyRoad();
		p.Execute("swipe " + side);
		Assert.Equal(lane, Move(p).PlayerPosition);
		// Right after the swipe the player is partway between lanes, strictly between 0 and 1.5 in
		// size, so the move is animated and not a jump to the new x.
		Assert.True(Mathf.Abs(Pos(p).x) > 0f && Mathf.Abs(Pos(p).x) < LANE);
		p.Frames(0.15f);
		Assert.Equal(lane * LANE, Pos(p).x, 3);

		// A second swipe the same way has no lane beyond ±1, so it only plays the bump triggers on
		// rider and horse, leaving lane and x unchanged.
		p.Execute("swipe " + side);
		p.Frames(0.1f);

		Assert.True(Rider(p).GetTrigger(bump));
		Assert.True(Horse(p).GetTrigger(bump));
		Assert.Equal(lane, Move(p).PlayerPosition);
		Assert.Equal(lane * LANE, Pos(p).x, 3);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(1f, 0.7f, 1, false)]
	[InlineData(-0.7f, 1f, 0, true)]
	public void DiagonalSwipeMovesOnItsLongerAxis(float x, float y, int lane, bool jumps)
	{
		ScenePlayer p = EmptyRoad();
		p.Swipe(new Vector2(x, y));
		Assert.Equal(lane, Move(p).PlayerPosition);
		Assert.Equal(jumps, Rider(p).GetTrigger("Jump"));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void TapShootsButTouchesStartingOverUiAreIgnored()
	{
		ScenePlayer p = EmptyRoad();
		// While the pointer is over UI, both the tap and the swipe are ignored: ammo stays at 6/6
		// and the lane stays 0.
		UnityHost.PointerOverUI = true;
		p.Execute("tap");
		p.Execute("swipe left");
		Assert.Equal("6/6", Hud.ammoText.text);
		Assert.Equal(0, Move(p).PlayerPosition);

		UnityHost.PointerOverUI = false;
		// A tap shoots one round, 6/6 becoming 5/6, and never changes lane.
		p.Execute("tap");

		Assert.Equal("5/6", Hud.ammoText.text);
		Assert.Equal(0, Move(p).PlayerPosition);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void SwipeUpJumpsLandsAndAJumpAskedMidAirWaitsForLanding()
	{
		ScenePlayer p = EmptyRoad();
		p.Execute("swipe up");
		// Swiping up starts the jump on rider and horse at once and counts one jump right away.
		Assert.True(Rider(p).GetTrigger("Jump") && Horse(p).GetTrigger("Jump"));
		Assert.Equal(1, Ach(AchievementController.SIMPLE_JUMP));
		float top = 0;
		bool asked = false;
		// Steps frame by frame until the player is back on the ground; the top == 0 test keeps the
		// loop going on the first frame, before the player has left the ground.
		while (Pos(p).y > 0.01f || top == 0)
		{
			p.Frames(SceneBuilder.FRAME);
			top = System.Math.Max(top, Pos(p).y);
			// Once above 3 units, one more jump is asked for mid-air; the counter must stay at 1
			// until landing.
			if (top > 3f && !asked)
			{
				p.Execute("swipe up");
				asked = true;
			}
		}
		float g = -Physics.gravity.y;
		// Peak height of a launch at JUMP_FORCE under gravity g is v² / (2g); for example, 10 with
		// g = 9.81 gives about 5.1; 0.15 of slack covers frame stepping.
		Assert.Equal(PlayerMovement.JUMP_FORCE * PlayerMovement.JUMP_FORCE / (2 * g), top, 0.15f);
		Assert.Equal(1, Ach(AchievementController.SIMPLE_JUMP));
		p.Frames(0.2f);

		// The jump asked for mid-air starts on landing: within 0.2 s it is counted and the player
		// is above 0.5 again.
		Assert.Equal(2, Ach(AchievementController.SIMPLE_JUMP));
		Assert.True(Pos(p).y > 0.5f);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void SwipeDownSlidesThenStandsAfterSixTenthsOfASecond()
	{
		ScenePlayer p = EmptyRoad();
		p.Execute("swipe down");
		Assert.True(Rider(p).GetTrigger("Down") && Horse(p).GetTrigger("Down"));
		// While sliding this obstacle check returns false, and it still does after 0.45 s.
		Assert.False(Move(p).CheckObstacleHit(false, true, false));
		p.Frames(0.45f);
		Assert.False(Move(p).CheckObstacleHit(false, true, false));

		p.Frames(0.15f);

		// After 0.6 s in all the slide has ended, the same check returns true and the player is
		// back at ground height.
		Assert.True(Move(p).CheckObstacleHit(false, true, false));
		Assert.Equal(0f, Pos(p).y, 2);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void TutorialLocksInputRollsBackOnHitAndEndsSavedPastLastCheckpoint()
	{
		// A fresh folder has no save, so the tutorial runs; its input lock makes the swipe and the
		// tap do nothing.
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		p.Execute("press Play");
		p.Execute("swipe left");
		p.Execute("tap");
		Assert.Equal(0, Move(p).PlayerPosition);
		Assert.Equal("6/6", Hud.ammoText.text);
		while (Pos(p).z < 5f) p.Frames(SceneBuilder.FRAME);

		// A hit during the tutorial does not unmount: the player stays mounted, rolls back to 2
		// units before the first checkpoint, and Distance is set back to 0.
		Move(p).Hit(DeathAnimation.Smash, ObstacleType.Cactus);
		p.Frames(1f);

		Assert.True(Move(p).rollingBack && Move(p).mounted);
		Assert.Equal(TutorialController.instance.checkpoints[0].position.z - 2f, Pos(p).z, 1);
		Assert.Equal(0f, GameController.instance.Distance);
		while (!PlayerDataHelper.instance.TutorialDone && Pos(p).z < 20f) p.Frames(SceneBuilder.FRAME);
		Assert.True(Pos(p).z > TutorialController.instance.checkpoints[1].position.z);
		p.Execute("swipe left");
		Assert.Equal(-1, Move(p).PlayerPosition);
		Assert.Empty(TestScene.Errors);

		// Rebuilding from the same folder reloads the save, which must already record the finished
		// tutorial.
		TestScene.Build(folder);
		Assert.True(PlayerDataHelper.instance.TutorialDone);
		Assert.Empty(TestScene.Errors);
	}
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HitDuringLaneChangeBouncesBackOnlyWhenOldLaneIsClear(bool oldLaneBlocked)
	{
		ScenePlayer p = TestScene.Playing();
		// The center flag decides whether the cactus also blocks the middle lane the player
		// leaves; the player is placed at z = 32 in the middle lane, just before it.
		p.scene.trackPieces.First(t => t.name == "Cactus").GetComponent<ObstaclePosition>().center = oldLaneBlocked;
		p.scene.player.transform.position = new Vector3(0, 0, 32f);
		p.Execute("swipe right");
		// Steps until the player is unmounted or a side bump is counted, with 60 frames as the
		// cap.
		for (int i = 0; i < 60 && Move(p).mounted && Ach(AchievementController.SIDE_BUMP) == 0; i++)
			p.Frames(SceneBuilder.FRAME);
		// With the old lane clear the side hit is only a bump; with it blocked the bounce back is
		// impossible and the cactus hit counts.
		Assert.Equal(oldLaneBlocked ? 0 : 1, Ach(AchievementController.SIDE_BUMP));
		Assert.Equal(oldLaneBlocked ? 1 : 0, Ach(AchievementController.HIT_CACTUS));
		if (!oldLaneBlocked)
		{
			float bumpX = Pos(p).x;
			p.Frames(SceneBuilder.FRAME * 2);
			// Two frames after the bump the player is heading back: x has dropped at least 0.05
			// below the bump point but is not yet at 0.
			Assert.InRange(Pos(p).x, 0.05f, bumpX - 0.05f);
			p.Frames(0.2f);
			Assert.True(Rider(p).GetTrigger("HitLeft"));
			Assert.Equal(0, Move(p).PlayerPosition);
			Assert.Equal(0f, Pos(p).x);
		}
		Assert.Equal(!oldLaneBlocked, Move(p).mounted);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ObstacleUnmountsThenAHitOnFootEndsTheRunAndSavesIt()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		// Marking the tutorial done keeps its input lock and rollback out of this run.
		PlayerDataHelper.instance.TutorialDone = true;
		p.Execute("press Play");
		int gold = PlayerDataHelper.instance.Gold, crystals = PlayerDataHelper.instance.Crystals;
		p.Execute("swipe right");
		// Lane 1 at z = 32 is where the cactus stands, so the next frames run the mounted player
		// into it.
		p.scene.player.transform.position = new Vector3(LANE, 0, 32f);
		p.Frames(0.3f);
		Assert.False(Move(p).mounted);
		Assert.True(Horse(p).GetTrigger("Dead"));
		// Unmounting gives a spell of invincibility and shows the mount slider; the spell has
		// ended 2 s later.
		Assert.True(PlayerController.instance.Invincible);
		Assert.True(Hud.mountSlider.gameObject.activeSelf);
		p.Frames(2f);
		Assert.False(PlayerController.instance.Invincible);
		// Gold and crystals picked up during the run; the rebuild below must add them to the
		// totals saved before the run.
		PlayerController.instance.gold = 7;
		PlayerController.instance.crystals = 2;

		Move(p).Hit(DeathAnimation.Smash, ObstacleType.Bot);
		float z = Pos(p).z;
		p.Frames(0.5f);

		Assert.Equal(GameState.STATE_NONE, GameController.instance.gameState);
		Assert.False(PlayerController.instance.alive);
		Assert.True(Rider(p).GetBool("Dead"));
		// The dead player stops where they fell.
		Assert.Equal(z, Pos(p).z);
		// The distance is logged as not submitted.
		Assert.Contains("Distance " + (long)GameController.instance.Distance + " not submitted", TestScene.Logs);
		Assert.Empty(TestScene.Errors);
		TestScene.Build(folder);
		Assert.Equal(gold + 7, PlayerDataHelper.instance.Gold);
		Assert.Equal(crystals + 2, PlayerDataHelper.instance.Crystals);
	}

	[Theory]
	[InlineData(3f, 3f)]
	[InlineData(1f, 2f)]
	public void MountComesBackAfterRespawnTimeButNotWhileInvincible(float respawn, float remountAt)
	{
		ScenePlayer p = TestScene.Build();
		p.scene.gameData.mountsInfo[0].levels[0].spawnTime = respawn;
		PlayerDataHelper.instance.TutorialDone = true;
		p.Execute("press Play");
		p.scene.track.SetActive(false);
		Move(p).Hit(DeathAnimation.Smash, ObstacleType.Cactus);
		// 0.15 s before the expected moment the player is still on foot; 0.15 s after it, mounted
		// with the slider hidden.
		p.Frames(remountAt - 0.15f);
		Assert.False(Move(p).mounted);
		Assert.Equal(respawn, Hud.mountSlider.maxValue);

		p.Frames(0.3f);

		Assert.True(Move(p).mounted);
		Assert.False(Hud.mountSlider.gameObject.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(ObstacleType.Cactus, false, AchievementController.HIT_CACTUS, 1)]
	[InlineData(ObstacleType.Hole, false, AchievementController.FALL_INTO_HOLE, 1)]
	[InlineData(ObstacleType.Bot, false, AchievementController.KILLED_BY_BOT, 0)]
	[InlineData(ObstacleType.Bot, true, AchievementController.KILLED_BY_BOT, 1)]
	public void HitsCountAchievementsByWhatHit(ObstacleType type, bool onFoot, int achievement, int expected)
	{
		ScenePlayer p = EmptyRoad();
		if (onFoot)
			Move(p).Hit(DeathAnimation.Smash, ObstacleType.Cactus);
		Move(p).Hit(DeathAnimation.Smash, type);
		// On foot means a cactus hit first, so two hits are counted.
		int hits = onFoot ? 2 : 1;
		Assert.Equal(hits, Ach(AchievementController.ONERUNHIT_OBSTACLE));
		Assert.Equal(hits, Ach(AchievementController.TOTALHIT_OBSTACLE));
		Assert.Equal(expected, Ach(achievement));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ReviveDoesNothingUnlessThePlayerIsDead()
	{
		ScenePlayer p = TestScene.Build();
		p.Execute("press Revive");
		Assert.Equal(GameState.STATE_NONE, GameController.instance.gameState);
		p = EmptyRoad();
		p.Execute("press Revive");
		Assert.False(PlayerController.instance.Invincible);
		p.Execute("press Pause");
		p.Execute("press Revive");
		Assert.Equal(GameState.STATE_PAUSED, GameController.instance.gameState);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(DeathAnimation.Fall, true)]
	[InlineData(DeathAnimation.Smash, false)]
	public void ReviveResumesWithThreeSecondsInvincibilityAndJumpsOutOfAFall(DeathAnimation how, bool jumps)
	{
		ScenePlayer p = EmptyRoad();
		Die(p, how);
		float z = Pos(p).z;

		p.Execute("press Revive");
		p.Frames(0.3f);

		Assert.Equal(GameState.STATE_PLAYING, GameController.instance.gameState);
		Assert.True(PlayerController.instance.alive);
		Assert.False(Rider(p).GetBool("Dead"));
		Assert.True(Pos(p).z > z + 3f);
		Assert.Equal(jumps, Pos(p).y > 0.5f);
		// Invincibility lasts about three seconds from the press: still on at 2.9 s, off by 3.1 s.
		p.Frames(2.6f);
		Assert.True(PlayerController.instance.Invincible);
		p.Frames(0.2f);
		Assert.False(PlayerController.instance.Invincible);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void PauseFreezesPlayerBotsBulletsCoinsAndResumeRestoresThem()
	{
		ScenePlayer p = TestScene.Playing();
		// At z = 12 a bot and a coin are ahead; the tap fires a bullet and the swipe up starts a
		// jump, so the bullet, the player's rise and the animations are all in motion before
		// pausing.
		p.scene.player.transform.position = new Vector3(0, 0, 12f);
		p.Frames(0.1f);
		p.Execute("tap");
		p.Execute("swipe up");
		Rigidbody body = p.scene.player.GetComponent<Rigidbody>();
		BotEnemy bot = Object.FindObjectOfType<BotEnemy>();
		Bullet bullet = Object.FindObjectOfType<Bullet>();
		Gold coin = Object.FindObjectOfType<Gold>();
		Vector3 at = Pos(p), shotAt = bullet.transform.position;
		float rise = body.velocity.y;

		p.Execute("press Pause");
		p.Frames(0.5f);

		Assert.Equal(GameState.STATE_PAUSED, GameController.instance.gameState);
		Assert.Equal(at, Pos(p));
		Assert.Equal(shotAt, bullet.transform.position);
		// While paused the player's vertical speed reads 0, and Resume must bring the stored rise
		// back.
		Assert.Equal(0f, body.velocity.y);
		// Pause sets every animator speed to 0 and stops the bot's particle systems; Resume sets
		// the animators back to at least 1.
		Assert.All(new[] { Rider(p), Horse(p), bot.GetComponent<Animator>(), coin.anim }, a => Assert.Equal(0f, a.speed));
		Assert.DoesNotContain(bot.GetComponentsInChildren<ParticleSystem>(), s => s.isPlaying);

		p.Execute("press Resume");

		Assert.Equal(rise, body.velocity.y, 0);
		Assert.True(bullet.transform.position.z > shotAt.z);
		Assert.True(Pos(p).z > at.z);
		Assert.All(new[] { Rider(p), Horse(p), bot.GetComponent<Animator>(), coin.anim }, a => Assert.True(a.speed >= 1f));
		Assert.Empty(TestScene.Errors);
	}

	/// <summary>
	/// A horseshoe level of 1 gives the run a horseshoe; the cactus hit unmounts and 2.1 s lets the
	/// post-unmount invincibility run out, so it cannot mask the horseshoe's own.
	/// </summary>
	static ScenePlayer WithHorseshoe()
	{
		ScenePlayer p = TestScene.Build();
		PlayerDataHelper.instance.TutorialDone = true;
		PlayerDataHelper.instance.SetVariable("HorseShoeLevel", 1);
		p.Execute("press Play");
		p.scene.track.SetActive(false);
		Move(p).Hit(DeathAnimation.Smash, ObstacleType.Cactus);
		p.Frames(2.1f);
		return p;
	}

	[Fact]
	public void HorseshoeMountsWithOneSecondInvincibilityAndRefillsOverItsTime()
	{
		ScenePlayer p = WithHorseshoe();
		// The horseshoe remounts at once with one second of invincibility and disables its button
		// until it refills.
		p.Execute("press Horseshoe");
		Button button = p.Find<Button>("Horseshoe");
		Assert.True(Move(p).mounted);
		Assert.True(PlayerController.instance.Invincible);
		Assert.False(button.interactable);
		p.Frames(1.05f);
		Assert.False(PlayerController.instance.Invincible);

		p.Frames(1.95f);

		// Three seconds after use the fill reads 1 - 3 / HorseShoeTime; for example, a 10 s time
		// gives 0.7.
		Assert.Equal(1f - 3f / PlayerDataHelper.instance.HorseShoeTime, p.Find<Image>("HorseshoeFill").fillAmount, 2);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void HorseshoeDoesNotMountDuringTheBull()
	{
		ScenePlayer p = WithHorseshoe();
		// While the bull is active the horseshoe does not remount and the button stays usable.
		PlayerController.instance.ActivateBull();
		p.Execute("press Horseshoe");
		Assert.False(Move(p).mounted);
		Assert.True(p.Find<Button>("Horseshoe").interactable);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void HorseshoeButtonIsHiddenOnlyForRunsWithoutHorseshoeTime()
	{
		ScenePlayer p = EmptyRoad();
		// With no horseshoe level the button is absent; the level is read when a run starts, so it
		// shows only after the next Play.
		Assert.Null(p.Find<Button>("Horseshoe"));
		Die(p);
		PlayerDataHelper.instance.SetVariable("HorseShoeLevel", 1);

		p.Execute("press Play");

		Assert.NotNull(p.Find<Button>("Horseshoe"));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CameraFollowsBehindAndEasesTowardTheLaneWithCullDistancesSet()
	{
		ScenePlayer p = EmptyRoad();
		CameraFollow cam = CameraFollow.instance;
		p.Execute("swipe right");
		float x = cam.transform.position.x;
		// The camera eases sideways: just after the swipe it is between 0 and the target, LANE *
		// cameraSideModifier, and it reaches it within 0.5 s.
		Assert.True(x > 0f && x < LANE * cam.cameraSideModifier);
		p.Frames(0.5f);
		Assert.Equal(LANE * cam.cameraSideModifier, cam.transform.position.x, 3);
		Assert.Equal(Pos(p).z - cam.cameraZ, cam.transform.position.z, 3);
		// The Shootable layer is culled beyond 120 units.
		Assert.Equal(120f, Camera.main.layerCullDistances[LayerMask.NameToLayer("Shootable")]);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void KickAndBlastShakeOffsetTheCameraThenFade()
	{
		ScenePlayer p = EmptyRoad();
		Transform cam = p.scene.camera.transform;
		// Distance of the camera from its rest point, x = 0 for the middle lane, cameraY up and
		// cameraZ behind the player; any kick or shake shows up as a non-zero value.
		float Offset() => (cam.position - new Vector3(0, CameraFollow.instance.cameraY, Pos(p).z - CameraFollow.instance.cameraZ)).magnitude;
		// Within 0.2 s the kick pushes the camera about one unit off rest, and by 0.45 s it has
		// settled back to 0.
		CameraFollow.instance.KickCamera(0.4f, Vector3.back);
		p.Frames(0.2f);
		Assert.Equal(1f, Offset(), 1);
		p.Frames(0.25f);
		Assert.Equal(0f, Offset(), 3);

		// The shake moves the camera off rest while it runs and has faded out completely by 0.6 s.
		CameraFollow.instance.StartShaking(0f, 0.15f, 0.5f);
		p.Frames(0.1f);
		Assert.True(Offset() > 0f);
		p.Frames(0.5f);
		Assert.Equal(0f, Offset(), 3);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ShadowMountainsReloadLabelFollowAndPassedObstaclesSwitchOff()
	{
		ScenePlayer p = TestScene.Playing();
		Transform shadow = p.Find<FreezeShadowRotation>("PlayerShadow").transform;
		// The shadow is turned on purpose, so the test can see it snapped back to no rotation.
		shadow.rotation = Quaternion.Euler(0, 90, 0);
		GameObject cactus = p.scene.trackPieces.First(t => t.name == "Cactus");
		p.scene.player.transform.position = new Vector3(0, 0, 30f);
		p.Frames(0.1f);
		Assert.True(cactus.activeSelf);

		// After 0.8 s in all the player has passed the cactus at around z = 32, and the passed
		// obstacle is switched off.
		p.Frames(0.7f);

		Assert.False(cactus.activeSelf);
		// The shadow sits at y = -4.5 under the player's x and z.
		Assert.Equal(new Vector3(Pos(p).x, -4.5f, Pos(p).z), shadow.position);
		Assert.Equal(Quaternion.identity, shadow.rotation);
		// The mountains' local z is 127 - z / 10; for example, at z = 40 it is 123.
		Assert.Equal(127f - Pos(p).z / 10f, p.Find<MountainsIncoming>("Mountains").transform.localPosition.z, 2);
		// The reload label follows the ammo text, 0.9 to its right.
		Assert.Equal(Hud.ammoText.transform.position.x + 0.9f, p.Find<UIFollowObject>("ReloadLabel").transform.position.x, 3);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void DeathEffectHatAndRandomObstacleSetTheirPoseWhenEnabled()
	{
		ScenePlayer p = TestScene.Playing();
		p.scene.player.transform.position = new Vector3(0, 0, 20f);
		p.Frames(0.1f);
		BotEnemy bot = Object.FindObjectOfType<BotEnemy>();
		Transform fx = bot.GetComponentInChildren<RestoreTransform>(true).transform;
		// Killing the bot turns on its death effect, whose RestoreTransform puts the local
		// position back to zero whenever it is enabled again.
		bot.TakeDamage(1000);
		Assert.True(fx.gameObject.activeSelf);
		fx.localPosition = Vector3.one;
		fx.gameObject.SetActive(false);
		fx.gameObject.SetActive(true);
		Assert.Equal(Vector3.zero, fx.localPosition);

		GameObject cactus = p.scene.trackPieces.First(t => t.name == "Cactus");
		RandomScaleRotation random = cactus.GetComponent<RandomScaleRotation>();
		// Re-enabling the cactus rolls a uniform scale between 2 and 3 and a yaw between 10 and 20
		// degrees.
		random.minScale = 2f; random.maxScale = 3f; random.minRotation = 10f; random.maxRotation = 20f;
		cactus.SetActive(false);
		cactus.SetActive(true);
		// Yaw in degrees from the forward vector: atan2(x, z) of the facing, converted from
		// radians.
		float scale = cactus.transform.localScale.x, yaw = (float)(System.Math.Atan2(cactus.transform.forward.x, cactus.transform.forward.z) * 180 / System.Math.PI);
		Assert.InRange(scale, 2f, 3f);
		Assert.Equal(Vector3.one * scale, cactus.transform.localScale);
		Assert.InRange(yaw, 10f, 20f);

		GameObject hat = p.scene.gameData.hatInfo[0].itemPrefab;
		// A new copy of the hat takes its characterScales entry as its local scale one frame after
		// it is created.
		hat.GetComponent<HatScaler>().characterScales = new[] { Vector3.one * 1.3f };
		Transform copy = Object.Instantiate(hat).transform;
		p.Frames(SceneBuilder.FRAME);
		Assert.Equal(Vector3.one * 1.3f, copy.localScale);
		Assert.Empty(TestScene.Errors);
	}
}
