using UnityEngine;

/// <summary>
/// Where a character model holds its weapon and wears its hat.
/// </summary>
public class CharacterSlots : MonoBehaviour
{
    public Transform weaponSlot;
    public Transform hatSlot;
}
