using UnityEngine;

/// <summary>
/// Jitters its object around its resting local position while isShaking is set. Put it on a child
/// of the moving camera rig so the two do not fight over one transform.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private static CameraShake instance;
    public static CameraShake Instance => instance;

    public bool isShaking;
    public float magnitude = 0.3f;
    private Vector3 restPosition;

    private void Awake()
    {
        instance = this;
        restPosition = transform.localPosition;
    }

    private void Update()
    {
        if (isShaking)
        {
            transform.localPosition = restPosition + (Vector3)(Random.insideUnitCircle * magnitude);
        }
        else if (transform.localPosition != restPosition)
        {
            transform.localPosition = restPosition;
        }
    }
}
