/*
 * Sets up a bonus timer display. SetBonusSlider sets the slider's maximum and swaps the icon to
 * the sprite for the given bonus type; the slider's current value is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusTimerUI : MonoBehaviour
{
	public Image bonusImage;
	public Slider bonusSlider;

	public Sprite doubleDamageSprite;
	public Sprite fastReloadSprite;
	public Sprite magnetSprite;
	public Sprite doubleCoinsSprite;
	public Sprite weaponLvlSprite;
	
	public void SetBonusSlider(float maxValue, BonusItemType bonusItem)
	{
		bonusSlider.maxValue = maxValue;

		// A bonus type with no case here keeps whatever sprite was shown before.
		switch (bonusItem)
		{
		case BonusItemType.DoubleCoins:
			bonusImage.sprite = doubleCoinsSprite;
			break;
		case BonusItemType.FastReload:
			bonusImage.sprite = fastReloadSprite;
			break;
		case BonusItemType.Magnet:
			bonusImage.sprite = magnetSprite;
			break;
		case BonusItemType.DoubleDamage:
			bonusImage.sprite = doubleDamageSprite;
			break;
		case BonusItemType.WeaponLvlBoost:
			bonusImage.sprite = weaponLvlSprite;
			break;
		}
	}
}
