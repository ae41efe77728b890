/*
 * On each enable, sets a random uniform scale and adds a random yaw within the given bounds.
 */
using UnityEngine;

public class RandomScaleRotation : MonoBehaviour
{
	public float minRotation;
	public float maxRotation;
	public float minScale = 1f;
	public float maxScale = 1f;

	void OnEnable()
	{
		float scale = Random.Range(minScale, maxScale);
		float rotation = Random.Range(minRotation, maxRotation);

		transform.localScale = new Vector3(scale, scale, scale);
		// Rotate adds to the current rotation, so yaw builds up over repeated enables.
		transform.Rotate(0f, rotation, 0f);
	}

}
