using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu: chests, achievements, levels list, sound, texts, FPS, tips.</summary>
public class MenuTests
{
	static PlayerDataHelper Data => PlayerDataHelper.instance;
	static MenuRewardsManager Rewards => MenuRewardsManager.instance;
	static GameObject AdChest => Rewards.adsRewardButton;

	/// <summary>
	/// Looks up a panel by index and searches inactive children too, so a component can be found
	/// before its panel is opened.
	/// </summary>
	static T On<T>(ScenePlayer p, int panel) where T : Component => p.scene.panels[panel].GetComponentInChildren<T>(true);

	/// <summary>
	/// Names of the active panels, used to check which panel a press leads to.
	/// </summary>
	static string[] Shown(ScenePlayer p) => p.scene.panels.Where(x => x.activeSelf).Select(x => x.name).ToArray();

	/// <summary>Hats owned plus weapon, mount and booster levels: a chest adds exactly one.</summary>
	static int Owned(ScenePlayer p)
	{
		GameData g = p.scene.gameData;
		int n = 0;
		// A bought hat counts as one, and weapon, mount and booster levels are summed rather than
		// counted, so any single upgrade or new hat raises the total by one.
		for (int i = 0; i < g.hatInfo.Count; i++) n += Data.HatBought(i) ? 1 : 0;
		for (int i = 0; i < g.weaponInfo.Count; i++) n += Data.GetWeaponLevel(i);
		for (int i = 0; i < g.mountsInfo.Count; i++) n += Data.GetVehicleLevel(i);
		foreach (var b in g.bonusInfo) n += Data.GetBoosterLevel(b.bonusType);
		return n;
	}

	/// <summary>The first start's daily chest claimed, back on the main panel.</summary>
	static ScenePlayer Claimed(string folder = null)
	{
		// A fresh build offers the daily chest. Claiming it leaves the daily countdown running and
		// the ad chest eligible.
		ScenePlayer p = TestScene.Build(folder);
		p.Execute("press DailyReward");
		p.Execute("press OpenMain");
		return p;
	}

	static float Mixer(string key)
	{
		// GetFloat returns whether the mixer has the parameter, and the key is passed as the
		// assertion message so a missing parameter is named in the failure.
		Assert.True(UnityEngine.Object.FindObjectOfType<MixLevels>().masterMixer.GetFloat(key, out float value), key);
		return value;
	}

	/// <summary>
	/// The notice's vertical slide offset: the tests expect 0 when a notice is fully in and 120
	/// while it waits.
	/// </summary>
	static float NoticeY(UIAchievementCompleted notice) => notice.GetComponent<RectTransform>().anchoredPosition.y;

	// ---- 1, 2: daily and ad chests ----

