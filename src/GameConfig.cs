/*
 * Plain serializable data classes for ad pacing and season settings, nested under GameConfig so
 * that JsonUtility can fill all of them from one JSON object.
 */
using UnityEngine;

[System.Serializable]
public class GameConfig
{
    public InterstitialConfig interstitialConfig = new InterstitialConfig();
    public RewardedConfig rewardedConfig = new RewardedConfig();
    public ClownSeasonSettings clownSeasonSettings = new ClownSeasonSettings();
}

[System.Serializable]
public class InterstitialConfig
{
    public int minShowTime = 0;
    public float minPlayTime = 0;
    /// <summary>
    /// Starts as a one-element array holding 0, so code that reads index 0 finds a value before any
    /// config is loaded.
    /// </summary>
    public int[] showGaps = new int[1];
    public int requestTime = 5;
}

[System.Serializable]
public class RewardedConfig
{
    public int[] showGaps = new int[1];
}

[System.Serializable]
public class ClownSeasonSettings
{
    public SeasonSetting[] seasons;
}
