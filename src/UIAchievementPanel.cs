using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class lists all the achievements in a panel
/// </summary>
public class UIAchievementPanel : MonoBehaviour
{
    // Achievement root transform
    public GameObject achievementRoot;
    // Achievement prefab
    public GameObject achievementPrefab;

    /// <summary>
    /// Builds one item per achievement group under the root.
    /// </summary>
    void Start ()
    {
        /// We get all the achievement info groups
        List<CowboyAchievementInfo> intoAchiveGroup = PlayerDataHelper.instance.GetAchievementsDataInfo;

        for (int agIndex = 0; agIndex < intoAchiveGroup.Count; agIndex++)
        {
            /// For each group we create an achievement item that will sit under the achievement root
            GameObject newAchievement = Instantiate(achievementPrefab);

            /// We set the achievement group id, this will trigger the achievement item
            /// to filled itself in
            newAchievement.transform.GetComponent<UIAchievementItem>().ahievementGroupId = intoAchiveGroup[agIndex].groupID;

            /// We parent the achievement to the achievement root
            newAchievement.transform.SetParent(achievementRoot.transform);
            // Activating after the id is set makes OnEnable fill the item with the right group.
            newAchievement.SetActive(true);
        }
    }
}
