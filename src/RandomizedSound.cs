/*
 * Holds named sets of clips, each with its own AudioSource, and plays a random clip from a set
 * found by name. Sets flagged playOnAwake start a random clip each time the component is enabled.
 * PlayRandom, StopPlaying and IsPlaying each search the list in order for the first set whose name
 * matches. When no set matches, they do nothing or return false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RandomizedSound : MonoBehaviour
{
	#region Sounds
	/// <summary>
	/// Some constants share a value, such as "BulletHit" and "PlayerHit", so those events play from
	/// the same set.
	/// </summary>
	public const string WEAPON_SHOOT = "Shoot";
	public const string WEAPON_RELOAD = "Reload";
	public const string OBSTACLE_SHOOT = "BulletHit";
	public const string OBSTACLE_HIT = "PlayerHit";
	public const string ENEMY_BULLET_HIT = "BulletHit";
	public const string ENEMY_PLAYER_HIT = "PlayerHit";
	public const string ENEMY_DEATH = "EnemyDeath";
	public const string ENEMY_AGRESSIVE = "EnemyAgressive";
	public const string ENEMY_SCARED = "EnemyScared";
	public const string ENEMY_SHOOT = "EnemyShoot";
	public const string BOSS_WIN = "BossWin";
	public const string BOSS_DIE = "BossDie";
	public const string BOSS_HIT =  "BossHit";
	public const string BOSS_START = "BossStart";
	public const string BULLET_PLAYER_HIT = "PlayerHit";
	public const string MENU_BUTTON = "ButtonPress";
	public const string MENU_BUTTON_BACK = "BackButton";
	public const string MENU_CHEST = "ChestOpen";
	public const string MENU_HORSE = "HorseUpgrade";
	public const string MENU_CRYSTAL_EXCHANGE = "CrystalExchange";
	public const string PLAYER_JUMP = "PlayerJump";
	public const string HORSE_JUMP = "HorseJump";
	public const string PLAYER_DOWN = "PlayerDown";
	public const string HORSE_DOWN = "HorseDown";
	public const string BOARD_JUMP = "BoardJump";
	public const string CHEST_REWARD = "ChestReward";
	#endregion
	
	[Serializable]
	public class RandomizedSoundSet
	{
		public string setName;
		public bool playOnAwake = false;
		public AudioSource audioSource;
		public AudioClip[] audioClips;
	}
	
	/// <summary>
	/// Lookups stop at the first match, so a repeated setName hides the sets after it.
	/// </summary>
	public List <RandomizedSoundSet> soundSets = new List <RandomizedSoundSet>();

	private void OnEnable()
	{
		for (int i=0; i<soundSets.Count; i++)
		{
			if (soundSets[i].playOnAwake)
			{
				// Integer Random.Range excludes its maximum, so every clip index from 0 to
				// Length-1 can be picked.
				soundSets[i].audioSource.clip = soundSets[i].audioClips[UnityEngine.Random.Range(0,soundSets[i].audioClips.Length)];
				// Stop then Play restarts the source from the beginning with the newly chosen
				// clip.
				soundSets[i].audioSource.Stop();
				soundSets[i].audioSource.Play();
			}
		}
		EventManager.StartListening("Pause", Pause);
		EventManager.StartListening("UnPause", UnPause);
	}

	private void OnDisable()
	{
		EventManager.StopListening("Pause", Pause);
		EventManager.StopListening("UnPause", UnPause);
	}

	private void Pause()
	{

	}

	private void UnPause()
	{

	}

	public void PlayRandom(string set)
	{
		int setInd = -1;
		for (int i=0; i<soundSets.Count; i++)
		{
			if (soundSets[i].setName == set)
			{
				setInd = i;
				break;
			}
		}

		// Returns without playing if the name is unknown, the set has no clips, or its AudioSource
		// is disabled.
		if (setInd == -1 || soundSets[setInd].audioClips.Length == 0 || !soundSets[setInd].audioSource.enabled)
		{
			return;
		}

		// Playing again restarts the source, cutting off any clip from this set that is still
		// sounding.
		soundSets[setInd].audioSource.clip = soundSets[setInd].audioClips[UnityEngine.Random.Range(0,soundSets[setInd].audioClips.Length)];
		
		soundSets[setInd].audioSource.Play();
	}

	public void StopPlaying(string set)
	{
		int setInd = -1;
		for (int i=0; i<soundSets.Count; i++)
		{
			if (soundSets[i].setName == set)
			{
				setInd = i;
				break;
			}
		}
		
		// This lookup also accepts a set with no AudioSource assigned and just returns.
		if (setInd == -1 || soundSets[setInd].audioSource == null)
		{
			return;
		}
		
		soundSets[setInd].audioSource.Stop();
	}

	public bool IsPlaying(string set)
	{
		int setInd = -1;
		for (int i=0; i<soundSets.Count; i++)
		{
			if (soundSets[i].setName == set)
			{
				setInd = i;
				break;
			}
		}

		if (setInd == -1)
		{
			return false;
		}
		// This reports the set's AudioSource state, so it is true for anything playing on that
		// source, not only clips started by PlayRandom.
		return soundSets[setInd].audioSource.isPlaying;
	}
}
