/*
 * Draws one difficulty button of a level and, when it is clicked, sets the current level's
 * difficulty for the game. Every instance joins a static list in Awake and leaves it in OnDestroy.
 * This lets a selection repaint every other live button, including those of other levels, back to
 * its default sprite. SetButton decides between an enabled, starred, plain or disabled look and
 * remembers the chosen sprite, which DeselectButton later restores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDifficultyButton : MonoBehaviour
{
    public LevelDifficulty  levelDifficulty;

    public Text             buttonText;
    public Color            selectedTextColor = Color.white;
    public Color            deselectedTextColor = Color.black;

    public Image            starImage;

    public Sprite           enabledSprite;
    public Sprite           disabledSprite;
    public Sprite           selectedSprite;

    public Button           button;
    public Image            buttonImage;
    public Shadow           shadow;

    private Sprite          defaultSprite;


    /// <summary>
    /// Shared by all instances, it holds every live button so a selection can clear the others.
    /// </summary>
    private static List<UIDifficultyButton> difficultyButtons = new List<UIDifficultyButton>();

    void Awake()
    {
        difficultyButtons.Add(this);

        button = GetComponent<Button>();
        buttonImage = GetComponent<Image>();

        shadow = buttonText.GetComponent<Shadow>();
    }

    void OnDestroy()
    {
        difficultyButtons.Remove(this);
    }

    public void SetButton(int difficulty)
    {
        // Example: for a value of 2, difficulties 0 and 1 are enabled with a star, difficulty 2 is
        // enabled without one, and higher ones are disabled.
        if ((int)levelDifficulty < difficulty)
        {
            button.interactable = true;

            SetButtonSprite(enabledSprite);
            defaultSprite = enabledSprite;
            starImage.enabled = true;

            buttonText.color = deselectedTextColor;
        }
        else if ((int)levelDifficulty == difficulty)
        {
            button.interactable = true;

            SetButtonSprite(enabledSprite);
            defaultSprite = enabledSprite;
            starImage.enabled = false;

            buttonText.color = deselectedTextColor;
        }
        else
        {
            button.interactable = false;

            SetButtonSprite(disabledSprite);
            defaultSprite = disabledSprite;
            starImage.enabled = false;

            buttonText.color = deselectedTextColor;
        }
    }

    public void SelectButton()
    {
        // The next Play runs the chosen level at this difficulty.
        LevelData level = PlayerDataHelper.instance.GetLevelPrefabData(GetComponentInParent<UILevelDifficultySelection>().levelName);
        // Writes the difficulty into the LevelData that PlayerDataHelper returns, and then makes
        // that object the current level.
        level.levelDifficulty = (int)levelDifficulty;
        GameController.instance.currentLevel = level;

        SetButtonSprite(selectedSprite);
        buttonText.color = selectedTextColor;

        for (int i = 0; i < difficultyButtons.Count; i++)
        {
            if (difficultyButtons[i] != this)
            {
                difficultyButtons[i].DeselectButton();
            }
        }
    }

    public void DeselectButton()
    {
        SetButtonSprite(defaultSprite);
        buttonText.color = deselectedTextColor;
    }

    private void SetButtonSprite(Sprite newSprite)
    {
        // Assigns only when the sprite differs, so a button that already shows it is left as is.
        if (buttonImage.sprite != newSprite)
        {
            buttonImage.sprite = newSprite;
        }
    }
}
