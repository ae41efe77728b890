/*
 * On each enable, shows one randomly picked object from cash and hides the others; integer
 * Random.Range excludes its upper bound.
 */
using UnityEngine;

public class CashRandomSelect : MonoBehaviour
{
    public GameObject[] cash;
    
    void OnEnable()
    {
        int rnd = Random.Range(0, cash.Length);
        for (int i=0; i<cash.Length; i++ )
        {
            if (i == rnd)
            {
                cash[i].SetActive(true);
            }
            else
            {
                cash[i].SetActive(false);
            }
        }
    }
}
