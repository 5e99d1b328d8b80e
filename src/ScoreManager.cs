/*
 * Every property reads or writes PlayerPrefs on each access and caches nothing, so a get always
 * sees the latest set, and a ++ on any counter reads the value and then writes it. A key that was
 * never written reads as 0, except BestVictoryTime. Unity writes PlayerPrefs to disk on
 * PlayerPrefs.Save or a normal quit, and allows them on the main thread only.
 */
using UnityEngine;

/// <summary>
/// Match results, totals and bests, kept in PlayerPrefs under the property names.
/// </summary>
public static class ScoreManager
{
    public static float LastSurviveTime
    {
        // A fresh install reads 0 here, so a zero time cannot be told apart from a value that was
        // never stored.
        get => PlayerPrefs.GetFloat("LastSurviveTime", 0f);
        set => PlayerPrefs.SetFloat("LastSurviveTime", value);
    }

    public static float TotalPlayTime
    {
        // As a float running sum this keeps whole-second steps only up to 16,777,216; past that,
        // adding 1 leaves the stored value unchanged.
        get => PlayerPrefs.GetFloat("TotalPlayTime", 0f);
        set => PlayerPrefs.SetFloat("TotalPlayTime", value);
    }

    // Lower is better; the large default keeps VictoryTime skins closed until a first victory.
    public static float BestVictoryTime
    {
        get => PlayerPrefs.GetFloat("BestVictoryTime", 9999f);
        set => PlayerPrefs.SetFloat("BestVictoryTime", value);
    }

    public static int LastRank
    {
        // Stored as a plain int, with 0 as the default.
        get => PlayerPrefs.GetInt("LastRank", 0);
        set => PlayerPrefs.SetInt("LastRank", value);
    }

    public static int LastKill
    {
        get => PlayerPrefs.GetInt("LastKill", 0);
        set => PlayerPrefs.SetInt("LastKill", value);
    }

    public static int TotalKillCount
    {
        // Changing any key string makes existing players read the default again, because their
        // saved value stays under the old key.
        get => PlayerPrefs.GetInt("TotalKillCount", 0);
        set => PlayerPrefs.SetInt("TotalKillCount", value);
    }

    public static int BestKill
    {
        get => PlayerPrefs.GetInt("BestKill", 0);
        set => PlayerPrefs.SetInt("BestKill", value);
    }

    public static int TotalVictories
    {
        get => PlayerPrefs.GetInt("TotalVictories", 0);
        set => PlayerPrefs.SetInt("TotalVictories", value);
    }

    public static int PlayEasterXTimes
    {
        // The three play counters below are separate keys; nothing in this class links any of them
        // to a date or a season.
        get => PlayerPrefs.GetInt("PlayEasterXTimes", 0);
        set => PlayerPrefs.SetInt("PlayEasterXTimes", value);
    }

    public static int PlayHalloweenXTimes
    {
        get => PlayerPrefs.GetInt("PlayHalloweenXTimes", 0);
        set => PlayerPrefs.SetInt("PlayHalloweenXTimes", value);
    }

    public static int PlayWinterXTimes
    {
        get => PlayerPrefs.GetInt("PlayWinterXTimes", 0);
        set => PlayerPrefs.SetInt("PlayWinterXTimes", value);
    }

    public static int TotalCollectedEggCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedEggCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedEggCount", value);
    }

    public static int TotalCollectedGoldenEggCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedGoldenEggCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedGoldenEggCount", value);
    }

    public static int TotalCollectedHalloweenCandyCount
    {
        get => PlayerPrefs.GetInt("TotalCollectedHalloweenCandyCount", 0);
        set => PlayerPrefs.SetInt("TotalCollectedHalloweenCandyCount", value);
    }

    public static int TotalZombieKillCount
    {
        get => PlayerPrefs.GetInt("TotalZombieKillCount", 0);
        set => PlayerPrefs.SetInt("TotalZombieKillCount", value);
    }

    public static int TotalEventKillCount
    {
        get => PlayerPrefs.GetInt("TotalEventKillCount", 0);
        set => PlayerPrefs.SetInt("TotalEventKillCount", value);
    }

    public static int TotalYetiCatch
    {
        get => PlayerPrefs.GetInt("TotalYetiCatch", 0);
        set => PlayerPrefs.SetInt("TotalYetiCatch", value);
    }

    public static int TotalVictoriesOnSnow
    {
        get => PlayerPrefs.GetInt("TotalVictoriesOnSnow", 0);
        set => PlayerPrefs.SetInt("TotalVictoriesOnSnow", value);
    }

    public static int TotalSeasonSkinCount
    {
        // Like the others, this has no upper bound here; callers decide when to increase it.
        get => PlayerPrefs.GetInt("TotalSeasonSkinCount", 0);
        set => PlayerPrefs.SetInt("TotalSeasonSkinCount", value);
    }
}
