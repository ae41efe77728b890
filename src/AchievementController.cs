using UnityEngine;

/// <summary>
/// Ids of the achievement groups (the groupID of the game data's achievements) and the notice that
/// pops up when an achievement is completed.
/// </summary>
public class AchievementController : MonoBehaviour
{
    // Counted in a run
    public const int BOT_KILL               = 0;
    public const int MAKE_DAMAGE            = 1;
    public const int SIMPLE_JUMP            = 2;
    public const int SIDE_BUMP              = 3;
    public const int RELOAD                 = 4;
    public const int PISTOL_SHOOT           = 5;
    public const int SHOTGUN_SHOOT          = 6;
    public const int MACHINEGUN_SHOOT       = 7;
    public const int ROCKET_SHOOT           = 8;
    public const int TOTALHIT_OBSTACLE      = 9;
    public const int HIT_CACTUS             = 10;
    public const int FALL_INTO_HOLE         = 11;
    public const int KILLED_BY_BOT          = 12;
    // One run only
    public const int ONERUNHIT_OBSTACLE     = 13;
    public const int NOSHOOTING_RUN         = 14;
    // Progress and shop
    public const int COMPLETIONIST          = 15;
    public const int UNLOCK_HAT             = 16;
    public const int BUY_CHARACTER          = 17;
    public const int BUY_VEHICLE            = 18;
    public const int BULL_BONUS             = 19;
    public const int COINS_BONUS            = 20;
    public const int RELOAD_BONUS           = 21;
    public const int MAGNET_BONUS           = 22;
    public const int DAMAGE_BONUS           = 23;
    public const int BUY_ALL_GUNS           = 24;
    public const int BUY_ALL_PISTOLS        = 25;
    public const int BUY_ALL_SHOTGUNS       = 26;
    public const int BUY_ALL_MACHINEGUNS    = 27;
    public const int BUY_ALL_GRANADES       = 28;
    public const int UPGRADE_GUNS           = 29;
    public const int UPGRADE_PISTOLS        = 30;
    public const int UPGRADE_SHOTGUNS       = 31;
    public const int UPGRADE_MACHINEGUNS    = 32;
    public const int UPGRADE_GRANADES       = 33;

    // Prefab with a UIAchievementCompleted, made under noticeParent for every completion.
    public GameObject noticePrefab;
    public Transform noticeParent;

    public static AchievementController instance = null;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }

    public void ShowCompleted(string name)
    {
        GameObject notice = Instantiate(noticePrefab);
        // Keeps its place inside the parent (off screen, above it), as a UI child does.
        Vector3 place = notice.transform.localPosition;
        notice.transform.SetParent(noticeParent);
        notice.transform.localPosition = place;
        notice.GetComponent<UIAchievementCompleted>().SetAchievementText(name);
    }
}
