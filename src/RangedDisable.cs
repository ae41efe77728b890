/*
 * Deactivates this object once the player is disableRange or more units past it along z.
 */
using UnityEngine;

public class RangedDisable : MonoBehaviour
{
	public float disableRange = 5f;

	void Update()
	{
		if (PlayerController.instance.transform.position.z - transform.position.z >= disableRange)
		{
			gameObject.SetActive(false);
		}
	}
}
