/*
 * Tests for saving and loading player.dat and for the shops: characters, weapons, mounts, hats,
 * boosters and the crystal shop. Each test builds a scene, often in a fresh folder so that a
 * second Build reads what the first wrote, then drives the shop buttons or calls PlayerDataHelper
 * methods directly and checks gold, crystals, prices and achievement progress. Save bytes are
 * decoded and encoded by the same XOR with PlayerData's private key over BinaryFormatter output,
 * which lets a test edit a save file and write it back. The values asserted when no save exists
 * are 500 gold and 5 crystals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The save file and the shops (characters, weapons, mounts, hats, boosters, crystals).</summary>
public class ShopTests
{
	static PlayerDataHelper H => PlayerDataHelper.instance;
	static int Progress(int group) => H.GetAchievementGroupSaveByID(group).currentAmount;
	/// <summary>
	/// Application.persistentDataPath points at the folder given to TestScene.Build, so this is the
	/// save file of the current test.
	/// </summary>
	static string SaveFile => Path.Combine(Application.persistentDataPath, "player.dat");

	// player.dat as the game writes it: BinaryFormatter bytes XOR-ed with PlayerData's key.
	static byte[] Xor(byte[] bytes)
	{
		// Reads the private static key field through reflection. Byte i is XOR-ed with key
		// character i mod key length, and applying the same XOR twice gives the input back, so one
		// method serves both directions.
		string key = (string)typeof(PlayerData).GetField("enckey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		return bytes.Select((b, i) => (byte)(b ^ (byte)key[i % key.Length])).ToArray();
	}

	/// <summary>
	/// Undoes the XOR, then deserializes the save object.
	/// </summary>
	static PlayerDataStorageV1 Decode(byte[] bytes) => (PlayerDataStorageV1)new BinaryFormatter().Deserialize(new MemoryStream(Xor(bytes)));

	static byte[] Encode(PlayerDataStorageV1 save)
	{
		MemoryStream ms = new MemoryStream();
		new BinaryFormatter().Serialize(ms, save);
		return Xor(ms.ToArray());
	}

	static Button Btn(ScenePlayer p, string name) => p.Find<Button>(name);
	static RandomizedSound MenuSound() => UIMenuController.instance.GetComponent<RandomizedSound>();

	// ---- 1. save and load ----

	[Fact]
	public void SecondStartReadsWhatTheFirstStored()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		// Buying a magnet writes the save: the file must hold exactly the bytes PlayerData
		// encrypts.
		p.Execute("press OpenBoosters");
		p.Execute("press BuyMagnet");
		Assert.Equal(PlayerData.instance.GetEncryptedDataInBytes(), File.ReadAllBytes(SaveFile));

		p = TestScene.Build(folder);
		p.Execute("press OpenBoosters");
		// The restart sees the purchase: 500 - 300 leaves 200 gold, and the magnet's next level is
		// priced 600.
		Assert.Equal(200, H.Gold);
		Assert.Equal("600", p.Find<Text>("PriceMagnet").text);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void LoadBringsAnOldSaveInLineWithTheGameData()
	{
		string folder = TestScene.NewFolder();
		TestScene.Build(folder);
		GameData game = PlayerData.instance.gameDataScriptableObject;
		// The save just written is decoded and turned into an outdated one: a variable removed, an
		// unknown one added, a value lowered, and lists shortened, reordered or extended with
		// unknown entries.
		PlayerDataStorageV1 old = Decode(PlayerData.instance.GetEncryptedDataInBytes());
		old.variables.RemoveAll(v => v.variableId == "Crystals");
		old.variables.Add(new VariableStorage("Retired", 7));
		old.variables[old.variables.FindIndex(v => v.variableId == "MaxLvlWeaponBonusChance")] = new VariableStorage("MaxLvlWeaponBonusChance", 0);
		old.levelProgress[1].levelDifficulty = 2;
		old.levelProgress.Reverse();
		old.levelProgress.RemoveAt(0);
		old.weapons[2].unlocked = true;
		old.weapons[2].level = 3;
		old.weapons.Reverse();
		old.weapons.Add(new Weapon("Musket", true));
		old.players.RemoveAt(0);
		old.players[0].skins.RemoveAt(1);
		old.players[0].skins.Reverse();
		old.vehicles.Reverse();
		old.hats.RemoveAt(2);
		old.bonuses.Reverse();
		old.achievements.RemoveAt(3);
		old.achievements[0].achievGroup.Reverse();
		File.WriteAllBytes(SaveFile, Encode(old));

		// Loading fills the missing Crystals with the default 5 and keeps MaxLvlWeaponBonusChance
		// at 2 although the save held 0.
		TestScene.Build(folder);
		Assert.Equal(5, H.Crystals);
		Assert.Equal(2, H.MaxLvlWeaponBonusChance);
		Assert.Equal(2, H.MaxLevelOpened());
		// Entries are matched by name, not position: weapon 2's level 3 survives the list being
		// reversed.
		Assert.Equal(3, H.GetWeaponLevel(2));
		Assert.True(H.CharacterBought(0, 0));
		PlayerDataStorageV1 now = Decode(PlayerData.instance.GetEncryptedDataInBytes());
		Assert.DoesNotContain(now.variables, v => v.variableId == "Retired");
		// After loading, every list follows the game data's order and names, with unknown entries
		// dropped and missing ones added back.
		Assert.Equal(game.levelInfo.Select(l => l.levelName), now.levelProgress.Select(l => l.levelName));
		Assert.Equal(game.weaponInfo.Select(w => w.name), now.weapons.Select(w => w.name));
		Assert.Equal(game.mountsInfo.Select(m => m.name), now.vehicles.Select(m => m.name));
		Assert.Equal(game.playersInfo.SelectMany(c => c.skins).Select(s => s.name), now.players.SelectMany(c => c.skins).Select(s => s.name));
		Assert.Equal(game.hatInfo.Select(h => h.name), now.hats.Select(h => h.name));
		Assert.Equal(game.bonusInfo.Select(b => b.name), now.bonuses.Select(b => b.name));
		Assert.Equal(game.achievements.SelectMany(a => a.achievGroup).Select(a => a.achievementId), now.achievements.SelectMany(a => a.achievGroup).Select(a => a.achievementId));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CorruptSaveIsLoggedAndTheGameStartsFromTheDefaults()
	{
		string folder = TestScene.NewFolder();
		// Three bytes cannot be a save, so loading logs "Save corrupt!" and starts from the
		// defaults: 500 gold and a magnet at 300.
		File.WriteAllBytes(Path.Combine(folder, "player.dat"), new byte[] { 1, 2, 3 });
		ScenePlayer p = TestScene.Build(folder);
		Assert.Contains(TestScene.Logs, l => l.StartsWith("Save corrupt!"));
		p.Execute("press OpenBoosters");
		Assert.Equal(500, H.Gold);
		Assert.Equal("300", p.Find<Text>("PriceMagnet").text);
		Assert.Empty(TestScene.Errors);
	}

	// With or without a save, every reset brings the scene's defaults back.
	[Theory, InlineData(true), InlineData(false)]
	public void ResetDataGoesBackToTheScenesDefaults(bool hadSave)
	{
		string folder = TestScene.NewFolder();
		if (hadSave)
		{
			// With hadSave the folder holds a stored save before the scene under test is built.
			TestScene.Build(folder);
			PlayerData.instance.StorePlayerData();
		}
		TestScene.Build(folder);
		H.Gold = 1234;
		// Resetting twice in a row must give 500 both times, and the restart afterwards must also
		// read 500.
		PlayerData.instance.ResetData();
		Assert.Equal(500, H.Gold);
		H.Gold = 1234;
		PlayerData.instance.ResetData();
		Assert.Equal(500, H.Gold);
		TestScene.Build(folder);
		Assert.Equal(500, H.Gold);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CloudBytesReplaceTheDataForGettersPurchasesAndStores()
	{
		TestScene.Build();
		H.Gold = 5000;
		H.BuyHat(1);
		// These bytes are the first scene's data: 5000 gold less the 1500 hat is 3500 gold, with
		// hat 1 owned.
		byte[] cloud = PlayerData.instance.GetEncryptedDataInBytes();

		string folder = TestScene.NewFolder();
		TestScene.Build(folder);
		// Unreadable cloud bytes are logged and the local data stays; null leaves it unchanged
		// too.
		PlayerData.instance.ProcessDataFromCloud(new byte[] { 1, 2, 3 });
		Assert.Contains(TestScene.Logs, l => l.StartsWith("Error while loading saved game"));
		Assert.Equal(500, H.Gold);
		PlayerData.instance.ProcessDataFromCloud(null);
		Assert.Equal(500, H.Gold);
		// Valid cloud bytes replace the data, so getters show 3500 gold and the hat, and the next
		// purchase builds on that data.
		PlayerData.instance.ProcessDataFromCloud(cloud);
		Assert.Equal(3500, H.Gold);
		Assert.True(H.HatBought(1));
		H.BuyHat(2);

		// The restart reads both hats and 500 gold, so the purchase after the cloud load was
		// stored.
		TestScene.Build(folder);
		Assert.Equal(500, H.Gold);
		Assert.True(H.HatBought(1) && H.HatBought(2));
		Assert.Empty(TestScene.Errors);
	}

	// ---- 2. variables ----

	[Fact]
	public void MaxLvlWeaponBonusChanceNeverFalls()
	{
		TestScene.Build();
		// Setting a lower value leaves the higher one in place.
		H.MaxLvlWeaponBonusChance = 5;
		H.MaxLvlWeaponBonusChance = 1;
		Assert.Equal(5, H.MaxLvlWeaponBonusChance);
	}

	// ---- 3. characters tab ----

	[Fact]
	public void CharactersTabBuysAndEquipsASkin()
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		// The shop preview shows the current weapon, the shotgun for 3, in the character's hand.
		H.CurrentWeapon = 3;
		H.Gold = 3500;
		p.Execute("press OpenCharacters");
		Animator preview = p.Find<Animator>("Cowboy Shop(Clone)");
		Assert.Equal(3f, preview.GetFloat("SelectedWeapon"));
		Assert.Equal("Shotgun(Clone)", preview.GetComponent<CharacterSlots>().weaponSlot.GetChild(0).name);
		Button action = Btn(p, "BuyOrEquip");
		Assert.True(p.Find<Text>("EquipText") != null && p.Find<Text>("BuyText") == null);
		// The equipped skin shows Equip with the button disabled, since it is already worn.
		Assert.False(action.interactable);

		p.Execute("press Skin1");
		Assert.Equal("3000", p.Find<Text>("CharacterPrice").text);
		Assert.Equal("2", p.Find<Text>("CharacterPriceCrystals").text);
		Assert.NotNull(p.Find<Text>("BuyText"));
		// Skin 1 costs 3000 gold and 2 crystals, so 3500 gold and the 5 default crystals drop to
		// 500 and 3.
		p.Execute("press BuyOrEquip");
		Assert.Equal(500, H.Gold);
		Assert.Equal(3, H.Crystals);
		Assert.Equal(1, Progress(AchievementController.BUY_CHARACTER));
		Assert.Equal("500", p.Find<Text>("Money").text);

		// An owned skin shows price 0 and Equip; after equipping, reselecting it disables the
		// button.
		p.Execute("press Skin1");
		Assert.Equal("0", p.Find<Text>("CharacterPrice").text);
		Assert.True(p.Find<Text>("EquipText") != null && action.interactable);
		p.Execute("press BuyOrEquip");
		Assert.True(action.interactable);
		p.Execute("press Skin1");
		Assert.False(action.interactable);
		p.Execute("press Character1");
		Assert.NotNull(p.Find<Animator>("Cowgirl Shop(Clone)"));

		TestScene.Build(folder);
		// The equipped skin survives a restart.
		Assert.Equal("CowboyDesert", H.GetCurrentPlayerSkinPrefab().name);
		Assert.Empty(TestScene.Errors);
	}

	/// <summary>
	/// Each row lacks exactly one of skin 1's prices: one gold short, or one crystal short.
	/// </summary>
	[Theory, InlineData(2999, 2), InlineData(3000, 1)]
	public void CharacterBuyNeedsBothPrices(int gold, int crystals)
	{
		ScenePlayer p = TestScene.Build();
		H.Gold = gold;
		H.Crystals = crystals;
		p.Execute("press OpenCharacters");
		p.Execute("press Skin1");
		Assert.False(Btn(p, "BuyOrEquip").interactable);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 4. weapons ----

	[Fact]
	public void WeaponIsBoughtThenUpgradedToLevelFive()
	{
		TestScene.Build();
		H.Gold = 100000;
		H.Crystals = 100;
		H.UnlockLevel("Level2");
		// Unlocking Level2 is enough for CanBuyWeapon(3) with ample gold and crystals.
		Assert.True(H.CanBuyWeapon(3));
		Assert.Equal(1000, H.GetWeaponCurrentPriceGold(1));
		Assert.Equal(2, H.GetWeaponCurrentPriceCrystals(1));
		H.BuyWeapon(1);
		Assert.True(H.WeaponBought(1));
		// Buying weapon 1 takes 1000 gold and 2 crystals, counts one upgrade bought, and brings
		// the pistols group to 2.
		Assert.Equal(new[] { 99000, 98, 1, 2 }, new[] { H.Gold, H.Crystals, H.UpgradesBought, Progress(AchievementController.BUY_ALL_PISTOLS) });
		Assert.Equal(400 + 50, H.GetWeaponCurrentPriceGold(1));
		for (int i = 0; i < 4; i++)
			H.BuyWeapon(1);
		// Upgrade prices go from 450 after buying to 2250 after four more upgrades, and the
		// crystal price stays 2.
		Assert.Equal(2000 + 5 * 50, H.GetWeaponCurrentPriceGold(1));
		Assert.Equal(2, H.GetWeaponCurrentPriceCrystals(1));
		Assert.Equal(0, Progress(AchievementController.UPGRADE_PISTOLS));
		// The fifth upgrade reaches level 5, completes the pistol upgrade achievement and makes
		// the weapon free of price and no longer buyable.
		H.BuyWeapon(1);
		Assert.Equal(5, H.GetWeaponLevel(1));
		Assert.Equal(1, Progress(AchievementController.UPGRADE_PISTOLS));
		Assert.Equal(0, H.GetWeaponCurrentPriceGold(1) + H.GetWeaponCurrentPriceCrystals(1));
		Assert.False(H.CanBuyWeapon(1));
		Assert.Empty(TestScene.Errors);
	}

	[Theory, InlineData(""), InlineData("previous"), InlineData("level"), InlineData("gold"), InlineData("crystals")]
	public void WeaponNeedsThePreviousOfItsGroupBothPricesAndTheLevels(string missing)
	{
		TestScene.Build();
		H.Gold = 5000;
		// Each row leaves out one requirement: the previous weapon of the group, the Level3
		// unlock, one gold or one crystal of weapon 2's price; only the empty row meets them all.
		if (missing != "previous")
			H.BuyWeapon(1);
		if (missing != "level")
			H.UnlockLevel("Level3");
		H.Gold = H.GetWeaponCurrentPriceGold(2) - (missing == "gold" ? 1 : 0);
		H.Crystals = 4 - (missing == "crystals" ? 1 : 0);
		Assert.Equal(missing == "", H.CanBuyWeapon(2));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void WeaponUpgradesGiveTheirGroupsBonus()
	{
		TestScene.Build();
		// Two upgrades each of weapons 1, 4, 7 and 10; the totals and per-weapon bonuses are read
		// back below.
		foreach (int id in new[] { 1, 1, 4, 4, 7, 7, 10, 10 })
			H.UpgradeWeapon(id);
		Assert.Equal(new[] { 1f, 1f, 1f, 2f }, new[] { H.GetUpdatesSpeedBonus(), H.GetUpdatesReloadBonus(), H.GetUpdatesAmmoBonus(), H.GetUpdatesDamageBonus() });
		Assert.Equal(2f, H.GetUpdatesSpeedBonus(1), 3);
		Assert.Equal(4f, H.GetUpdatesDamageBonus(10), 3);
		Assert.Equal(1f, H.GetUpdatesReloadBonus(7), 3);
		for (int i = 0; i < 5; i++)
			H.UpgradeWeapon(0);
		Assert.Equal(6f, H.GetUpdatesSpeedBonus(0), 3);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 5. mounts ----

	[Fact]
	public void MountIsBoughtLevelledAndMaxed()
	{
		TestScene.Build();
		Assert.Equal(1000, H.GetVehiclePriceGold(0));
		// Mount 1 costs 5000 gold and 5 crystals, out of reach with the 500 default gold.
		Assert.Equal(new[] { 5000, 5 }, new[] { H.GetVehiclePriceGold(1), H.GetVehiclePriceCrystals(1) });
		Assert.False(H.CanBuyVehicle(1));
		H.Gold = 7000;
		H.BuyVehicle(1);
		Assert.True(H.VehicleBought(1));
		// 7000 gold buys it, leaving 2000 and no crystals; its first level then costs 2000 gold
		// and no crystals.
		Assert.Equal(new[] { 2000, 0, 1, 2000, 0 }, new[] { H.Gold, H.Crystals, Progress(AchievementController.BUY_VEHICLE), H.GetVehiclePriceGold(1), H.GetVehiclePriceCrystals(1) });
		H.BuyVehicle(1);
		// The second BuyVehicle levels up the owned mount, spending the last 2000, without
		// counting BUY_VEHICLE again.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { H.GetVehicleLevel(1), H.Gold, Progress(AchievementController.BUY_VEHICLE) });
		Assert.Equal(16f, H.GetVehicleRespawn(1));
		Assert.Equal(14f, H.GetVehicleRespawn(1, 1));
		Assert.Equal(2, H.GetVehicleDamageBonus(1));
		// The upgrades reach level 5 with no gold left, so the price is 0 and the mount can no
		// longer be bought.
		for (int i = 0; i < 4; i++)
			H.UpgradeVehicle(1);
		Assert.Equal(new[] { 5, 0, 0, 0, 10 }, new[] { H.GetVehicleLevel(1), H.Gold, H.GetVehiclePriceGold(1), H.GetVehiclePriceCrystals(1), H.GetVehicleShootingBonus(1) });
		Assert.False(H.CanBuyVehicle(1));
		Assert.Equal(8f, H.GetVehicleRespawn(1, 1));
		Assert.Equal("Horse", H.GetRandomVehicleUpdate().name);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 6. hats ----

	[Fact]
	public void HatsBoughtOrFromTheChestCountForBonusesAndTheAchievement()
	{
		TestScene.Build();
		// With no hats bought the damage bonus and the unlock count are 0; hat 4 costs 6000 gold
		// and 1 crystal.
		Assert.Equal(new[] { 0, 1, 0 }, new[] { H.GetHatDamageBonus(), H.GetHatAmmoBonus(1), Progress(AchievementController.UNLOCK_HAT) });
		Assert.Equal(new[] { 6000, 1 }, new[] { H.GetHatPriceGold(4), H.GetHatPriceCrystals(4) });
		Assert.False(H.CanBuyHat(1));
		H.Gold = 1500;
		Assert.True(H.CanBuyHat(1));
		H.BuyHat(1);
		Assert.True(H.HatBought(1));
		// Hat 1 costs 1500 gold, all of it after setting 1500; once owned it cannot be bought
		// again, however much gold there is.
		Assert.Equal(new[] { 0, 1, 1, 1 }, new[] { H.Gold, Progress(AchievementController.UNLOCK_HAT), H.GetHatReloadBonus(), H.GetHatShootingBonus() });
		H.Gold = 100000;
		Assert.False(H.CanBuyHat(1));

		Hat chest;
		// The chest draw is repeated past Sombrero; the draw must never return CowboyHat.
		do chest = H.GetRandomHat(); while (chest.name == "Sombrero");
		Assert.NotEqual("CowboyHat", chest.name);
		// Unlocking from the chest counts toward the achievement and the damage bonus like a
		// purchase.
		H.UnlockHat(chest);
		Assert.True(H.HatBought(H.GetHatId(chest.name)));
		Assert.Equal(new[] { 2, 2 }, new[] { Progress(AchievementController.UNLOCK_HAT), H.GetHatDamageBonus() });
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void RandomHatIsAnOwnedOneOnTheNextStart()
	{
		string folder = TestScene.NewFolder();
		TestScene.Build(folder);
		H.Gold = 6000;
		H.Crystals = 1;
		// 6000 gold and 1 crystal buy hat 4; with the random hat on, each start picks a hat.
		H.BuyHat(4);
		H.CurrentHat = 1;
		H.IsRandomHat = true;
		PlayerData.instance.StorePlayerData();
		for (int seed = 1; seed <= 4; seed++)
		{
			// Several seeds are tried; every pick must be one of the owned hats, CowboyHat or
			// Stetson.
			ScenePlayer p = TestScene.Build(folder, seed);
			string hat = p.scene.player.GetComponentInChildren<CharacterSlots>().hatSlot.GetChild(0).name;
			Assert.Contains(hat, new[] { "CowboyHat(Clone)", "Stetson(Clone)" });
		}
		Assert.Empty(TestScene.Errors);
	}

	// ---- 7. boosters ----

	[Fact]
	public void BoosterButtonBuysALevelAndRefreshesEveryItem()
	{
		ScenePlayer p = TestScene.Build();
		p.Execute("press OpenBoosters");
		UIBoosterItem magnet = p.Find<UIBoosterItem>("BoosterMagnet");
		Assert.Equal("300", magnet.priceText.text);
		Assert.True(magnet.cashPriceImage.gameObject.activeSelf && !magnet.crystalPriceImage.gameObject.activeSelf);
		Assert.True(Btn(p, "BuySpeedUp").interactable);
		p.Execute("press BuyMagnet");
		// The magnet takes 300 of the 500 gold, its next price is 600 and its first star turns on.
		Assert.Equal(200, H.Gold);
		Assert.Equal("600", magnet.priceText.text);
		Assert.Equal(new[] { "StarOn", "StarOff" }, magnet.starImages.Take(2).Select(s => s.sprite.name));
		Assert.False(Btn(p, "BuyMagnet").interactable);
		// Every item is refreshed after a purchase: with 200 gold left SpeedUp also becomes
		// unaffordable.
		Assert.False(Btn(p, "BuySpeedUp").interactable);

		// Called directly with too little gold, the upgrade changes neither the gold nor the
		// level.
		magnet.UpgradeBooster();
		Assert.Equal(200, H.Gold);
		Assert.Equal(1, H.GetBoosterLevel(BonusItemType.Magnet));
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData("SpeedUp", AchievementController.BULL_BONUS)]
	[InlineData("DoubleCoins", AchievementController.COINS_BONUS)]
	[InlineData("AutomaticReload", AchievementController.RELOAD_BONUS)]
	[InlineData("Magnet", AchievementController.MAGNET_BONUS)]
	[InlineData("DoubleDamage", AchievementController.DAMAGE_BONUS)]
	public void BoosterAtItsMaxLevelSetsItsAchievement(string booster, int achievement)
	{
		ScenePlayer p = TestScene.Build();
		H.Gold = 100000;
		p.Execute("press OpenBoosters");
		UIBoosterItem item = p.Find<UIBoosterItem>("Booster" + booster);
		// Five purchases bring the price to 1800; the sixth reaches the top level, is paid in
		// crystals (5 down to 3) and sets the achievement.
		for (int i = 0; i < 5; i++)
			p.Execute("press Buy" + booster);
		Assert.Equal("1800", item.priceText.text);
		Assert.Equal(0, Progress(achievement));
		p.Execute("press Buy" + booster);
		Assert.Equal(1, Progress(achievement));
		Assert.Equal(3, H.Crystals);
		// At the top level the price shows 0 with the crystal icon, every star is on and the
		// button is disabled.
		Assert.Equal("0", item.priceText.text);
		Assert.True(item.crystalPriceImage.gameObject.activeSelf && !item.cashPriceImage.gameObject.activeSelf);
		Assert.All(item.starImages, s => Assert.Equal("StarOn", s.sprite.name));
		Assert.False(item.actionButton.interactable);
		Assert.Empty(TestScene.Errors);
	}

	// ---- 8. crystal shop ----

	[Theory, InlineData(1, 2000), InlineData(10, 22000), InlineData(50, 140000)]
	public void CrystalsAreExchangedForGold(int crystals, int gold)
	{
		ScenePlayer p = TestScene.Build();
		H.Crystals = crystals;
		p.Execute("press OpenCrystalShop");
		Assert.Equal(new[] { true, crystals >= 10, crystals >= 50 }, new[] { 1, 10, 50 }.Select(n => Btn(p, "Exchange" + n).interactable));
		// Spending all crystals disables all three exchange buttons and plays the exchange sound.
		p.Execute("press Exchange" + crystals);
		Assert.Equal(0, H.Crystals);
		Assert.Equal(500 + gold, H.Gold);
		Assert.True(MenuSound().IsPlaying(RandomizedSound.MENU_CRYSTAL_EXCHANGE));
		Assert.DoesNotContain(new[] { 1, 10, 50 }, n => Btn(p, "Exchange" + n).interactable);
		Assert.Empty(TestScene.Errors);
	}

	// The billing stand-in answers unpaid; only the test's own call makes the purchase pay.
	[Theory, InlineData(false, 5), InlineData(true, 15)]
	public void BuyCrystalsAddsOnlyAPaidPurchase(bool paid, int crystals)
	{
		string folder = TestScene.NewFolder();
		ScenePlayer p = TestScene.Build(folder);
		p.Execute("press OpenCrystalShop");
		// The button sound is stopped first so the check below sees the one played by this press.
		MenuSound().StopPlaying(RandomizedSound.MENU_BUTTON);
		// The finally block sets PurchasesPay back to false so later tests start unpaid even if
		// the press throws.
		UnityHost.PurchasesPay = paid;
		try { p.Execute("press BuyCrystals"); }
		finally { UnityHost.PurchasesPay = false; }
		Assert.True(MenuSound().IsPlaying(RandomizedSound.MENU_BUTTON));
		// An unpaid purchase leaves the 5 default crystals; a paid one adds 10, and the restart
		// confirms it was stored.
		Assert.Equal(crystals, H.Crystals);
		TestScene.Build(folder);
		Assert.Equal(crystals, H.Crystals);
		Assert.Empty(TestScene.Errors);
	}
}
