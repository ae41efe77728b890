/*
 * Hides child rows that have scrolled off the canvas and shows them again when they come back into
 * view. The first LateUpdate is skipped so the layout components can place the children once.
 * After that, the size fitter and layout components are switched off. This keeps the children at
 * their placed positions, because a layout group would reflow the other rows when one is
 * deactivated. Every frame after that, each child's world rectangle is tested against the canvas
 * rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIElementDisabler : MonoBehaviour
{
    private Rect canvasRect;
    private bool layoutSet = false;

    private bool layoutDisabled = false;

    void Start()
    {
        // Uses the first Canvas the scene search returns as the visible area.
        Canvas menuCanvas = FindObjectOfType<Canvas>();

        Vector3[] canvasWorldCorners = new Vector3[4];
        menuCanvas.GetComponent<RectTransform>().GetWorldCorners(canvasWorldCorners);

        // World corners come in the order bottom-left, top-left, top-right, bottom-right, so
        // corners 0 and 2 give the rectangle's origin and size.
        canvasRect = new Rect(canvasWorldCorners[0].x,
            canvasWorldCorners[0].y,
            canvasWorldCorners[2].x - canvasWorldCorners[0].x,
            canvasWorldCorners[2].y - canvasWorldCorners[0].y);
    }

    void LateUpdate()
    {
        // Skips one frame so the layout group and size fitter finish placing children before they
        // are frozen.
        if (!layoutSet)
        {
            layoutSet = true;
            return;
        }

        if (!layoutDisabled)
        {
            GetComponent<ContentSizeFitter>().enabled = false;
            GetComponent<VerticalLayoutGroup>().enabled = false;

            for (int i = 0; i < transform.childCount; i++)
            {
                // Children without a LayoutElement are skipped.
                LayoutElement le = transform.GetChild(i).GetComponent<LayoutElement>();
                if (le == null)
                    continue;

                le.enabled = false;
            }

            layoutDisabled = true;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Vector3[] levelWorldCorners = new Vector3[4];
            transform.GetChild(i).GetComponent<RectTransform>().GetWorldCorners(levelWorldCorners);

            Rect levelRect = new Rect(levelWorldCorners[0].x,
                levelWorldCorners[0].y,
                levelWorldCorners[2].x - levelWorldCorners[0].x,
                levelWorldCorners[2].y - levelWorldCorners[0].y);

            // A child that touches the canvas by any amount stays active, and only a child fully
            // outside it is hidden.
            if (!levelRect.Overlaps(canvasRect))
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
