using UnityEngine;

/// <summary>
/// Fills the map with the computer players for a match and reports when they are all in.
/// </summary>
public class AIManager : MonoBehaviour
{
    private static AIManager instance;
    public static AIManager Instance => instance;

    public event System.Action SpawnCompleted;

    // Computer players per match; the player makes one more.
    public int AICount = 19;

    private void Awake()
    {
        instance = this;
    }

    public void Spawn()
    {
        GameManager.Instance.PlayerCount = AICount + 1;
        if (SpawnCompleted != null)
        {
            SpawnCompleted();
        }
    }
}
