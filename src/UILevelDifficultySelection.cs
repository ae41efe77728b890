using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level in the levels list: a locked or unlocked look and its difficulty buttons, set from the
/// saved progress whenever it is shown.
/// </summary>
public class UILevelDifficultySelection : MonoBehaviour
{
    public string levelName;
    public Sprite unlockedSprite;
    public Sprite lockedSprite;

    private bool started;

    // The first showing waits for Start, when the difficulty buttons below have run their Awake.
    void Start()
    {
        started = true;
        SetFromProgress();
    }

    void OnEnable()
    {
        if (started)
            SetFromProgress();
    }

    private void SetFromProgress()
    {
        LevelProgress progress = PlayerDataHelper.instance.GetLevelSaveData(levelName);
        if (progress == null)
            return;

        // 0 is locked; otherwise the difficulty to play next (4 when all are done).
        GetComponent<Image>().sprite = progress.levelDifficulty > 0 ? unlockedSprite : lockedSprite;

        UIDifficultyButton[] buttons = GetComponentsInChildren<UIDifficultyButton>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetButton(progress.levelDifficulty);
        }
    }
}
