using UnityEngine;

/// <summary>
/// Death icons of the current match; every icon given out comes back when a new map is made.
/// </summary>
public class DeathIconPool : TrackedPool<DeathIcon>
{
    private static DeathIconPool instance;
    public static DeathIconPool Instance => instance;

    public int poolSize = 20;

    private void Awake()
    {
        instance = this;
        SetInitialPosition(Vector2.one * -200);
        Warm(poolSize);
    }

    public void ResetIcons()
    {
        ReturnAll();
    }
}
