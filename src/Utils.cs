using DalraVo.TransportLayer;
using UnityEngine;

public class Utils : MonoBehaviour
{
    public static Utils instance;

    public static event System.Action OnSessionCountChanged;

    public static string StorePageURL => "https://play.google.com/store/apps/details?id=" + Application.identifier;

    public int SessionCount => SessionCounter.SessionCount;

    /// <summary>
    /// The first instance counts this start as a new session; a duplicate is destroyed and counts
    /// nothing.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        SessionCounter.SessionCount++;
        if (OnSessionCountChanged != null)
        {
            OnSessionCountChanged();
        }
    }
}
