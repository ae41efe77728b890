using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This holds info about a power up item on the
/// power up screen
/// </summary>
public class UIBoosterItem : MonoBehaviour
{
    // Power up item
    public BonusItemType    bonusItem;
    // Power up item price
    public Text             priceText;
    // Button used to buy the power up item
    public  Button          actionButton;
    // Money image next to the price
    public Image            cashPriceImage;
    // Gem image next to the price
    public Image            crystalPriceImage;
    // Star images
    public Image[]          starImages;
    public Sprite           inactiveStar;
    public Sprite           activeStar;

    // List with all the power up items
    private static List<UIBoosterItem>         boosterItems = new List<UIBoosterItem>();

    void Awake()
    {
        // Each item leaves the list when it is destroyed, so a reloaded screen refreshes only live
        // items.
        boosterItems.Add(this);
    }

    void OnDestroy()
    {
        boosterItems.Remove(this);
    }

    void OnEnable()
    {
        SetItems();
    }

    void OnDisable()
    {
        actionButton.interactable = false;
    }

    private void SetItems()
    {
        actionButton.interactable = false;

        /// We get the price for the power up item
        int cashPrice = PlayerDataHelper.instance.GetBoosterPriceGold(bonusItem);
        int crystalPrice = PlayerDataHelper.instance.GetBoosterPriceCrystals(bonusItem);

        /// We check if the player can buy the power up item
        if (PlayerDataHelper.instance.CanBuyBooster(bonusItem))
        {
            actionButton.interactable = true;
        }

        // Shows whichever price is larger; on a tie the crystal price is shown.
        if (cashPrice > crystalPrice)
        {
            cashPriceImage.gameObject.SetActive(true);
            crystalPriceImage.gameObject.SetActive(false);

            priceText.text = cashPrice.ToString();
        }
        else
        {
            cashPriceImage.gameObject.SetActive(false);
            crystalPriceImage.gameObject.SetActive(true);

            priceText.text = crystalPrice.ToString();
        }

        for (int i = 0; i < starImages.Length; i++)
        {
            // Star i lights when the booster level is above i, so level 2 lights the first two
            // stars.
            if (PlayerDataHelper.instance.GetBoosterLevel(bonusItem) > i)
                starImages[i].sprite = activeStar;
            else
                starImages[i].sprite = inactiveStar;
        }
    }

    // button - BUY POWER UP
    public void UpgradeBooster()
    {
        PlayerDataHelper.instance.BuyBooster(bonusItem);

        // Refreshes every item because one purchase changes the money that decides which others
        // are affordable.
        for (int i = 0; i < boosterItems.Count; i++)
        {
            boosterItems[i].SetItems();
        }
    }
}
