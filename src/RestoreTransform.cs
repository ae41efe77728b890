/*
 * Stores the local position and rotation at Awake and restores them on every enable, so a reused
 * object starts from its first pose.
 */
using UnityEngine;

public class RestoreTransform : MonoBehaviour
{
	private Vector3 position;
	private Quaternion rotation;

	// Use this for initialization
	void Awake ()
	{
		position = transform.localPosition;
		rotation = transform.localRotation;
	}
	
	void OnEnable ()
	{
		transform.localPosition = position;
		transform.localRotation = rotation;
	}
}