	[Fact]
	public void DailyChestClaimSavesTheTimeOpensTheChestAndGivesOneReward()
	{
		// A new folder, so the second Build reads only this test's saved claim.
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		// Before any claim, the daily chest is open and pulsing and the ad chest is hidden.
		Assert.True(Rewards.dailyRewardButton.interactable);
		Assert.True(Rewards.dailyRewardButton.GetComponent<UIPulsate>().enabled);
		Assert.False(AdChest.activeSelf);
		int owned = Owned(p);

		p.Execute("press DailyReward");
		Assert.Equal(new[] { "Chest" }, Shown(p));
		Assert.NotEqual("", p.Find<Text>("ChestReward").text);
		Assert.Equal(owned + 1, Owned(p));
		DateTime claimed = Data.LastDailyRewardDate;
		// The claim time is saved as the current time, within 5 seconds of the check.
		Assert.True((DateTime.Now - claimed).TotalSeconds < 5);

		// Rebuilding from the same folder loads the claim time and the reward. The countdown
		// starts just under the 5 h wait, at 04:59:xx, and the button is locked.
		p = TestScene.Build(folder);
		Assert.Equal(claimed, Data.LastDailyRewardDate);
		Assert.Equal(owned + 1, Owned(p));
		Assert.StartsWith("04:59:", p.Find<Text>("DailyRewardTime").text);
		Assert.False(Rewards.dailyRewardButton.interactable);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void DailyChestCountsDownThenUnlocksPulsesAndHidesTheAdChest()
	{
		ScenePlayer p = Claimed();
		// Five hours minus 1:20:05 leaves 3:39:55, and the one simulated second brings the text to
		// 3:39:54.
		Data.LastDailyRewardDate = DateTime.Now - new TimeSpan(1, 20, 5);
		p.Frames(1);
		TimeSpan left = TimeSpan.Parse(p.Find<Text>("DailyRewardTime").text); // a second may pass meanwhile
		Assert.InRange(left, new TimeSpan(3, 39, 53), new TimeSpan(3, 39, 54));
		Assert.False(Rewards.dailyRewardButton.GetComponent<UIPulsate>().enabled);
		// While the daily chest is waiting, the ad chest is shown.
		Assert.True(AdChest.activeSelf);

		// A claim five hours old ends the wait: the timer text is cleared, the button opens and
		// pulses again, and the ad chest hides.
		Data.LastDailyRewardDate = DateTime.Now - TimeSpan.FromHours(5);
		p.Frames(1);
		Assert.Equal("", p.Find<Text>("DailyRewardTime").text);
		Assert.True(Rewards.dailyRewardButton.interactable);
		Assert.True(Rewards.dailyRewardButton.GetComponent<UIPulsate>().enabled);
		Assert.False(AdChest.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void AdChestShowsWhileAnAdIsReadyAndAFinishedAdGivesItsChest()
	{
		ScenePlayer p = Claimed();
		// The ad chest follows UnityHost.AdReady, re-checked during the next second of frames.
		UnityHost.AdReady = false;
		p.Frames(1);
		Assert.False(AdChest.activeSelf);

		UnityHost.AdReady = true;
		p.Frames(1);
		Assert.True(AdChest.activeSelf);
		int owned = Owned(p);
		p.Execute("press AdChest");
		Assert.Equal(new[] { "Chest" }, Shown(p));
		Assert.Equal(owned + 1, Owned(p));
		Assert.NotEqual("", p.Find<Text>("ChestReward").text);
		Assert.False(AdChest.activeSelf);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(true, ShowResult.Skipped)]
	[InlineData(true, ShowResult.Failed)]
	[InlineData(false, ShowResult.Finished)]
	public void AdChestWithoutAFinishedAdGivesNothingAndGoesBackToTheMainPanel(bool ready, ShowResult result)
	{
		ScenePlayer p = Claimed();
		p.Frames(1);
		int owned = Owned(p);
		// Settings is opened first, so a return to Main is visible in the panel list.
		p.Execute("press OpenSettings");
		UnityHost.AdReady = ready;
		UnityHost.AdResult = result;
		Rewards.ShowAd();
		Assert.Equal(new[] { "Main" }, Shown(p));
		Assert.Equal(owned, Owned(p));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void ChestSkipsKindsWithNothingLeftAndShowsNothingOnceAllIsOwned()
	{
		ScenePlayer p = Claimed();
		// Each loop raises the level of whatever upgrade the getter returns until it returns null,
		// which leaves hats as the only kind with anything to give.
		for (Weapon w; (w = Data.GetRandomWeaponUpdate()) != null;) w.level = 5;
		for (Vehicle v; (v = Data.GetRandomVehicleUpdate()) != null;) v.level = 5;
		for (BonusItem b; (b = Data.GetRandomBonusUpdate()) != null;) b.level = 6;
		BoxController box = BoxController.instance;
		int owned = Owned(p);
		// The call is repeated until it names a reward. That reward must be a hat, it must now be
		// owned, and its sprite must be shown.
		do box.SetAdsChestReward(); while (box.rewardText.text == "");
		Assert.Contains(box.rewardText.text, p.scene.gameData.hatInfo.Select(h => h.name));
		Assert.True(Data.HatBought(Data.GetHatId(box.rewardText.text)));
		Assert.Equal(owned + 1, Owned(p));
		Assert.Same(Data.GetHatSprite(box.rewardText.text), box.rewardImage.sprite);
		Assert.True(box.rewardImage.enabled);

		// With every hat bought as well, a daily chest adds nothing, empties the reward text and
		// hides the image.
		for (int i = 0; i < p.scene.gameData.hatInfo.Count; i++)
			Data.BuyHat(i);
		owned = Owned(p);
		box.SetDailyChestReward();
		Assert.Equal(owned, Owned(p));
		Assert.Equal("", box.rewardText.text);
		Assert.False(box.rewardImage.enabled);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 3: achievements ----

	[Fact]
	public void CompletedAchievementsShowOneNoticeAtATimeAndReportToTheSignInStandIn()
	{
		ScenePlayer p = TestScene.Build();
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 250);
		UIAchievementCompleted[] notices = UnityEngine.Object.FindObjectsOfType<UIAchievementCompleted>();
		Assert.Equal(new[] { "Bandit Hunter", "Sheriff" }, notices.Select(n => n.achievementText.text));
		Assert.Contains("Achievement 0 not reported", TestScene.Logs);
		Assert.Contains("Achievement 100 not reported", TestScene.Logs);
		Assert.False(Data.GetAchievementSaveById(100).reported);

		// Notices slide in one at a time. The first is moving at 0.25 s and in place at 1.25 s
		// while the second waits at 120. The first is leaving by 2.75 s and is destroyed by 3.25
		// s, when the second is moving in.
		p.Frames(0.25f);
		Assert.InRange(NoticeY(notices[0]), 1f, 119f);
		p.Frames(1f);
		Assert.Equal(0f, NoticeY(notices[0]));
		Assert.Equal(120f, NoticeY(notices[1]));
		p.Frames(1.5f);
		Assert.InRange(NoticeY(notices[0]), 1f, 119f);
		p.Frames(0.5f);
		Assert.True(notices[0] == null);
		Assert.InRange(NoticeY(notices[1]), 1f, 119f);
		// one destroyed while sliding in lets the next start
		UnityEngine.Object.Destroy(notices[1].gameObject);
		// 750 more kills raise the next notice, which is already sliding 0.25 s later.
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 750);
		p.Frames(0.25f);
		Assert.InRange(NoticeY(UnityEngine.Object.FindObjectOfType<UIAchievementCompleted>()), 1f, 119f);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void AchievementLevelsCompleteAtTheirAmountAndGiveTheirBonuses()
	{
		TestScene.Build();
		CowboyAchievement kills = Data.GetAchievementGroupSaveByID(AchievementController.BOT_KILL);
		float damage = Data.GetCurrentDamageBonus;
		// The first level needs 25 kills: 24 leaves it open, and the 25th completes it and adds 1
		// to the damage bonus.
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 24);
		Assert.False(kills.achievGroup[0].completed);
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 1);
		Assert.Equal(new[] { true, false, false }, kills.achievGroup.Select(a => a.completed));
		Assert.Equal(damage + 1, Data.GetCurrentDamageBonus);

		CowboyAchievement jumps = Data.GetAchievementGroupSaveByID(AchievementController.SIMPLE_JUMP);
		// Setting 200 completes two levels. Setting 5 afterwards lowers the amount but leaves both
		// completed. The shooting speed bonus is those levels' bonuses, 1 and 2, halved and
		// rounded: 1.5 rounds to 2.
		Data.GroupAchievSet(AchievementController.SIMPLE_JUMP, 200);
		Data.GroupAchievSet(AchievementController.SIMPLE_JUMP, 5);
		Assert.Equal(5, jumps.currentAmount);
		Assert.Equal(new[] { true, true, false }, jumps.achievGroup.Select(a => a.completed));
		Assert.Equal(Mathf.RoundToInt((1 + 2) * 0.5f), Data.GetAchievedShootingSpeedBonus);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void UnreportedCompletionsAreSentAgainByCheckAchievementsReported()
	{
		TestScene.Build();
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 25);
		Data.GroupAchievIncrement(AchievementController.SIMPLE_JUMP, 20);
		// Of the two completions, id 2 is marked reported by hand, so the recheck sends only id 0
		// again, and it is again logged as not reported.
		Data.GetAchievementSaveById(2).reported = true;
		TestScene.Logs.Clear();
		Data.CheckAchievementsReported();
		Assert.Equal(new[] { "Achievement 0 not reported" }, TestScene.Logs.Where(l => l.StartsWith("Achievement")));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void OneRunGroupsStartAgainAtEachNewRun()
	{
		ScenePlayer p = TestScene.Build();
		// Play starts a new run: the one-run group's amount returns to 0 while its completed level
		// stays, and the lifetime kill count is kept.
		Data.GroupAchievIncrement(AchievementController.ONERUNHIT_OBSTACLE, 2);
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 1);
		p.Execute("press Play");
		CowboyAchievement oneRun = Data.GetAchievementGroupSaveByID(AchievementController.ONERUNHIT_OBSTACLE);
		Assert.Equal(0, oneRun.currentAmount);
		Assert.True(oneRun.achievGroup[0].completed);
		Assert.Equal(1, Data.GetAchievementGroupSaveByID(AchievementController.BOT_KILL).currentAmount);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 4: achievements panel ----

	static UIAchievementItem Item(ScenePlayer p, int group) =>
		p.scene.panels[4].GetComponentsInChildren<UIAchievementItem>().Single(i => i.ahievementGroupId == group);

	[Fact]
	public void AchievementsPanelShowsEachGroupWithStarsGoalProgressAndBonus()
	{
		ScenePlayer p = TestScene.Build();
		// Thirty kills pass the first level of 25, so the item shows one lit star and the next
		// goal: Sheriff, 30/250, with a +1 DAMAGE bonus.
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 30);
		p.Execute("press OpenAchievementsPanel");
		// Items appear in the same order as the achievement groups in the game data.
		Assert.Equal(p.scene.gameData.achievements.Select(a => a.groupID),
			p.scene.panels[4].GetComponentsInChildren<UIAchievementItem>().Select(i => i.ahievementGroupId));
		UIAchievementItem kills = Item(p, AchievementController.BOT_KILL);
		Assert.Equal(new[] { "StarOn", "StarOff", "StarOff" }, kills.starsImage.Select(s => s.sprite.name));
		Assert.Equal(new[] { "Sheriff", "Kill 250 bandits", "30/250", "+1", "DAMAGE" },
			new[] { kills.achievementName, kills.achievementDescription, kills.achievementProgress, kills.statsBonusText, kills.statsBonusNameText }.Select(t => t.text));
		Assert.Equal(250f, kills.progressSlider.maxValue);
		Assert.Equal(30f, kills.progressSlider.value);
		Assert.Equal(new[] { true, false, false }, Item(p, AchievementController.NOSHOOTING_RUN).starsImage.Select(s => s.gameObject.activeSelf));

		// The panel is reopened after 220 more kills, 250 in all, and the same item moves on to
		// Marshal with +3.
		p.Execute("press OpenMain");
		Data.GroupAchievIncrement(AchievementController.BOT_KILL, 220);
		p.Execute("press OpenAchievementsPanel");
		Assert.Equal("Marshal", kills.achievementName.text);
		Assert.Equal("+3", kills.statsBonusText.text);
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(AchievementController.BUY_VEHICLE, 1, "Rancher", "1/1", "+1", "SPEED")]
	[InlineData(AchievementController.HIT_CACTUS, 5, "Cactus Hugger", "5/25", "+1", "AMMO")]
	[InlineData(AchievementController.RELOAD, 20, "Quick Hands", "20/200", "+1", "RELOAD")]
	[InlineData(AchievementController.UNLOCK_HAT, 1, "Hat Collector", "1/3", "+1", "ALL STATS")]
	[InlineData(AchievementController.SIDE_BUMP, 0, "Bumper", "0/10", "+0", "RELOAD")]
	public void AchievementItemShowsTheNextGoalOrTheLastOneAndTheBonus(int group, int amount, string name, string progress, string bonus, string bonusName)
	{
		ScenePlayer p = TestScene.Build();
		// Each case sets one group's amount. A group that has met its goal, as at 1/1, keeps
		// showing its last goal, while an untouched group shows +0.
		Data.GroupAchievSet(group, amount);
		p.Execute("press OpenAchievementsPanel");
		UIAchievementItem item = Item(p, group);
		Assert.Equal(new[] { name, progress, bonus, bonusName },
			new[] { item.achievementName, item.achievementProgress, item.statsBonusText, item.statsBonusNameText }.Select(t => t.text));
		Assert.Empty(TestScene.Errors);
	}

	// ---- 5, 9: levels list and the element disabler ----

	static UIDifficultyButton Button(ScenePlayer p, string path) => p.Find<UIDifficultyButton>(path);

	[Fact]
	public void LevelsListShowsEachLevelWithItsLookAndDifficultyButtons()
	{
		ScenePlayer p = TestScene.Build();
		// Level1 is saved at difficulty 3 and Level5 at difficulty 1. The second level data in the
		// list is marked infinite, and the expected rows have no Level2.
		Data.GetLevelSaveData("Level1").levelDifficulty = 3;
		Data.GetLevelSaveData("Level5").levelDifficulty = 1;
		p.scene.levelList.transform.GetChild(1).GetComponent<LevelData>().infinite = true;
		p.Execute("press OpenLevelsPanel");
		Transform list = On<UIFillLevelsList>(p, 5).transform;
		Assert.Equal(new[] { "Level1", "Level3", "Level4", "Level5", "Level6", "Level7", "Level8", "Level9", "Level10" },
			Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name));
		Assert.Equal(new[] { "SandOn", "SandOff", "SandOff", "CanyonOn", "CanyonOff", "CanyonOff", "CaveOff", "CaveOff", "CaveOff" },
			Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<Image>().sprite.name));

		// Each tuple gives the expected star, clickability and sprite: Level1 has every difficulty
		// open with Easy and Medium starred, while Level5 has only Easy open and none starred.
		foreach (var (path, star, open, sprite) in new[] { ("Level1/Easy", true, true, "DifficultyOn"), ("Level1/Medium", true, true, "DifficultyOn"),
			("Level1/Hard", false, true, "DifficultyOn"), ("Level5/Easy", false, true, "DifficultyOn"), ("Level5/Medium", false, false, "DifficultyOff") })
		{
			UIDifficultyButton b = Button(p, path);
			Assert.True(star == b.starImage.enabled && open == b.button.interactable && sprite == b.buttonImage.sprite.name, path);
		}

		// Selecting a difficulty shows DifficultySelected with white text. Selecting another
		// returns the first to DifficultyOn with black text and leaves locked buttons on
		// DifficultyOff.
		p.Execute("press Level1/Hard");
		Assert.Equal("DifficultySelected", Button(p, "Level1/Hard").buttonImage.sprite.name);
		Assert.Equal(Color.white, Button(p, "Level1/Hard").buttonText.color);
		p.Execute("press Level5/Easy");
		Assert.Equal("DifficultySelected", Button(p, "Level5/Easy").buttonImage.sprite.name);
		Assert.Equal("DifficultyOn", Button(p, "Level1/Hard").buttonImage.sprite.name);
		Assert.Equal(Color.black, Button(p, "Level1/Hard").buttonText.color);
		Assert.Equal("DifficultyOff", Button(p, "Level5/Medium").buttonImage.sprite.name);
		p.Execute("press OpenMain");
		// Play uses the last selection, Level5 Easy, so a spawned bot starts at its max health
		// times 1.4, rounded.
		p.Execute("press Play");
		p.Frames(1f);
		BotEnemy bot = UnityEngine.Object.FindObjectsOfType<BotEnemy>().First();
		Assert.Equal(Mathf.RoundToInt(bot.maxHealth * 1.4f), bot.health); // Level5's multiplier
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void LevelsListTurnsLayoutOffAndHidesRowsOutsideTheCanvas()
	{
		ScenePlayer p = TestScene.Build();
		p.Execute("press OpenLevelsPanel");
		Transform list = On<UIFillLevelsList>(p, 5).transform;
		Assert.True(list.GetComponent<VerticalLayoutGroup>().enabled);
		// After one frame the list has been laid out and its layout components are switched off.
		p.Frames(SceneBuilder.FRAME);
		Assert.False(list.GetComponent<VerticalLayoutGroup>().enabled);
		Assert.False(list.GetComponent<ContentSizeFitter>().enabled);
		Assert.False(list.GetChild(0).GetComponent<LayoutElement>().enabled);
		Func<string> visible = () => string.Concat(Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject.activeSelf ? "1" : "0"));
		// Only rows inside the canvas are active: the first seven of ten.
		Assert.Equal("1111111000", visible());

		((RectTransform)list).anchoredPosition = new Vector2(0, 600);
		p.Frames(SceneBuilder.FRAME);
		Assert.Equal("0111111110", visible());
		Assert.Equal(450f, ((RectTransform)list.GetChild(1)).anchoredPosition.y);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 6: sound settings ----

	[Fact]
	public void MuteIsSavedAndASecondStartRestoresIt()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		p.Execute("press OpenSettings");
		// The Mute toggle starts on in a fresh save. Pressing it writes -80 to both the mixer and
		// PlayerPrefs.
		Assert.True(p.Find<Toggle>("Mute").isOn);
		p.Execute("press Mute");
		Assert.Equal(-80f, Mixer("MasterVolume"));
		Assert.Equal(-80f, PlayerPrefs.GetFloat("MasterVolume"));

		// A rebuild restores -80 from PlayerPrefs and shows the toggle off. Pressing it again
		// writes 0 to both places.
		p = TestScene.Build(folder);
		Assert.Equal(-80f, Mixer("MasterVolume"));
		p.Execute("press OpenSettings");
		Assert.False(p.Find<Toggle>("Mute").isOn);
		Assert.Equal(-80f, PlayerPrefs.GetFloat("MasterVolume"));
		p.Execute("press Mute");
		Assert.Equal(0f, Mixer("MasterVolume"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("MasterVolume"));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void SlidersSetAndSaveTheMixerAndReverbTogglesTheSend()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		p.Execute("press OpenSettings");
		p.Execute("slide SFX -20");
		p.Execute("slide Music -30");
		// The first Reverb press sends -80 to ReverbSend, and the second restores
		// MixLevels.reverbValue.
		p.Execute("press Reverb");
		Assert.Equal(new[] { -20f, -30f, -80f }, new[] { Mixer("SFXVolume"), Mixer("MusicVolume"), Mixer("ReverbSend") });
		p.Execute("press Reverb");
		Assert.Equal(UnityEngine.Object.FindObjectOfType<MixLevels>().reverbValue, Mixer("ReverbSend"));

		// The rebuild shows that both slider values were saved to PlayerPrefs.
		TestScene.Build(folder);
		Assert.Equal(new[] { -20f, -30f }, new[] { PlayerPrefs.GetFloat("SFXVolume"), PlayerPrefs.GetFloat("MusicVolume") });
		Assert.Empty(TestScene.Errors);
	}

	// ---- 7: localized texts ----

	[Fact]
	public void LocalizedTextReplacesKeysKeepsTheRestAndFollowsLocalize()
	{
		ScenePlayer p = TestScene.Build();
		Text label = p.Find<Text>("PlayLabel");
		Assert.Equal("PLAY", label.text);
		LocalizedItem item = label.GetComponent<LocalizedItem>();

		// Keys beginning with @ are replaced by their text and the parts joined by + are
		// concatenated. The double space after LEVEL comes out single, and the unknown @NOKEY
		// stays as written.
		item.localizationContent = "@LEVEL  2+@LOCKED+!+@NOKEY";
		EventManager.TriggerEvent("Localize");
		Assert.Equal("LEVEL 2LOCKED!@NOKEY", label.text);

		// An inactive label ignores Localize and picks up its new content when it is activated
		// again.
		label.gameObject.SetActive(false);
		item.localizationContent = "@EASY";
		EventManager.TriggerEvent("Localize");
		Assert.Equal("LEVEL 2LOCKED!@NOKEY", label.text);
		label.gameObject.SetActive(true);
		Assert.Equal("EASY", label.text);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 8: FPS display ----

	static Color FpsColor(ScenePlayer p)
	{
		FPSDisplay fps = p.scene.canvas.GetComponent<FPSDisplay>();
		// The style field is private, so reflection reads it to get the label's text colour.
		GUIStyle style = (GUIStyle)typeof(FPSDisplay).GetField("style", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fps);
		return style.normal.textColor;
	}

	[Theory]
	[InlineData(1f / 60f, "60", "green")]
	[InlineData(0.05f, "20", "red")]
	[InlineData(0.2f, "5", "yellow")]
	public void FpsLabelShowsTheAveragedFrameRateInItsColour(float frame, string label, string colour)
	{
		ScenePlayer p = TestScene.Build();
		// Runs about 1.2 s of equal frames, and the single label is the averaged rate: 1/60 s
		// frames give 60 in green, 0.05 s gives 20 in red and 0.2 s gives 5 in yellow.
		for (float t = 0; t < 1.2f; t += frame)
			UnityHost.RunFrame(frame);
		Assert.Equal(new[] { label }, UnityHost.GuiLabels);
		Color expected = colour == "green" ? Color.green : colour == "red" ? Color.red : Color.yellow;
		Assert.Equal(expected, FpsColor(p));
		Assert.Empty(TestScene.Errors);
	}

	// ---- 10: tips ----

	[Fact]
	public void RandomTipIsOneOfTheDataTipsOrEmptyWithoutTips()
	{
		ScenePlayer p = TestScene.Build();
		// With tips present, the result is one of them; once the list is cleared, it is the empty
		// string rather than an error.
		Assert.Contains(Data.GetRandomTip(), p.scene.gameData.tips);
		p.scene.gameData.tips.Clear();
		Assert.Equal("", Data.GetRandomTip());
		Assert.Empty(TestScene.Errors);
	}
}
