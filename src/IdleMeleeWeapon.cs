using UnityEngine;

/// <summary>
/// A melee weapon lying on the map, waiting to be picked up.
/// </summary>
public class IdleMeleeWeapon : MonoBehaviour
{
    public MeleeWeaponData Data;

    public void SetData(MeleeWeaponData data)
    {
        Data = data;
        GetComponent<SpriteRenderer>().sprite = data.gameSprite;
    }
}
