using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the rewarded video ads through the ads service.
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager instance = null;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);
    }

    public static bool AdReady(string placement)
    {
        return Advertisement.IsReady(placement);
    }

    // The callback gets how the ad ended; an ad that is not ready counts as failed.
    public void ShowAd(Action<ShowResult> callback, string placement)
    {
        if (!AdReady(placement))
        {
            callback(ShowResult.Failed);
            return;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = callback;
        Advertisement.Show(placement, options);
    }
}
