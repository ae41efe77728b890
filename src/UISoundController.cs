using UnityEngine;

/// <summary>
/// Menu sounds where no UIMenuController is (the game scene), through the RandomizedSound on its
/// object.
/// </summary>
public class UISoundController : MonoBehaviour
{
    private RandomizedSound sound;

    public static UISoundController instance = null;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        sound = GetComponent<RandomizedSound>();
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
