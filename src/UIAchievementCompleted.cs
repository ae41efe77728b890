/*
 * Slides an achievement notice down into view, holds it, slides it back out and then destroys it,
 * all driven by a four-state machine in Update. A static flag shared by every notice lets only one
 * slide at a time, so a new notice waits in NONE until the current one clears the flag at the end
 * of its slide-out or in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementCompleted : MonoBehaviour
{
    public Text achievementText;

    public float slideTime = 0.5f;
    public float stayTime = 2f;

    private enum SlidingStatus
    {
        NONE,
        SLIDING_IN,
        STAYING,
        SLIDING_OUT
    }
    private SlidingStatus slidingStatus = SlidingStatus.NONE;

    private RectTransform rectTransform;

    private Vector3 inactivePos;
    private Vector3 activePos;

    private float timer;

    /// <summary>
    /// Shared by all notices, it marks that one notice is already on screen.
    /// </summary>
    private static bool active = false;

    void Awake()
    {
        // The hidden position sits one panel height above the anchor (y = sizeDelta.y), and the
        // shown position is at y = 0, with x unchanged.
        rectTransform     = GetComponent<RectTransform>();
        inactivePos       = rectTransform.anchoredPosition;
        inactivePos.y     = rectTransform.sizeDelta.y;
        activePos         = rectTransform.anchoredPosition;
        activePos.y       = 0;
        rectTransform.anchoredPosition = inactivePos;
    }

    void Update()
    {
        if (slidingStatus == SlidingStatus.NONE)
        {
            if (!active)
            {
                slidingStatus = SlidingStatus.SLIDING_IN;
                active = true;
            }
        }
        else if (slidingStatus == SlidingStatus.SLIDING_IN)
        {
            timer += Time.deltaTime;

            // Progress is timer over slideTime, clamped to 0..1; with slideTime 0.5, a timer of
            // 0.25 puts the panel halfway down.
            rectTransform.anchoredPosition = Vector3.Lerp(inactivePos, activePos, Mathf.Clamp01(timer / slideTime));

            if (timer >= slideTime)
            {
                timer = 0;
                slidingStatus = SlidingStatus.STAYING;
            }
        }
        else if (slidingStatus == SlidingStatus.STAYING)
        {
            timer += Time.deltaTime;

            if (timer >= stayTime)
            {
                timer = 0;
                slidingStatus = SlidingStatus.SLIDING_OUT;
            }
        }
        else if (slidingStatus == SlidingStatus.SLIDING_OUT)
        {
            timer += Time.deltaTime;

            rectTransform.anchoredPosition = Vector3.Lerp(activePos, inactivePos, Mathf.Clamp01(timer / slideTime));

            if (timer >= slideTime)
            {
                timer = 0;
                active = false;
                slidingStatus = SlidingStatus.NONE;

                // Destroying here runs OnDestroy, and because the state is already NONE the flag
                // is not touched a second time.
                Destroy(gameObject);
            }
        }
    }

    void OnDestroy()
    {
        // A notice destroyed before it finished sliding out frees the flag for the next one.
        if (slidingStatus != SlidingStatus.NONE)
            active = false;
    }

    public void SetAchievementText(string text)
    {
        achievementText.text = text;
    }
}
