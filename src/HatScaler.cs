/*
 * At start, scales this object by the entry for the current player index, or keeps its scale if
 * the array is too short.
 */
using UnityEngine;

public class HatScaler : MonoBehaviour
{
	public Vector3[] characterScales;

	void Start()
	{
		if (characterScales.Length > PlayerDataHelper.instance.CurrentPlayer)
		{
			transform.localScale = characterScales[PlayerDataHelper.instance.CurrentPlayer];
		}
	}
}
