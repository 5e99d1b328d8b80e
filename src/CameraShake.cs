using UnityEngine;

/// <summary>
/// Holds the camera's shaking flag, which the game screen clears when a match starts.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private static CameraShake instance;
    public static CameraShake Instance => instance;

    public bool isShaking;

    private void Awake()
    {
        instance = this;
    }
}
