using UnityEngine;

public class DamageScreen : MonoBehaviour
{
    private static DamageScreen instance;
    public static DamageScreen Instance => instance;

    // The red overlay shown while the player takes damage.
    public GameObject overlay;

    private void Awake()
    {
        instance = this;
    }

    public void ResetDamageScreen()
    {
        overlay.SetActive(false);
    }
}
