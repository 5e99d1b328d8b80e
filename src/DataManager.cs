/*
 * Keeps running counts of rewarded and interstitial ads in PlayerPrefs; each read and write goes
 * straight to storage, defaulting to zero.
 */
using UnityEngine;

public static class DataManager
{
    public static int RewardedAdCount
    {
        get => PlayerPrefs.GetInt("RewardedAdCount", 0);
        set => PlayerPrefs.SetInt("RewardedAdCount", value);
    }

    public static int InterstitialAdCount
    {
        get => PlayerPrefs.GetInt("InterstitialAdCount", 0);
        set => PlayerPrefs.SetInt("InterstitialAdCount", value);
    }
}
