using DalraVo.TransportLayer;

/// <summary>
/// Events for the app-tracking (attribution) side of the transport layer's analytics.
/// </summary>
public static class AppTrackingAnalyticUtility
{
    public static void ShareSkinEvent()
    {
        TransportLayer.AnalyticManager.SendEvent("AT_ShareSkin", AnalyticPlatform.All);
    }

    public static void InterstitialAdCountEvent(int count)
    {
        TransportLayer.AnalyticManager.SendEvent("AT_InterstitialAdCount", count);
    }

    public static void RewardedAdCountEvent(int count)
    {
        TransportLayer.AnalyticManager.SendEvent("AT_RewardedAdCount", count);
    }
}
