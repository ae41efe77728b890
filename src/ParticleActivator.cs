/*
 * Plays the particle system each time the object is enabled and deactivates the object after three
 * seconds of play time. Pause and UnPause events pause and resume the particles.
 */
using UnityEngine;

public class ParticleActivator : MonoBehaviour
{
	private const float DISABLE_DELAY = 3f;
	private float disableTimer = 0f;
	private ParticleSystem particle;

	void Awake()
	{
		particle = GetComponent <ParticleSystem>();
	}

	void OnEnable()
	{
		// Reset so a re-enabled object gets its full three seconds again.
		disableTimer = 0f;
		particle.Play();
		EventManager.StartListening("Pause", Pause);
		EventManager.StartListening("UnPause", UnPause);
	}

	void OnDisable()
	{
		EventManager.StopListening("Pause", Pause);
		EventManager.StopListening("UnPause", UnPause);
	}

	void Pause()
	{
		particle.Pause();
	}

	void UnPause()
	{
		particle.Play();
	}

	void Update()
	{
		// The timer only runs in the playing state, so pauses and other states extend the object's
		// life.
		if (GameController.instance.gameState != GameState.STATE_PLAYING)
		{
			return;
		}
		disableTimer += Time.deltaTime;
		if (disableTimer >= DISABLE_DELAY)
		{
			gameObject.SetActive(false);
		}
	}
}
