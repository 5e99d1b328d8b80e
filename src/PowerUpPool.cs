using UnityEngine;

/// <summary>
/// Power-ups of the current match: ResetPool parks them all, SpreadOnMap puts every parked one at a
/// free random spot with a random type.
/// </summary>
public class PowerUpPool : TrackedPool<PowerUp>
{
    private static PowerUpPool instance;
    public static PowerUpPool Instance => instance;

    public int poolSize = 10;
    public float radius = 3f;

    private void Awake()
    {
        instance = this;
        SetInitialPosition(Vector2.one * -200);
        Warm(poolSize);
    }

    public void ResetPool()
    {
        ReturnAll();
    }

    /// <summary>
    /// Tries 20 random spots per power-up, clear of boxes, weapons, trees and walls; one that finds
    /// none stays parked.
    /// </summary>
    public void SpreadOnMap()
    {
        int mask = 1 << GameLayers.Box.Value | 1 << GameLayers.Weapon.Value | 1 << GameLayers.Tree.Value | 1 << GameLayers.Wall.Value;
        int typeCount = System.Enum.GetNames(typeof(PowerUpType)).Length;
        for (int i = items.Count; i > 0; i--)
        {
            for (int tries = 0; tries < 20; tries++)
            {
                Vector2 pos = GameManager.Instance.GetRandomPosition(8f);
                if (Physics2D.OverlapCircle(pos, radius, mask, 0f) == null)
                {
                    PowerUp powerUp = GetItem();
                    powerUp.Type = (PowerUpType)Random.Range(0, typeCount);
                    powerUp.transform.position = pos;
                    break;
                }
            }
        }
    }
}
