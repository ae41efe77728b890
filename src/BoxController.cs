using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the reward chests (daily and ad): one random reward among a new hat, a weapon upgrade, a
/// mount upgrade and a booster level, shown on the chest panel. A kind with nothing left to give is
/// skipped.
/// </summary>
public class BoxController : MonoBehaviour
{
    public Text rewardText;
    public Image rewardImage;

    private RandomizedSound sound;

    public static BoxController instance = null;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        sound = GetComponent<RandomizedSound>();
    }

    public void SetDailyChestReward()
    {
        OpenChest();
    }

    public void SetAdsChestReward()
    {
        OpenChest();
    }

    private void OpenChest()
    {
        sound.PlayRandom(RandomizedSound.MENU_CHEST);

        // Kinds are tried in random order until one has something to give.
        List<int> kinds = new List<int> { 0, 1, 2, 3 };
        while (kinds.Count > 0)
        {
            int kind = kinds[Random.Range(0, kinds.Count)];
            kinds.Remove(kind);

            if (GiveReward(kind))
            {
                sound.PlayRandom(RandomizedSound.CHEST_REWARD);
                // Also keeps the daily chest's claim time.
                PlayerData.instance.StorePlayerData();
                return;
            }
        }

        // Everything is owned and at its top level.
        rewardText.text = string.Empty;
        rewardImage.enabled = false;
        PlayerData.instance.StorePlayerData();
    }

    private bool GiveReward(int kind)
    {
        PlayerDataHelper helper = PlayerDataHelper.instance;

        switch (kind)
        {
            case 0:
                Hat hat = helper.GetRandomHat();
                // A hat already owned is no reward.
                if (hat == null || hat.unlocked)
                    return false;
                helper.UnlockHat(hat);
                ShowReward(hat.name, helper.GetHatSprite(hat.name));
                return true;
            case 1:
                Weapon weapon = helper.GetRandomWeaponUpdate();
                if (weapon == null)
                    return false;
                helper.UpgradeWeapon(helper.GetWeaponId(weapon.name));
                ShowReward(weapon.name + " +1", null);
                return true;
            case 2:
                Vehicle vehicle = helper.GetRandomVehicleUpdate();
                if (vehicle == null)
                    return false;
                helper.UpgradeVehicle(helper.GetMountId(vehicle.name));
                ShowReward(vehicle.name + " +1", null);
                return true;
            default:
                BonusItem bonus = helper.GetRandomBonusUpdate();
                if (bonus == null)
                    return false;
                bonus.level++;
                ShowReward(bonus.name + " +1", null);
                return true;
        }
    }

    private void ShowReward(string text, Sprite sprite)
    {
        rewardText.text = text;
        rewardImage.sprite = sprite;
        rewardImage.enabled = sprite != null;
    }
}
