using UnityEngine;

/// <summary>
/// Main menu: switches between its panels, equips characters and plays the menu sounds through the
/// RandomizedSound on its object.
/// </summary>
public class UIMenuController : MonoBehaviour
{
    // 0 is the main panel, 8 the chest panel.
    public GameObject[] panels;

    private RandomizedSound sound;

    public static UIMenuController instance = null;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        sound = GetComponent<RandomizedSound>();
    }

    // Shows the given panel and hides the others.
    public void SelectPanel(GameObject panel)
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != panel)
                panels[i].SetActive(false);
        }
        panel.SetActive(true);
    }

    public void LoadCharacter(int charId, int skinId)
    {
        // The player is set first, since the skin is stored on the current player.
        PlayerDataHelper.instance.CurrentPlayer = charId;
        PlayerDataHelper.instance.CurrentPlayerSkin = skinId;
        PlayerData.instance.StorePlayerData();
    }

    public void PlayButtonSound()
    {
        sound.PlayRandom(RandomizedSound.MENU_BUTTON);
    }

    public void PlayCrystalExchange()
    {
        sound.PlayRandom(RandomizedSound.MENU_CRYSTAL_EXCHANGE);
    }
}
