/*
 * Moves the camera behind the player each frame. It eases x toward a scaled player x, keeps y
 * fixed and holds z a set distance behind. The eased base stays in realCamPosition apart from the
 * shown position, so kick and shake offsets never feed back into the follow. Both effects freeze
 * while paused, and a NewGame event snaps the camera back to its start.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	public static CameraFollow instance;
	public Transform player;
	public float followSpeed = 20f;
	public float cameraY = 2.06f;
	public float cameraZ = 2.2f;
	public float cameraSideModifier = 0.7f;

	public bool followingY = false;
	public GameObject horizon;

	private Vector3 realCamPosition;

	#region Shaking
	private float shakingTime;
	private float shakingTimer;
	private float shakingAmplitude;
	private float shakingDampingTime;
	private float shakingDampingTimer;
	private bool shaking = false;
	#endregion

	private float kickTimer;
	private float kickTime;
	private Vector3 kickValue;
	private bool cameraKick = false;

	private void OnEnable()
	{
		EventManager.StartListening("NewGame", ResetPosition);
	}

	private void OnDisable()
	{
		EventManager.StopListening("NewGame", ResetPosition);
	}

	// Use this for initialization
	void Start ()
	{
		instance = this;
		ResetPosition();
	}

	private void ResetPosition()
	{
		transform.position = new Vector3(0f, cameraY, -cameraZ);
		realCamPosition = transform.position;
	}

	// Update is called once per frame
	void Update ()
	{
		Vector3 tempPosition = realCamPosition;
		// Steps x by followSpeed * deltaTime of the remaining gap to the target; with speed 20 and
		// a 0.1 s frame that step is twice the gap.
		float camLerpPos = tempPosition.x - (tempPosition.x - player.transform.position.x * cameraSideModifier) * followSpeed * Time.deltaTime;
		// If that step overshoots so the camera ends farther from the target than before, snap
		// straight to the target.
		if (Mathf.Abs(camLerpPos - player.transform.position.x * cameraSideModifier) > Mathf.Abs(tempPosition.x - player.transform.position.x * cameraSideModifier))
		{
			camLerpPos = player.transform.position.x * cameraSideModifier;
		}
		tempPosition.x = camLerpPos;
		tempPosition.y = cameraY;
		tempPosition.z = player.position.z - cameraZ;
		
		realCamPosition = tempPosition;

		Vector3 effectPosition = tempPosition;

		//kicking
		if (cameraKick && GameController.instance.gameState != GameState.STATE_PAUSED)
		{
			if (kickTimer < kickTime)
			{
				kickTimer += Time.deltaTime;
			}
			else
			{
				cameraKick = false;
			}

			Vector3 kickedValue;
			// The kick rises linearly to kickValue over the first half of kickTime and falls back
			// to zero over the second; with kickTime 0.4 and timer 0.1 the offset is half of
			// kickValue.
			if (kickTimer <= kickTime/2f)
			{
				kickedValue = Vector3.Lerp(Vector3.zero, kickValue, Mathf.Clamp01(kickTimer / (kickTime/2f)));
			}
			else
			{
				kickedValue = Vector3.Lerp(kickValue, Vector3.zero, Mathf.Clamp01((kickTimer - kickTime/2f) / (kickTime/2f)));
			}

			effectPosition += kickedValue;
		}

		//shaking
		if (shaking && GameController.instance.gameState != GameState.STATE_PAUSED)
		{
			if (shakingTimer < shakingTime)
			{
				shakingTimer += Time.deltaTime;
			}
			else
			{
				// Full strength lasts shakeTime, then the damping timer counts down; shaking ends
				// once it drops below zero.
				shakingDampingTimer -= Time.deltaTime;
			}

			if (shakingDampingTimer < 0f)
			{
				shakingDampingTimer = 0f;
				shaking = false;
			}

			// The amplitude is scaled by the damping fraction left, so the shake fades linearly to
			// nothing over dampingTime.
			effectPosition += Random.insideUnitSphere * shakingAmplitude * Mathf.Lerp(0f, 1f, shakingDampingTimer/shakingDampingTime);
		}

		transform.position = effectPosition;
	}

	public void StartShaking(float shakeTime, float amplitude, float dampingTime)
	{
		shakingTime = shakeTime;
		shakingTimer = 0f;
		shakingAmplitude = amplitude;
		shakingDampingTime = dampingTime;
		shakingDampingTimer = dampingTime;

		shaking = true;
	}

	public void KickCamera(float kickT, Vector3 kickVal)
	{
		kickTime = kickT;
		kickTimer = 0f;
		kickValue = kickVal;

		cameraKick = true;
	}

	public void StopShaking()
	{
		// Ends the full-strength phase so the fade-out starts next frame instead of stopping at
		// once.
		shakingTimer = shakingTime;
	}
}
