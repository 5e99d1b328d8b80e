using UnityEngine;

/// <summary>
/// Marker left where a player died; DeathIconPool hands it out and parks it again.
/// </summary>
public class DeathIcon : MonoBehaviour
{
}
