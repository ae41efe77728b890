/*
 * Drives the main menu's two reward offers, a daily chest and a rewarded-video chest, by polling
 * once per second from a repeating invoke started in Awake. RewardsUpdate reads the last daily
 * reward time kept by PlayerDataHelper and either shows a ticking countdown or makes the daily
 * button clickable and pulsing. While the daily reward is waiting, the ad button stays hidden.
 * ShowAd hands MenuAdCallbackhandler to AdManager, and both reward paths end by setting a chest on
 * BoxController and opening menu panel 8.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;

public class MenuRewardsManager : MonoBehaviour
{
    /// <summary>
    /// Waiting time between daily rewards, in hours; it is compared against the TotalHours of the
    /// elapsed time.
    /// </summary>
    private const int DAILY_REWARD_TIME = 5;

    public Button                   dailyRewardButton;
    public Text                     dailyRewardText;
    public GameObject               adsRewardButton;
     
    private bool                    dailyRewardActive;
    private bool                    adsRewardActive; 

    public static MenuRewardsManager instance = null;
    /// <summary>
    /// Keeps the first instance as the static one and destroys the GameObject of any later
    /// duplicate.
    /// </summary>
    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        // Calls RewardsUpdate by name right away and then every second, so the button states and
        // countdown refresh at most once per second.
        InvokeRepeating("RewardsUpdate", 0, 1);
    }

    private void RewardsUpdate()
    {
        // Once the ad button is shown, this flag keeps it from being re-checked until a finished
        // ad or a ready daily reward clears it.
        if (!adsRewardActive)
        {
            // An ad is offered only when the daily reward is not waiting and a rewarded video is
            // loaded.
            if (!dailyRewardActive && AdManager.AdReady("rewardedVideo"))
            {
                adsRewardActive = true;

                adsRewardButton.SetActive(true);
            }
            else
            {
                adsRewardActive = false;

                adsRewardButton.SetActive(false);
            }
        }

        if (!dailyRewardActive)
        {
            // Example: a reward claimed 5 hours 2 minutes ago gives a TotalHours of about 5.03,
            // which makes the daily reward available.
            if ((DateTime.Now - PlayerDataHelper.instance.LastDailyRewardDate).TotalHours >= DAILY_REWARD_TIME)
            {
                dailyRewardActive = true;

                adsRewardActive = false;

                dailyRewardText.text = string.Empty;

                dailyRewardButton.interactable = true;

                adsRewardActive = false;

                this.adsRewardButton.SetActive(false);

                dailyRewardButton.GetComponent<UIPulsate>().enabled = true;
            }
            else
            {
                dailyRewardButton.GetComponent<UIPulsate>().enabled = false;

                // Restores the button's normal scale after the pulsing is switched off.
                dailyRewardButton.transform.localScale = Vector3.one;

                // Counts down from the elapsed hours, minutes and seconds: 1h 20m 15s elapsed
                // gives 4-1=3, 59-20=39 and 59-15=44, shown as "03:39:44" after zero-padding.
                string hours = ((DAILY_REWARD_TIME  - 1) - (DateTime.Now - PlayerDataHelper.instance.LastDailyRewardDate).Hours).ToString();
                if (hours.Length == 1)
                    hours = "0" + hours;

                string minutes = (59 - (DateTime.Now - PlayerDataHelper.instance.LastDailyRewardDate).Minutes).ToString();
                if (minutes.Length == 1)
                    minutes = "0" + minutes;

                string seconds = (59 - (DateTime.Now - PlayerDataHelper.instance.LastDailyRewardDate).Seconds).ToString();
                if (seconds.Length == 1)
                    seconds = "0" + seconds;

                dailyRewardText.text = hours + ":" + minutes + ":" + seconds;
            }
        }
    }

    public void ShowAd()
    {
        AdManager.instance.ShowAd(MenuAdCallbackhandler, "rewardedVideo");
    }

    /// <summary>
    /// Finished ads clear the ad offer, set the ad chest and open panel 8; skipped or failed ads
    /// return to panel 0 with no reward.
    /// </summary>
    void MenuAdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished");
                adsRewardActive = false;

                this.adsRewardButton.SetActive(false);

                BoxController.instance.SetAdsChestReward();
                UIMenuController.instance.SelectPanel(UIMenuController.instance.panels[8]);
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped");
                UIMenuController.instance.SelectPanel(UIMenuController.instance.panels[0]);
                break;
            case ShowResult.Failed:
                Debug.Log("Ad failed");
                UIMenuController.instance.SelectPanel(UIMenuController.instance.panels[0]);
                break;
        }
    }

    /// <summary>
    /// Stamping the current time restarts the countdown, and clearing the flag lets the next poll
    /// show it again and offer the ad button.
    /// </summary>
    public void GetDailyReward()
    {
        PlayerDataHelper.instance.LastDailyRewardDate = DateTime.Now;

        dailyRewardActive = false;

        dailyRewardButton.interactable = false;

        BoxController.instance.SetDailyChestReward();
        UIMenuController.instance.SelectPanel(UIMenuController.instance.panels[8]);
    }
}
