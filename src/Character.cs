using UnityEngine;

/// <summary>
/// The player's character: its skin, its life and what it gathered during the match.
/// </summary>
public class Character : MonoBehaviour
{
    public Rigidbody2D rigidbody;
    public SpriteRenderer skinRenderer;
    public SpriteRenderer leftHandRenderer;
    public SpriteRenderer rightHandRenderer;

    [HideInInspector] public int KillCount, EggCount, GoldenEggCount, CandyCount, ZombieKillCount, YetiCatchCount;

    public bool IsAlive { get; private set; }
    // Players still alive, this one included, when it died.
    public int DeathRank { get; private set; }
    public float DeathTime { get; private set; }

    public void SetSkin(SkinSprites skin)
    {
        skinRenderer.sprite = skin.skin;
        leftHandRenderer.sprite = skin.hands;
        rightHandRenderer.sprite = skin.hands;
    }

    public void Spawn(Vector2 position)
    {
        rigidbody.position = position;
        KillCount = EggCount = GoldenEggCount = CandyCount = ZombieKillCount = YetiCatchCount = 0;
        IsAlive = true;
    }

    public void Die()
    {
        IsAlive = false;
        DeathRank = GameManager.Instance.PlayerCount;
        DeathTime = Time.time;
    }
}
