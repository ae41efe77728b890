/*
 * Fills one achievement row for the group id set on it, rebuilding the row on Start and whenever
 * it is enabled. Static tier definitions from PlayerDataHelper are read side by side with the
 * player's saved progress for the same group, so both lists, and the star images, must cover at
 * least as many tiers as the saved group. Each completed tier lights a star and adds its four stat
 * bonuses to running totals. The text shows the first tier not yet done, or the last tier once
 * every tier is complete, and a stat label chosen from the bonuses of the first tier.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementItem : MonoBehaviour
{
    public int ahievementGroupId;

    public Text achievementName;
    public Text achievementDescription;
    public Text achievementProgress;

    public Text statsBonusText;
    public Text statsBonusNameText;
    
    public Slider progressSlider;

    public Sprite activeStarSprite;
    public Sprite inactiveStarSprite;

    public Image[] starsImage;

    void Start ()
    {
        FillIn();
	}

    void OnEnable()
    {
        FillIn();
    }

    private void FillIn()
    {
        CowboyAchievementInfo achievementInfo = PlayerDataHelper.instance.GetAchievementGroupDataByID(ahievementGroupId);
        CowboyAchievement achievementData = PlayerDataHelper.instance.GetAchievementGroupSaveByID(ahievementGroupId);

        int dmgBonus = 0;
        int ammoBonus = 0;
        int shootBonus = 0;
        int reloadBonus = 0;

        int completedAchievements = 0;

        // Hides every star first, so rows with fewer tiers than star images show only their own
        // stars.
        for (int i = 0; i < starsImage.Length; i++)
            starsImage[i].gameObject.SetActive(false);

        for (int i = 0; i < achievementData.achievGroup.Count; i++)
        {
            starsImage[i].gameObject.SetActive(true);

            if (achievementData.achievGroup[i].completed)
            {
                completedAchievements++;
                starsImage[i].sprite = activeStarSprite;

                dmgBonus += achievementInfo.achievGroup[i].damageBonus;
                ammoBonus += achievementInfo.achievGroup[i].ammoBonus;
                shootBonus += achievementInfo.achievGroup[i].shootBonus;
                reloadBonus += achievementInfo.achievGroup[i].reloadBonus;
            }
            else
            {
                starsImage[i].sprite = inactiveStarSprite;
            }
        }

        // With every tier done the count equals the tier count, which is past the end, so it is
        // clamped. With 3 tiers all completed, the count of 3 becomes index 2 and the last tier is
        // shown.
        if (completedAchievements >= achievementInfo.achievGroup.Count)
        {
            completedAchievements = achievementInfo.achievGroup.Count - 1;
        }
        
        achievementName.text = achievementInfo.achievGroup[completedAchievements].name;
        achievementDescription.text = achievementInfo.achievGroup[completedAchievements].description;

        achievementProgress.text = achievementData.currentAmount + "/" + achievementInfo.achievGroup[completedAchievements].requiredAmount;
        progressSlider.maxValue = achievementInfo.achievGroup[completedAchievements].requiredAmount;
        // The slider's maximum is that tier's required amount, so a current amount above it shows
        // a full bar while the text still shows the raw numbers.
        progressSlider.value    = achievementData.currentAmount;

        int statCount = 0;

        if (dmgBonus > 0) statCount++;
        if (ammoBonus > 0) statCount++;
        if (shootBonus > 0) statCount++;
        if (reloadBonus > 0) statCount++;

        string statBonusText = string.Empty;

        // The label comes only from tier 0. Each test checks one bonus above zero and the next one
        // in the damage, ammo, speed, reload cycle at zero. When no test matches, as when all four
        // are set, the label is "ALL STATS".
        if (achievementInfo.achievGroup[0].damageBonus > 0 && achievementInfo.achievGroup[0].ammoBonus == 0)
            statBonusText = "DAMAGE";
        else if (achievementInfo.achievGroup[0].ammoBonus > 0 && achievementInfo.achievGroup[0].shootBonus == 0)
            statBonusText = "AMMO";
        else if (achievementInfo.achievGroup[0].shootBonus > 0 && achievementInfo.achievGroup[0].reloadBonus == 0)
            statBonusText = "SPEED";
        else if(achievementInfo.achievGroup[0].reloadBonus > 0 && achievementInfo.achievGroup[0].damageBonus == 0)
            statBonusText = "RELOAD";
        else
            statBonusText = "ALL STATS";


        statsBonusNameText.text = statBonusText;

        // With more than one stat earning a bonus, the damage total is the one shown.
        if (statCount > 1)
        {
            statsBonusText.text = "+" + dmgBonus.ToString();
        }
        else if (statCount == 1)
        {
            if (dmgBonus > 0)
                statsBonusText.text = "+" + dmgBonus.ToString();
            else if (ammoBonus > 0)
                statsBonusText.text = "+" + ammoBonus.ToString();
            else if (shootBonus > 0)
                statsBonusText.text = "+" + shootBonus.ToString();
            else if (reloadBonus > 0)
                statsBonusText.text = "+" + reloadBonus.ToString();
        }
        else
        {
            statsBonusText.text = "+" + 0.ToString();
        }
    }
}
