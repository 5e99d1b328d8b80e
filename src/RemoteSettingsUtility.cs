using UnityEngine;

/// <summary>
/// Loads the encrypted game config from remote settings on Awake, before the objects that read it.
/// </summary>
public class RemoteSettingsUtility : MonoBehaviour
{
    private static RemoteSettingsUtility instance;
    public static RemoteSettingsUtility Instance => instance;

    public GeneralGameConfig GeneralConfig;

    private void Awake()
    {
        instance = this;

        // An absent key reads as empty; the config then keeps its current values.
        string data = RemoteSettings.GetString(GeneralConfig.ConfigKey);
        if (!string.IsNullOrEmpty(data))
            GeneralConfig.LoadGameConfig(data);
    }
}
