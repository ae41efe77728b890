using UnityEngine;

public class PauseAnimationParticle : MonoBehaviour
{
	Animator animator;
	ParticleSystem partSystem;

	float animSpeed = 1f;
	bool particlesWerePlaying = false;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		partSystem = GetComponent <ParticleSystem>();
	}

	void OnEnable()
	{
		// Cleared on every enable and resume so a resume only replays a system that was playing at
		// the latest pause.
		particlesWerePlaying = false;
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
		if (partSystem && partSystem.isPlaying)
		{
			// Only systems that were playing when paused are resumed. Stopped ones stay stopped.
			particlesWerePlaying = true;
			partSystem.Pause();
		}
		if (animator)
		{
			// Stores the current speed so UnPause restores custom speeds, not just 1.
			animSpeed = animator.speed;
			animator.speed = 0f;
		}
	}

	void UnPause()
	{
		if (partSystem && particlesWerePlaying)
		{
			particlesWerePlaying = false;
			partSystem.Play();
		}
		if (animator)
		{
			animator.speed = animSpeed;
		}
	}
}
