/*
 * Reads a no-ads purchase status that an older storage scheme left in PlayerPrefs. The stored
 * string is decrypted with AES, parsed as JSON into NoAdsData, and its status is returned. A
 * missing key and a decrypt or parse failure both give None, so callers cannot tell an absent
 * record from an unreadable one. RemoveOldData deletes the key.
 */
using UnityEngine;
using System;
using DalraVo.Security;

public class NoAdsBackwardCompatibility
{
    private const string NOADS_STORE_KEY = "CGNAData";
    private const string NOADS_SECURITY_KEY = "YOUR_NOADS_SECURITY_KEY";

    public enum NoAdsStatus { None = 0, Purchased = 1, Pending = 2, Invalid = 3 };

    public NoAdsBackwardCompatibility() { }

    public bool ContainsOldIAP()
    {
        return PlayerPrefs.HasKey(NOADS_STORE_KEY);
    }
    
    public void RemoveOldData()
    {
        PlayerPrefs.DeleteKey(NOADS_STORE_KEY);
    }

    public NoAdsStatus GetNoAdsStatus()
    {
        if (ContainsOldIAP())
        {
            try
            {
                string encryptedData = PlayerPrefs.GetString(NOADS_STORE_KEY);
                NoAdsData data = JsonUtility.FromJson<NoAdsData>(DalraVoSecurity.DecryptStringAES(encryptedData, NOADS_SECURITY_KEY));
                return data.status;
            }
            catch (Exception)
            {
                return NoAdsStatus.None;
            }
        }
        else
        {
            return NoAdsStatus.None;
        }
    }

    [Serializable]
    private class NoAdsData
    {
        public NoAdsStatus status;

        public NoAdsData(NoAdsStatus status)
        {
            this.status = status;
        }
    }
}
