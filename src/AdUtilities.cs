/*
 * Stores the ad unit ids and turns ad show results into saved counts and analytics calls. The two
 * handlers take the result that the transport layer reports. HasRewardedVideo asks the ad manager
 * for a loaded rewarded video, but only once a unit id has been set.
 */
using DalraVo.TransportLayer;
using UnityEngine;

public class AdUtilities
{
    /// <summary>
    /// While this is empty, HasRewardedVideo returns false without asking the ad manager.
    /// </summary>
    public static string RewardedAdUnitId = string.Empty;
    public static string InterstitalAdUnitId = string.Empty;
    public enum RewardedAd
    {
        RewardedSkin,
        TrySkin,
        StartStronger,
        Revive,
    }
    /// <summary>
    /// Holds Time.time of the latest interstitial result of any kind, because it is set before the
    /// result is checked.
    /// </summary>
    public static float LastAdShowTime = 0f;

    public static void HandleInterstitialAdShow(string unitId, AdResult result)
    {
        LastAdShowTime = Time.time;
        // Only a CLOSE result raises the interstitial count, and the same new total goes to both
        // the tracking event and the bucketed user property.
        if (result == AdResult.CLOSE)
        {
            DataManager.InterstitialAdCount++;
            AppTrackingAnalyticUtility.InterstitialAdCountEvent(DataManager.InterstitialAdCount);
            AnalyticUtility.SetInterstitialAdUserProperty(DataManager.InterstitialAdCount);
        }
    }

    public static void HandleRewardedAdShow(string unitId, string from, AdResult result)
    {
        // Only REWARD counts, so any other result leaves RewardedAdCount unchanged; unitId and
        // from play no part here.
        if (result == AdResult.REWARD)
        {
            DataManager.RewardedAdCount++;
            AppTrackingAnalyticUtility.RewardedAdCountEvent(DataManager.RewardedAdCount);
            AnalyticUtility.SetRewardedAdUserProperty(DataManager.RewardedAdCount);
        }
    }

    public static bool HasRewardedVideo()
    {
        if (!RewardedAdUnitId.Equals(string.Empty))
        {
            return TransportLayer.AdManager.HasRewardedVideo(RewardedAdUnitId);
        }
        return false;
    }

}
