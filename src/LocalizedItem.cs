/*
 * Fills the Text component on this object from localizationContent on enable and on every Localize
 * event. Pieces that start with '@' are looked up through LocalizationText, and other pieces are
 * copied as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedItem : MonoBehaviour
{
	private const char stringSeparator = '+';
	public string localizationContent;
	private Text textComponent;
	
	void Awake()
	{
		textComponent = GetComponent <Text>();
	}
	
	private void OnEnable()
	{
		EventManager.StartListening("Localize", Localize);
		Localize();
	}
	
	private void OnDisable()
	{
		EventManager.StopListening("Localize", Localize);
	}
	
	private void Localize()
	{
		char[] charString = localizationContent.ToCharArray();
		for (int i=0; i<charString.Length; i++)
		{
			// A space that follows a word becomes a separator and is lost, so "Hi there" shows as
			// "Hithere"; a leading space or the second of two spaces survives.
			if (charString[i] == ' ' && i > 0 && charString[i-1] != stringSeparator && charString[i-1] != ' ')
			{
				charString[i] = stringSeparator;
			}
		}
		
		string[] strings = new string(charString).Split(stringSeparator);
		
		textComponent.text = string.Empty;
		for (int i=0; i<strings.Length; i++)
		{
			if (strings[i].Length > 0 && strings[i][0] == '@')
			{
				textComponent.text += LocalizationText.GetText(strings[i]);
			}
			else
			{
				textComponent.text += strings[i];
			}
		}
	}
}
