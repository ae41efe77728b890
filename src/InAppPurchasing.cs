using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Crystal packs bought through the store; a paid purchase adds the pack's crystals and saves.
/// </summary>
public static class InAppPurchasing
{
    // Store product of a pack: "crystals_" and the pack's crystal count.
    private const string CRYSTALS_PRODUCT = "crystals_";

    public static void BuyCrystals(int quantity)
    {
        UnityPurchasing.Purchase(CRYSTALS_PRODUCT + quantity, paid =>
        {
            if (!paid)
            {
                Debug.Log("Crystals " + quantity + " not bought");
                return;
            }
            PlayerDataHelper.instance.Crystals += quantity;
            PlayerData.instance.StorePlayerData();
        });
    }
}
