using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>The start: the README's session and the buttons it lists.</summary>
public class StartTests
{
	static int Shown(Text text)
	{
		return int.Parse(text.text);
	}

	/// <summary>Finds the control on screen, as a player would, and presses it.</summary>
	static void Press(ScenePlayer p, string name)
	{
		Button button = p.Find<Button>(name);
		Assert.True(button != null || p.Find<Toggle>(name) != null, name + " is not on screen");
		Assert.True(button == null || button.interactable, name + " is not enabled");
		Assert.True(p.Execute("press " + name));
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
		Assert.False(p.Execute("swipe sideways"));
		Assert.Equal(-1, player.PlayerPosition);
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

	[Fact]
	public void EveryListedButtonReachesItsHandler()
	{
		ScenePlayer p = TestScene.Build();
		PlayerDataHelper data = PlayerDataHelper.instance;
		GameObject[] panels = p.scene.panels;
		data.Gold = 100000;
		data.Crystals = 100;

		foreach (string name in new[] { "Main", "Characters", "Boosters", "CrystalShop", "AchievementsPanel", "LevelsPanel", "Settings", "Weapons", "Chest" })
		{
			Press(p, "Open" + name);
			Assert.Equal(new[] { name }, Array.ConvertAll(Array.FindAll(panels, x => x.activeSelf), x => x.name));
		}

		Press(p, "OpenCharacters");
		Press(p, "Character1");
		Press(p, "Skin1");
		Assert.Equal(data.GetCharacterPriceGold(1, 1).ToString(), p.Find<Text>("CharacterPrice").text);
		Press(p, "BuyOrEquip");
		Assert.True(data.CharacterBought(1, 1));

		Press(p, "OpenBoosters");
		foreach (var bonus in p.scene.gameData.bonusInfo)
		{
			int level = data.GetBoosterLevel(bonus.bonusType);
			Press(p, "Buy" + bonus.bonusType);
			Assert.Equal(level + 1, data.GetBoosterLevel(bonus.bonusType));
		}

		Press(p, "OpenCrystalShop");
		int crystals = data.Crystals;
		foreach (int n in new[] { 1, 10, 50 })
			Press(p, "Exchange" + n);
		Assert.Equal(crystals - 61, data.Crystals);
		UnityHost.PurchasesPay = true;
		Press(p, "BuyCrystals");
		UnityHost.PurchasesPay = false;
		Assert.Equal(crystals - 51, data.Crystals);

		Press(p, "OpenLevelsPanel");
		Press(p, "Level1/Easy");
		UIDifficultyButton easy = p.Find<UIDifficultyButton>("Level1/Easy");
		Assert.Same(easy.selectedSprite, easy.buttonImage.sprite);

		Press(p, "OpenSettings");
		AudioMixer mixer = p.Find<MixLevels>("Mixer").masterMixer;
		Press(p, "Mute");
		Press(p, "Reverb");
		p.Execute("slide SFX -20");
		p.Execute("slide Music -30");
		foreach (var (key, value) in new[] { ("MasterVolume", -80f), ("ReverbSend", -80f), ("SFXVolume", -20f), ("MusicVolume", -30f) })
		{
			Assert.True(mixer.GetFloat(key, out float level), key);
			Assert.Equal(value, level);
		}

		Press(p, "OpenMain");
		Press(p, "DailyReward");
		Assert.True(panels[8].activeSelf);
		Assert.NotEqual("", BoxController.instance.rewardText.text);
		Press(p, "OpenMain");
		p.Execute("wait 1.1");
		Press(p, "AdChest");
		Assert.True(panels[8].activeSelf);
		Assert.Contains("Ad Finished", TestScene.Logs);

		// the HUD: the horseshoe is shown only once a level gave one
		data.SetVariable("HorseShoeLevel", 1);
		data.TutorialDone = true;
		Press(p, "OpenMain");
		Press(p, "Play");
		GameController game = GameController.instance;
		Assert.Equal(GameState.STATE_PLAYING, game.gameState);
		Press(p, "Pause");
		Assert.Equal(GameState.STATE_PAUSED, game.gameState);
		Press(p, "Resume");
		Assert.Equal(GameState.STATE_PLAYING, game.gameState);

		PlayerMovement movement = p.scene.player.GetComponent<PlayerMovement>();
		movement.Hit(DeathAnimation.Smash, ObstacleType.Bot);
		Assert.False(movement.mounted);
		Press(p, "Horseshoe");
		Assert.True(movement.mounted);

		movement.Hit(DeathAnimation.Smash, ObstacleType.Bot);
		movement.Hit(DeathAnimation.Smash, ObstacleType.Bot);
		Assert.Equal(GameState.STATE_NONE, game.gameState);
		Press(p, "Revive");
		Assert.Equal(GameState.STATE_PLAYING, game.gameState);
		Assert.True(PlayerController.instance.Invincible);

		PlayerController.instance.AddKill(20);
		Press(p, "Bull");
		Assert.True(PlayerController.instance.BullON);
		Assert.Empty(TestScene.Errors);
	}
}
