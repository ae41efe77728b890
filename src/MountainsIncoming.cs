using UnityEngine;

public class MountainsIncoming : MonoBehaviour
{
	public float distance = 127f;
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 pos = transform.localPosition;
		// Moves at a tenth of the player's z. With the player at z 100, this sits at 117.
		pos.z = distance - PlayerController.instance.transform.position.z / 10;
		transform.localPosition = pos;
	}
}
