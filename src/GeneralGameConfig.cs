/*
 * Holds the game's tuning config as a ScriptableObject and can replace it from an encrypted
 * string. LoadGameConfig decrypts the string with AES using SecurityKey, parses the JSON into a
 * wrapper, and takes the wrapper's gameConfig field.
 */
using DalraVo.Security;
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "GeneralGameConfigAsset", fileName = "GeneralGameConfigAsset")]
public class GeneralGameConfig : ScriptableObject
{
    public readonly string ConfigKey = "GameConfigV1";
    private readonly string SecurityKey = "YOUR_GAME_CONFIG_SECURITY_KEY";
    public GameConfig gameConfig = new GameConfig();

    /// <summary>
    /// Matches the top level of the JSON, which carries the config under a gameConfig key.
    /// </summary>
    [Serializable]
    private class GeneralGameData
    {
        public GameConfig gameConfig = new GameConfig();
    }

    public void LoadGameConfig(string dataString)
    {
        string formattedData = string.Empty;

        try
        {
            formattedData = DalraVoSecurity.DecryptStringAES(dataString, SecurityKey);
        }
        catch (Exception e)
        {
            Debug.Log("GeneralGameConfig decrypt error : " + e.Message);
            // A decrypt failure, like a parse failure below, only logs and returns, which leaves
            // the current gameConfig unchanged.
            return;
        }

        try
        {
            gameConfig = JsonUtility.FromJson<GeneralGameData>(formattedData).gameConfig;
        }
        catch (Exception e)
        {
            Debug.Log("GeneralGameConfig parse error : " + e.Message);
            return;
        }
    }
}
