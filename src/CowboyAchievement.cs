using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved progress of one achievement group. Every level of the group whose required amount is
/// reached by currentAmount gets completed.
/// </summary>
[Serializable]
public class CowboyAchievement
{
    public int groupID;
    public List<SingleAchievement> achievGroup = new List<SingleAchievement>();
    public int currentAmount;

    public CowboyAchievement(CowboyAchievementInfo info)
    {
        groupID = info.groupID;
        for (int i = 0; i < info.achievGroup.Count; i++)
        {
            achievGroup.Add(new SingleAchievement(info.achievGroup[i]));
        }
    }

    public void AddAmount(int amount)
    {
        currentAmount += amount;
        CheckCompleted();
    }

    public void SetAmount(int amount)
    {
        currentAmount = amount;
        CheckCompleted();
    }

    private void CheckCompleted()
    {
        for (int i = 0; i < achievGroup.Count; i++)
        {
            if (achievGroup[i].completed)
                continue;

            // The required amount lives in the game data, at the same group and position.
            SingleAchievementInfo info = PlayerDataHelper.instance.GetAchievementDataByIDs(groupID, i);
            if (info != null && currentAmount >= info.requiredAmount)
                achievGroup[i].Complete(info.name);
        }
    }
}

/// <summary>
/// Saved state of one achievement level: completed in game, and reported to the platform.
/// </summary>
[Serializable]
public class SingleAchievement
{
    public int achievementId;
    public bool completed;
    public bool reported;

    public SingleAchievement(SingleAchievementInfo info)
    {
        achievementId = info.achievementId;
    }

    public void Complete(string name)
    {
        completed = true;
        // The notice shows only where an achievement controller is in the scene.
        if (AchievementController.instance != null)
            AchievementController.instance.ShowCompleted(name);
        ReportAchievementCompleted();
    }

    /// <summary>
    /// Reports the completion to the platform; reported stays false until a report succeeds, so
    /// PlayerDataHelper.CheckAchievementsReported can send it again later.
    /// </summary>
    public void ReportAchievementCompleted()
    {
        Social.ReportProgress(achievementId.ToString(), 100.0, success =>
        {
            if (success)
                reported = true;
            else
                Debug.Log("Achievement " + achievementId + " not reported");
        });
    }
}
