/*
 * Each frame, moves this element horizontally to 0.9 world units right of the target's x, and
 * leaves its own y and z unchanged.
 */
using UnityEngine;

public class UIFollowObject : MonoBehaviour
{
    public RectTransform         targetObject;

    private RectTransform        rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

	// Update is called once per frame
	void Update ()
    {
        Vector3 position = rectTransform.position;

        position.x = targetObject.position.x + 0.9f;

        rectTransform.position = position;
	}
}
