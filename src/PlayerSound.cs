using UnityEngine;

/// <summary>
/// The player's sounds, played through the RandomizedSound on the player. The sets RandomizedSound
/// has no name for (running loops, mount appearing, horse hit) are named here.
/// </summary>
public class PlayerSound : MonoBehaviour {
	public const string PLAYER_RUN = "PlayerRun";
	public const string HORSE_RUN = "HorseRun";
	public const string BULL_RUN = "BullRun";
	public const string HORSE_APPEAR = "HorseAppear";
	public const string BULL_APPEAR = "BullAppear";
	public const string HORSE_HIT = "HorseHit";

	private RandomizedSound sounds;
	// The running loop now playing, null when none.
	private string runSet;

	void Awake(){
		sounds = GetComponent<RandomizedSound>();
	}

	public void PlayGunshot(){
		sounds.PlayRandom(RandomizedSound.WEAPON_SHOOT);
	}

	public void PlayReload(){
		sounds.PlayRandom(RandomizedSound.WEAPON_RELOAD);
	}

	public void PlayBossDefeated(){
		sounds.PlayRandom(RandomizedSound.BOSS_WIN);
	}

	// The bull has no jump, slide or hit sets of its own and uses the horse's.
	public void PlayJumpSound(PlayerMountState state){
		Play(SetFor(state, RandomizedSound.PLAYER_JUMP, RandomizedSound.HORSE_JUMP, RandomizedSound.HORSE_JUMP));
	}

	public void PlayDownSound(PlayerMountState state){
		Play(SetFor(state, RandomizedSound.PLAYER_DOWN, RandomizedSound.HORSE_DOWN, RandomizedSound.HORSE_DOWN));
	}

	public void PlayHitSound(PlayerMountState state){
		Play(SetFor(state, RandomizedSound.OBSTACLE_HIT, HORSE_HIT, HORSE_HIT));
	}

	// Only a mount appears.
	public void PlayAppearSound(PlayerMountState state){
		Play(SetFor(state, null, HORSE_APPEAR, BULL_APPEAR));
	}

	/// <summary>
	/// Swaps the running loop for the one of the given state; NONE only stops it.
	/// </summary>
	public void PlayRunSound(PlayerMountState state){
		if (runSet != null)
			sounds.StopPlaying(runSet);
		runSet = SetFor(state, PLAYER_RUN, HORSE_RUN, BULL_RUN);
		Play(runSet);
	}

	string SetFor(PlayerMountState state, string unmounted, string horse, string bull){
		switch (state) {
		case PlayerMountState.UNMOUNTED:
			return unmounted;
		case PlayerMountState.HORSE:
			return horse;
		case PlayerMountState.BULL:
			return bull;
		}
		return null;
	}

	void Play(string set){
		if (set != null)
			sounds.PlayRandom(set);
	}
}
