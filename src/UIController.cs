using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD: money, distance, ammo and the shoot, reload and mount timers.
/// </summary>
public class UIController : MonoBehaviour {
	public static UIController instance = null;

	public Text goldText;
	public Text crystalsText;
	public Text distanceText;
	public Text ammoText;

	public Slider shootSlider;
	public Slider reloadSlider;
	public Slider mountSlider;

	// Prefab with a BonusTimerUI, pooled into bonusPanel by PlayerController.
	public GameObject bonusSlider;
	public GameObject bonusPanel;

	void Awake(){
		instance = this;
	}

	public void SetGold(int gold){
		goldText.text = gold.ToString();
	}

	public void SetCrystals(int crystals){
		crystalsText.text = crystals.ToString();
	}

	public void SetDistance(int distance){
		distanceText.text = distance.ToString();
	}

	/// <summary>
	/// Shows "left/total"; the reload slider is shown only while reloading.
	/// </summary>
	public void UpdateAmmo(int left, int total, bool reloading){
		ammoText.text = left + "/" + total;
		if (reloading)
			reloadSlider.value = 0;
		reloadSlider.gameObject.SetActive(reloading);
	}

	public void UpdateReloadSlider(float timer, float total){
		reloadSlider.maxValue = total;
		reloadSlider.value = timer;
	}

	/// <summary>
	/// A negative timer hides the mount slider (the player is mounted).
	/// </summary>
	public void SetMountTimer(float timer, float total){
		if (timer < 0) {
			mountSlider.gameObject.SetActive(false);
			return;
		}
		mountSlider.gameObject.SetActive(true);
		mountSlider.maxValue = total;
		mountSlider.value = timer;
	}
}
