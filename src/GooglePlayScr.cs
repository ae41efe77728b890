/*
 * Signs the local user in to the platform's game services at Start and, once signed in, has
 * PlayerDataHelper resend achievement reports that failed. SubmitDistanceScore sends the run's
 * distance to the leaderboard named by distanceLeaderboardId. Awake keeps the first instance and
 * destroys the game object of any later one.
 */
using UnityEngine;

/// <summary>
/// The platform's game services: signs in, resends achievements whose report failed, and sends the
/// run's distance to the leaderboard.
/// </summary>
public class GooglePlayScr : MonoBehaviour
{
    public string distanceLeaderboardId = "leaderboard_distance";

    public static GooglePlayScr Instance = null;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(gameObject);
    }

    void Start()
    {
        Social.localUser.Authenticate(success =>
        {
            if (success)
                PlayerDataHelper.instance.CheckAchievementsReported();
            else
                Debug.Log("Not signed in to game services");
        });
    }

    public void SubmitDistanceScore()
    {
        // The cast drops the fraction, so a distance of 123.9 is sent as 123.
        long distance = (long)GameController.instance.Distance;
        Social.ReportScore(distance, distanceLeaderboardId, success =>
        {
            if (success)
                Debug.Log("Distance " + distance + " submitted");
            else
                Debug.LogWarning("Distance " + distance + " not submitted");
        });
    }
}
