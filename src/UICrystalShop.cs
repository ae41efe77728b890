/*
 * Offers three crystal exchanges, for 1, 10 and 50 crystals, and enables each button only while
 * the player holds at least that many crystals. The buttons are checked on Start and again after
 * each exchange. Button sounds go to UIMenuController when one exists, or to UISoundController
 * otherwise. Crystal purchases are passed straight to InAppPurchasing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICrystalShop : MonoBehaviour
{
    public Button exchange1;
    public Button exchange10;
    public Button exchange50;

	// Use this for initialization
	void Start ()
    {
        SetButtons();
    }

    private void SetButtons()
    {
        // Everything is disabled first, so each threshold check below only needs to turn its own
        // button back on.
        exchange1.interactable = false;
        exchange10.interactable = false;
        exchange50.interactable = false;

        if (PlayerDataHelper.instance.Crystals >= 1)
            exchange1.interactable = true;

        if (PlayerDataHelper.instance.Crystals >= 10)
            exchange10.interactable = true;

        if (PlayerDataHelper.instance.Crystals >= 50)
            exchange50.interactable = true;
    }

    public void Exchange(int crystals)
    {
        PlayerDataHelper.instance.ExchangeCrystals(crystals);
        // Rechecks the buttons right away, because the exchange has just lowered the crystal
        // count.
        SetButtons();
    }

    public void PlayButtonSound()
    {
        if (UIMenuController.instance)
        {
            UIMenuController.instance.PlayButtonSound();
        }
        else if (UISoundController.instance)
        {
            UISoundController.instance.PlayButtonSound();
        }
    }

    public void PlayCrystalExchange()
    {
        if (UIMenuController.instance)
        {
            UIMenuController.instance.PlayCrystalExchange();
        }
        else if (UISoundController.instance)
        {
            UISoundController.instance.PlayCrystalExchange();
        }
    }

    //button - buy crystals
    public void BuyCrystals(int quantity)
    {
        InAppPurchasing.BuyCrystals(quantity);
    }

}
