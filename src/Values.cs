using UnityEngine;

/// <summary>
/// Tuning values of a match and of the rate popup.
/// </summary>
public class Values : MonoBehaviour
{
    private static Values instance;
    public static Values Instance => instance;

    [Header("Map objects")]
    public int HealthBoxCount = 8;
    public int AmmoBoxCount = 8;
    public int MeleeWeaponCount = 6;
    public int LaserCount = 2;
    public int FlameCount = 2;
    public int MiniGunCount = 2;
    public int ShotGunCount = 2;
    public int TripleCount = 2;

    // Radius of the map around the origin, in world units.
    public float MapSize = 100f;

    public RectTransform uiCanvasRect;

    [Header("Rate popup")]
    public RatePopupValues rate = new RatePopupValues();
    public RatePopupValues laterRate = new RatePopupValues();

    private void Awake()
    {
        instance = this;
    }
}
