using UnityEngine;

public class FreezeShadowRotation : MonoBehaviour
{
	public float projectorHeight = -4.5f;
	public Transform followObject;

	Quaternion initialRotation;

	// Use this for initialization
	void Start ()
	{
		initialRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Restores the starting rotation every frame and pins the height to projectorHeight, so
		// only x and z follow the object.
		transform.rotation = initialRotation;
		Vector3 newPos = followObject.position;
		newPos.y = projectorHeight;
		transform.position = newPos;
	}
}
