/*
 * At start, gives the Camera on this object this 32-entry per-layer cull distance array.
 */
using UnityEngine;

public class CameraCullDistances : MonoBehaviour
{
	public float[] layerCullDistances = new float[32];

	// Use this for initialization
	void Start ()
	{
		Camera cam = GetComponent <Camera>();
		cam.layerCullDistances = layerCullDistances;
	}
}
