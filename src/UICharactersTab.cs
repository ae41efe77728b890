using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class handles the display of the Character screen
/// and the logic of selecting and buying the characters
/// </summary>
public class UICharactersTab : MonoBehaviour
{
    // Money text
    public Text money;
    // Crystals text
    public Text crystals;
    // Price in cash
    public Text characterPrice;
    // Price in crystals
    public Text characterPriceCrystals;
    // Button that is used for buying or selecting the character
    public Button actionButton;
    // Buy text
    public GameObject   buyText;
    // Select text
    public GameObject   equipText;

    // Button shop state
    private ShopPanelButtonState buttonState;

    // Character game object
    private GameObject character;

    // Current character
    int currentSelectedChar;
    // Current skin of the character
    int currentSelectedSkin;

    /// <summary>
    /// Shows the selected character but then replaces it with the equipped character.
    /// </summary>
    void OnEnable()
    {
        // We load the character
        SelectCharacter(currentSelectedChar);
        // -1 loads the equipped character and skin.
        LoadEquippedCharacter(-1, -1, -1, -1);
    }

    void OnDisable()
    {
        // We destroy the character
        Destroy(character);
    }

    // Select the character
    public void SelectCharacter(int charId)
    {
        // Reloads the model only when the character changes; the skin is always reset to 0.
        if (currentSelectedChar != charId)
        {
            LoadEquippedCharacter(charId, 0, -1, -1);
        }

        currentSelectedChar = charId;

        SelectSkin(0);
    }

    // Select character skin
    public void SelectSkin(int skinId)
    {
        SetCash();

        currentSelectedSkin = skinId;

        // An owned skin switches the button to equip mode; it stays disabled when that skin is
        // already equipped.
        if (PlayerDataHelper.instance.CharacterBought(currentSelectedChar, skinId))
        {
            characterPrice.text = "0";
            characterPriceCrystals.text = "0";

            buttonState = ShopPanelButtonState.STATE_EQUIP;
            buyText.SetActive(false);
            equipText.SetActive(true);

            if (PlayerDataHelper.instance.GetCurrentPlayerSkinPrefab() == PlayerDataHelper.instance.GetPlayerSkinPrefab(currentSelectedChar, skinId) || !PlayerDataHelper.instance.CharacterBought(currentSelectedChar, skinId))
            {
                actionButton.interactable = false;
            }
            else
            {
                actionButton.interactable = true;
            }

        }
        else
        {
            // An unowned skin shows both prices and enables buying only when the player can afford
            // it.
            characterPrice.text = PlayerDataHelper.instance.GetCharacterPriceGold(currentSelectedChar, skinId).ToString();
            characterPriceCrystals.text = PlayerDataHelper.instance.GetCharacterPriceCrystals(currentSelectedChar, skinId).ToString();

            buttonState = ShopPanelButtonState.STATE_BUY;
            buyText.SetActive(true);
            equipText.SetActive(false);

            if (PlayerDataHelper.instance.CanBuyCharacter(currentSelectedChar, skinId))
            {
                actionButton.interactable = true;
            }
            else
            {
                actionButton.interactable = false;
            }
        }
    }

    // button - Universal action button
    public void UniversalButtonAction()
    {
        // The same button buys or equips depending on the state set by SelectSkin.
        switch (buttonState)
        {
            case ShopPanelButtonState.STATE_BUY:
                BuyCharacter();
                break;
            case ShopPanelButtonState.STATE_EQUIP:
                EquipCharacter();
                break;
        }
    }

    /// <summary>
    /// Equip the character
    /// </summary>
    public void EquipCharacter()
    {
        UIMenuController.instance.LoadCharacter(currentSelectedChar, currentSelectedSkin);
        // Reselecting refreshes the button and money texts after the change.
        SelectCharacter(currentSelectedChar);
    }

    /// <summary>
    /// Buy the character
    /// </summary>
    public void BuyCharacter()
    {
        PlayerDataHelper.instance.BuyCharacter(currentSelectedChar, currentSelectedSkin);
        // Reselecting resets the skin to 0 and refreshes prices and ownership.
        SelectCharacter(currentSelectedChar);
    }

    /// <summary>
    /// Set the cash that the player has for the UI
    /// </summary>
    public void SetCash()
    {
        money.text = PlayerDataHelper.instance.Gold.ToString();
        crystals.text = PlayerDataHelper.instance.Crystals.ToString();
    }

    /// <summary>
    /// Loads the character with all the items equipped
    /// </summary>
    /// <param name="playerId"> player id </param>
    /// <param name="skinId"> skin id </param>
    /// <param name="hatId"> hat id </param>
    /// <param name="weaponId"> weapon id </param>
    private void LoadEquippedCharacter(int playerId, int skinId, int hatId, int weaponId)
    {
        // Fixed spot and facing in front of the menu camera for the preview model.
        Vector3 loadPos = new Vector3(0, 1.1f, -6.8f);
        Vector3 rotation = new Vector3(0, 210f, 0);

        // Only one preview model exists at a time.
        if (character != null)
        {
            Destroy(character);
        }

        int pId;
        int sId;

        // An id of -1 for either value means the equipped character and skin.
        if (playerId == -1 || skinId == -1)
        {
            pId = PlayerDataHelper.instance.CurrentPlayer;
            sId = PlayerDataHelper.instance.CurrentPlayerSkin;
        }
        else
        {
            pId = playerId;
            sId = skinId;
        }

        /// We instantiate the character
        character = Instantiate(PlayerDataHelper.instance.GetPlayerShopSkinPrefab(pId, sId), loadPos, Quaternion.Euler(rotation));

        /// We equip the hat
        if (hatId != -1)
        {
            hatId = PlayerDataHelper.instance.CheckIfHatRandom(hatId);

            Transform hatSlot = character.GetComponent<CharacterSlots>().hatSlot;
            GameObject hatPrefab = PlayerDataHelper.instance.GetHatPrefab(hatId);

            if (hatPrefab != null)
            {
                GameObject hat = Instantiate(hatPrefab, hatSlot.position, hatSlot.rotation);
                hat.transform.SetParent(hatSlot);
            }
        }

        /// We equip the weapon
        if (weaponId == -1)
        {
            weaponId = PlayerDataHelper.instance.GetCurrentWeaponId;
        }

        Transform weaponSlot = character.GetComponent<CharacterSlots>().weaponSlot;

        GameObject weapon = Instantiate(PlayerDataHelper.instance.GetWeaponPrefab(weaponId), weaponSlot.position, weaponSlot.rotation);
        weapon.transform.SetParent(weaponSlot);

        Animator anim = character.GetComponent<Animator>();
        // The animator picks its pose from the weapon id.
        anim.SetFloat("SelectedWeapon", weaponId);
    }
}
