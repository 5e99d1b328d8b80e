using UnityEngine;

/// <summary>
/// A power-up lying on the map; PowerUpPool scatters it and picks its type.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public PowerUpType Type;
}
