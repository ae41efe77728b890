/*
 * Builds a difficulty-selection entry for each non-infinite level found among the children of
 * levelList, and parents each entry under this object. Each entry receives the level's name. It
 * also receives a locked and an unlocked sprite pair, chosen by whether the source child's object
 * name contains "Sand", "Canyon" or "Cave", tested in that order. When none match, the prefab's
 * own sprites stay.
 */
using UnityEngine;

/// <summary>
/// This class builds the list of unlocked or locked levels
/// </summary>
public class UIFillLevelsList : MonoBehaviour
{
    public GameObject       levelPrefab;
    public Sprite           activeSand;
    public Sprite           inactiveSand;
    public Sprite           activeCanyon;
    public Sprite           inactiveCanyon;
    public Sprite           activeCave;
    public Sprite           inactiveCave;

    public GameObject       levelList;

    void Start()
    {
        for (int i = 0; i < levelList.transform.childCount; i++)
        {
            // Every child of levelList needs a LevelData component.
            LevelData levelData = levelList.transform.GetChild(i).GetComponent<LevelData>();

            if (levelData.infinite)
                continue;

            GameObject levelDifficultyButton = Instantiate(levelPrefab);
            levelDifficultyButton.transform.SetParent(transform);

            UILevelDifficultySelection levelDifficultySelection = levelDifficultyButton.transform.GetComponent<UILevelDifficultySelection>();

            levelDifficultySelection.levelName = levelData.levelName;
            levelDifficultyButton.name = levelData.levelName;

            // The theme comes from the child GameObject's name, not from LevelData.levelName.
            string levelName = levelList.transform.GetChild(i).name;

            if (levelName.Contains("Sand"))
            {
                levelDifficultySelection.unlockedSprite = activeSand;
                levelDifficultySelection.lockedSprite = inactiveSand;
            }
            else if (levelName.Contains("Canyon"))
            {
                levelDifficultySelection.unlockedSprite = activeCanyon;
                levelDifficultySelection.lockedSprite = inactiveCanyon;
            }
            else if (levelName.Contains("Cave"))
            {
                levelDifficultySelection.unlockedSprite = activeCave;
                levelDifficultySelection.lockedSprite = inactiveCave;
            }

            // Turning the entry off and on runs its components' OnEnable again, this time with the
            // name and sprites above already set.
            levelDifficultyButton.SetActive(false);
            levelDifficultyButton.SetActive(true);
        }
    }
}
