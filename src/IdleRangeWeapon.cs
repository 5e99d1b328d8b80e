using UnityEngine;

/// <summary>
/// A range weapon lying on the map, waiting to be picked up.
/// </summary>
public class IdleRangeWeapon : MonoBehaviour
{
    public RangeWeaponData Data;

    public void SetData(RangeWeaponData data)
    {
        Data = data;
        GetComponent<SpriteRenderer>().sprite = data.gameSprite;
    }
}
