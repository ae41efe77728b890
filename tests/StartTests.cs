/*
 * Drives a freshly built scene through scripted commands such as press, swipe, tap and wait, then
 * checks the game's singletons and HUD texts. Each test starts from TestScene, which clears shared
 * statics and uses a new data folder.
 */
using UnityEngine.UI;
using Xunit;

/// <summary>The start: the README's session, a new run's track and what it prints.</summary>
public class StartTests
{
	static int Shown(Text text)
	{
		// int.Parse throws if the HUD shows anything but a plain integer, which fails the test.
		return int.Parse(text.text);
	}

	[Fact]
	public void ReadmeSessionRunsMountedMovesShootsAndCountsDistance()
	{
		ScenePlayer p = TestScene.Build();
		PlayerController player = PlayerController.instance;
		UIController hud = UIController.instance;
		p.Execute("press Bull");
		Assert.False(player.BullON);

		p.Execute("press Play");
		Assert.Equal(GameState.STATE_PLAYING, GameController.instance.gameState);
		Assert.True(p.scene.player.GetComponent<PlayerMovement>().mounted);
		Assert.Equal(0, player.PlayerPosition);

		p.Execute("wait 1");
		int distance = Shown(hud.distanceText);
		p.Execute("swipe left");
		Assert.Equal(-1, player.PlayerPosition);
		// Execute returns false for an unrecognised direction, and the lane stays at -1.
		Assert.False(p.Execute("swipe sideways"));
		Assert.Equal(-1, player.PlayerPosition);
		// The ammo text is read before the tap so the counts before and after the shot can both be
		// checked.
		string ammo = hud.ammoText.text;
		p.Execute("tap");
		Assert.Equal("6/6", ammo);
		Assert.Equal("5/6", hud.ammoText.text);
		p.Execute("wait 2");
		Assert.Equal(-1.5f, player.transform.position.x, 3);
		Assert.True(Shown(hud.distanceText) > distance + 20, hud.distanceText.text);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ATextBackOnScreenIsPrintedAgain()
	{
		ScenePlayer p = TestScene.Build();
		p.Execute("press OpenCharacters");
		Assert.Contains("BuyOrEquip/EquipText: EQUIP", p.Changes());
		p.Execute("press OpenMain");
		// Draining the changes here means the next check only sees texts printed after reopening.
		p.Changes();
		p.Execute("press OpenCharacters");
		Assert.Contains("BuyOrEquip/EquipText: EQUIP", p.Changes());
	}

	[Fact]
	public void ANewRunOfTheSameStartHoldsAllItsCoinsAgain()
	{
		ScenePlayer p = TestScene.Playing();
		MissionController missions = MissionController.instance;
		for (int run = 0; run < 2; run++)
		{
			p.Execute("swipe left");
			p.Frames(3f);
			Assert.Equal(3, missions.totalCash);
			Assert.Equal(3, missions.collectedCash);
			for (int i = 0; i < 3; i++)
				p.scene.player.GetComponent<PlayerMovement>().Hit(DeathAnimation.Smash, ObstacleType.Bot);
			p.Execute("press Play");
		}
		Assert.Empty(TestScene.Errors);
	}
}
