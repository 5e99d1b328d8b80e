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
        // A missing or unreadable value leaves the config as it is (LoadGameConfig logs why).
        GeneralConfig.LoadGameConfig(RemoteSettings.GetString(GeneralConfig.ConfigKey));
    }
}
