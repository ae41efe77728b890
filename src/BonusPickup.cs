using UnityEngine;

/// <summary>
/// A bonus lying on the track (the prefab PlayerDataHelper.GetBonusGO hands out). Touching it gives
/// the player its bonus.
/// </summary>
public class BonusPickup : MonoBehaviour {
	public BonusItemType bonusType;

	void OnTriggerEnter(Collider other){
		if (other.tag == "Player" && GameController.instance.gameState == GameState.STATE_PLAYING) {
			PlayerController.instance.SetBonus(bonusType);
			gameObject.SetActive(false);
		}
	}
}
