/*
 * Exercises the rating popup, the ad counters, the analytics wrappers, the old no-ads record
 * reader, cross promotion and receipt validation against local fakes. Ad and analytics effects are
 * read back from the TransportLayer managers' records. Cross promotion and receipts go through
 * UnityWebRequest, with HostRedirects sending each real host name to a local server's BaseUrl.
 * Cross builds an initialized manager whose coroutines run on a fresh host object, and Validate
 * drives one receipt check to its callback. Each test creates its servers with using, so they are
 * disposed when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.Security;
using DalraVo.TransportLayer;
using DalraVo.TransportLayer.Production;
using Servers;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Xunit;

public class TransportTests : EngineTest
{
    /// <summary>
    /// Both the fake server and Cross default to these 32-character credentials, so requests made
    /// with them are accepted.
    /// </summary>
    const string Key = "0123456789abcdef0123456789abcdef", Secret = "fedcba9876543210fedcba9876543210";

    class Runner : MonoBehaviour { }

    /// <summary>
    /// Gives each caller a new empty MonoBehaviour to start coroutines on.
    /// </summary>
    static Runner Host() => new GameObject("host").AddComponent<Runner>();

    static List<AnalyticRecord> Records => TransportLayer.AnalyticManager.Records;

    /// <summary>
    /// Takes the latest record with that name, so earlier events of the same name don't count.
    /// </summary>
    static AnalyticRecord Last(string name) => Records.Last(r => r.Name == name);

    [Fact]
    public void RatePopupAfterALongMatchAndItsYesNoAndMenuButtons()
    {
        Scene();
        var rate = RatePopup.Instance;
        Assert.Equal("Do you enjoy playing?", rate.titleText.text);
        Assert.Equal("Rate Now", rate.rateText.text);
        // After an 11-second match, closing the result returns to the menu with the popup shown.
        StartFirstMatch();
        Engine.Run(11);
        EndMatch(7);
        Tap("Close");
        Assert.Equal(UIScreenType.Menu, Current);
        Assert.True(rate.panel.activeSelf);

        // No sets Remind, counts one ignore and one session, stores today as M/d/yyyy and logs a
        // button event with Extra "No".
        Tap("noButton");
        Assert.False(rate.panel.activeSelf);
        Assert.Equal(RatePopup.RatePopupStatus.Remind, rate.RateStatus);
        Assert.Equal(1, rate.RateIgnoreCount);
        Assert.Equal(1, rate.RateSessionCount);
        Assert.Equal(DateTime.Now.ToString("M/d/yyyy"), rate.RemindDate);
        Assert.Equal("No", Last(AnalyticUtility.EventLabel.UIButtonLabel).Parameters["Extra"]);

        rate.ShowPopup();
        // Rate sets Showed and rates once; the menu's rate button rates again and hides itself.
        Tap("rateButton");
        Assert.False(rate.panel.activeSelf);
        Assert.Equal(RatePopup.RatePopupStatus.Showed, rate.RateStatus);
        Assert.Equal(1, TransportLayer.RatingSystem.RateCount);
        Assert.Contains(Records, r => r.Name == "UI_Button_RateAppPopup_Yes");

        Tap("rateButtonAtMenu");
        Assert.False(rate.rateButtonAtMenu.gameObject.activeSelf);
        Assert.Equal(2, TransportLayer.RatingSystem.RateCount);
        AssertNoErrors();
    }

    [Fact]
    public void CanShowRateKeepsSessionLengthIgnoreAndSameDayRules()
    {
        Scene();
        var rate = RatePopup.Instance;
        // The session must run over 10 s: 10 fails and 11 passes, while RateSessionCount 1 blocks
        // it.
        Assert.False(rate.CanShowRate(10));
        Assert.True(rate.CanShowRate(11));
        rate.RateSessionCount = 1;
        Assert.False(rate.CanShowRate(11));

        // After one No, the popup needs a remind date before today and a session count of 4 (3
        // fails); the same day fails.
        rate.noButton.onClick.Invoke();
        SessionCounter.SessionCount = 4;
        Assert.False(rate.CanShowRate(11));
        rate.RemindDate = DateTime.Now.AddDays(-1).ToString("M/d/yyyy");
        Assert.True(rate.CanShowRate(11));
        Assert.False(rate.CanShowRate(10));
        SessionCounter.SessionCount = 3;
        Assert.False(rate.CanShowRate(11));

        // After a second No it stays hidden, even with 9 sessions, yesterday's date and a 100 s
        // session.
        rate.noButton.onClick.Invoke();
        SessionCounter.SessionCount = 9;
        rate.RemindDate = DateTime.Now.AddDays(-1).ToString("M/d/yyyy");
        Assert.False(rate.CanShowRate(100));
    }

    [Fact]
    public void AdCountsGrowOnlyOnRewardAndOnCloseWithTheirAnalytics()
    {
        Scene();
        var ads = TransportLayer.AdManager;
        // A loaded unit counts as available only once its id matches the configured rewarded unit
        // id.
        ads.SetRewardedVideoLoaded("rv");
        Assert.False(AdUtilities.HasRewardedVideo());
        AdUtilities.RewardedAdUnitId = "rv";
        Assert.True(AdUtilities.HasRewardedVideo());

        // Without a reward result the rewarded count stays 0; with REWARD it becomes 1, and both
        // the count event and the user property carry "1".
        ads.ShowRewardedVideo("rv", "Test");
        Assert.Equal(0, DataManager.RewardedAdCount);
        ads.RewardedResult = AdResult.REWARD;
        ads.ShowRewardedVideo("rv", "Test");
        Assert.Equal(1, DataManager.RewardedAdCount);
        Assert.Equal("1", Last("AT_RewardedAdCount").Value);
        Assert.Equal("1", Last(AnalyticUtility.PropertyLabel.RewardedPropertyLabel).Value);

        // Run(1) moves Time.time off its start, so the stamp check means something; REWARD stamps
        // LastAdShowTime but only CLOSE counts an interstitial.
        Engine.Run(1);
        AdUtilities.HandleInterstitialAdShow("iv", AdResult.REWARD);
        Assert.Equal(0, DataManager.InterstitialAdCount);
        Assert.Equal(Time.time, AdUtilities.LastAdShowTime);
        AdUtilities.HandleInterstitialAdShow("iv", AdResult.CLOSE);
        Assert.Equal(1, DataManager.InterstitialAdCount);
        Assert.Equal("1", Last("AT_InterstitialAdCount").Value);
        Assert.Equal("1", Last(AnalyticUtility.PropertyLabel.InterstitialPropertyLabel).Value);
    }

    [Fact]
    public void AnalyticWrappersSendTheirParametersAndBuckets()
    {
        // The float popup count is sent as the text "3", while the ad count stays the float 2.
        AnalyticUtility.LogUI_ButtonEvent("Menu", "Try", 3f);
        Assert.Equal("3", Records[0].Parameters["PopupCount"]);
        AnalyticUtility.LogUI_ButtonEvent("Menu", "Try", "Watched", 2f);
        Assert.Equal(2f, Records[1].Parameters["AdCount"]);
        Assert.Equal("Watched", Records[1].Parameters["AdStatus"]);
        AnalyticUtility.LogGD_PlayerEvent("Match", "Kill", 4f);
        Assert.Equal(("GD_Player", "4", "Kill"), (Records[2].Name, Records[2].Value, Records[2].Parameters["Stats"]));
        AnalyticUtility.LogGD_PlayerAchievementEvent("stars_10", "Collected");
        Assert.Equal("stars_10", Records[3].Parameters["Achievement"]);

        // Seven kills fall in the Kills_5 bucket, logged as an event and as a Dimension02 record;
        // each dimension setter writes two records, so 500 s gives Time_Inf at 6 and the next read
        // is 8.
        AnalyticUtility.SetKillDimension(7);
        Assert.Equal(("Kills", "Kills_5"), (Records[4].Name, Records[4].Value));
        Assert.Equal((AnalyticManager.Dimension02, "Kills_5"), (Records[5].Kind, Records[5].Value));
        AnalyticUtility.SetTimeDimension(500);
        Assert.Equal("Time_Inf", Records[6].Value);
        AnalyticUtility.SetRewardedAdUserProperty(12);
        // Twelve rewarded ads fall in the "10" bucket, while the unlocked skin count is sent as it
        // is.
        Assert.Equal(("Rewarded", "10"), (Records[8].Name, Records[8].Value));
        AnalyticUtility.SetUnlockedSkinProperty(3);
        Assert.Equal(("UnlockedSkinCount", "3"), (Records[9].Name, Records[9].Value));
    }

    [Fact]
    public void NoOldNoAdsRecordIsNone()
    {
        // With no stored CGNAData there is no old purchase, and the status is None.
        var noAds = new NoAdsBackwardCompatibility();
        Assert.False(noAds.ContainsOldIAP());
        Assert.Equal(NoAdsBackwardCompatibility.NoAdsStatus.None, noAds.GetNoAdsStatus());
    }

    [Theory]
    [InlineData("not a record")]
    [InlineData(null)]
    public void UnreadableNoAdsRecordIsNone(string stored)
    {
        // Text that isn't a record, or a record encrypted with another key, counts as an old
        // purchase but reads as None.
        PlayerPrefs.SetString("CGNAData", stored ?? DalraVoSecurity.EncryptStringAES("{\"status\":1}", "some-other-key"));
        var noAds = new NoAdsBackwardCompatibility();
        Assert.True(noAds.ContainsOldIAP());
        Assert.Equal(NoAdsBackwardCompatibility.NoAdsStatus.None, noAds.GetNoAdsStatus());
    }

    /// <summary>
    /// Initializes with build 7 against the fake server's credentials by default; a short key or an
    /// empty secret makes Initialize throw.
    /// </summary>
    static CrossPromotionManager Cross(string key = Key, string secret = Secret)
    {
        var cross = new CrossPromotionManager();
        cross.Initialize(Host(), new CrossPromotionConfig { API_KEY = key, API_SECRET = secret, BUILD = "7" });
        return cross;
    }

    static CrossPromotionServer Server()
    {
        var server = new CrossPromotionServer(Key, Secret);
        // Sends the promotion host to this server for the rest of the test.
        UnityWebRequest.HostRedirects[CrossPromotionServer.Host] = server.BaseUrl;
        return server;
    }

    [Fact]
    public void CrossPromotionLoadsTheAdAndItsImageAndAClickOpensTheStore()
    {
        using var server = Server();
        var cross = Cross();
        Texture2D loaded = null;
        cross.OnCrossPromotionLoaded += t => loaded = t;
        // The request carries session 3, build 7 and the CENTER_LEFT placement; the reply's image
        // is downloaded once and is 4 by 2.
        cross.RequestAd(3);
        RunUntil(() => loaded != null);
        Assert.True(cross.IsAdLoaded());
        Assert.Equal((4, 2), (loaded.width, loaded.height));
        Assert.Equal(1, server.ImageDownloads);
        Assert.Equal((3, "7", "CENTER_LEFT"), (server.AdRequests[0].meta.session, server.AdRequests[0].meta.build_number, server.AdRequests[0].data.placement));

        // The store page opens the server's store URL and posts one click with the ad's request,
        // campaign and strategy ids.
        cross.ShowStorePage(3);
        RunUntil(() => NativeStore.OpenedUrls.Count == 1);
        Assert.Equal(server.StoreUrl, NativeStore.OpenedUrls[0]);
        var click = server.Clicks.Single().data;
        Assert.Equal(("req-1", "campaign-1", "strategy-1"), (click.req_id, click.campaign.id, click.strategy.id));
    }

    [Theory]
    [InlineData("0123456789abcdef", Secret, "api key")]
    [InlineData(Key, "", "api secret")]
    public void CrossPromotionInitializeRejectsAShortKeyOrSecret(string key, string secret, string what)
    {
        // Initialize throws a plain Exception whose message names the bad field.
        var e = Assert.Throws<Exception>(() => Cross(key, secret));
        Assert.Contains(what, e.Message);
    }

    [Fact]
    public void SecondAdRequestReadsTheImageFromTheCache()
    {
        using var server = Server();
        var cross = Cross();
        int loads = 0;
        cross.OnCrossPromotionLoaded += t => loads++;
        cross.RequestAd(1);
        RunUntil(() => loads == 1);
        // The image is cached in PlayerPrefs under a campaign key; after re-initializing, the next
        // request reads the cache, so there are two ad requests but one download.
        Assert.True(PlayerPrefs.HasKey("campaign-1-campaign-1-1"));
        Cross(); // a second instance initializes the shared state again
        cross.RequestAd(2);
        RunUntil(() => loads == 2);
        Assert.Equal((2, 1), (server.AdRequests.Count, server.ImageDownloads));
        Assert.Equal(4, cross.GetAdTexture().width);
    }

    [Theory]
    [InlineData(false, Key)]
    [InlineData(true, "ffffffffffffffffffffffffffffffff")]
    public void NoFillOrAnErrorReplyLeavesNoAdAndNoStorePage(bool fill, string key)
    {
        using var server = Server();
        // No fill, or a key the server refuses, fails the request once and leaves no ad or
        // texture; a later store call posts no click and opens nothing.
        server.Fill = fill;
        var cross = Cross(key);
        int failed = 0;
        cross.OnCrossPromotionFailed += () => failed++;
        cross.RequestAd(1);
        RunUntil(() => failed == 1);
        Assert.Equal(1, server.AdRequests.Count + server.RefusedRequests);
        Assert.False(cross.IsAdLoaded());
        Assert.Null(cross.GetAdTexture());
        cross.ShowStorePage(1);
        Engine.Run(0.5f);
        Assert.Empty(server.Clicks);
        Assert.Empty(NativeStore.OpenedUrls);
        Assert.Equal(0, server.ImageDownloads);
    }

    [Fact]
    public void AdRequestGoesOnWhereThePlatformHasNoAdvertisingId()
    {
        using var server = Server();
        // On a platform with no advertising id, the request still goes out with an empty id.
        Application.platform = RuntimePlatform.LinuxPlayer;
        var cross = Cross();
        cross.RequestAd(1);
        RunUntil(cross.IsAdLoaded);
        Assert.Equal("", server.AdRequests[0].meta.advertising_id);
    }

    /// <summary>
    /// Points the receipt host at the given server, validates a one-receipt product with that key
    /// and build 7, and waits for the callback's result.
    /// </summary>
    static IAPServerValidationResult? Validate(ReceiptValidationServer server, string key, string receipt)
    {
        UnityWebRequest.HostRedirects[ReceiptValidationServer.Host] = server.BaseUrl;
        var validator = new IAPServerValidator();
        validator.Initialize(new IAPServerValidatorSettings { securityKey = key, buildNumber = "7" });
        IAPServerValidationResult? result = null;
        Host().StartCoroutine(validator.ValidateReceiptOnServer(new Product(receipt), (r, p) => result = r));
        RunUntil(() => result != null);
        return result;
    }

    [Fact]
    public void ReceiptIsVerifiedOnlyAfterTheServerVerifiedIt()
    {
        using var server = new ReceiptValidationServer("test-receipt-key");
        // An unverified receipt fails; once the server marks it verified it passes, and the second
        // request carries the receipt and build 7.
        Assert.Equal(IAPServerValidationResult.FAILED, Validate(server, "test-receipt-key", "receipt-1"));
        server.Verify("receipt-1");
        Assert.Equal(IAPServerValidationResult.VERIFIED, Validate(server, "test-receipt-key", "receipt-1"));
        Assert.Equal(("receipt-1", "7"), (server.Requests[1].receipt, server.Requests[1].meta.build_number));
    }

    [Theory]
    [InlineData(ReceiptReply.Normal, "another-key", IAPServerValidationResult.FAILED)]
    [InlineData(ReceiptReply.SystemError, "test-receipt-key", IAPServerValidationResult.PENDING)]
    [InlineData(ReceiptReply.Unreadable, "test-receipt-key", IAPServerValidationResult.PENDING)]
    public void RefusedOrFailingValidationIsNotVerified(ReceiptReply reply, string key, IAPServerValidationResult expected)
    {
        // A wrong key fails outright, while a server error or an unreadable reply leaves the
        // result pending, never verified.
        using var server = new ReceiptValidationServer("test-receipt-key") { ReplyMode = reply };
        server.Verify("receipt-1");
        Assert.Equal(expected, Validate(server, key, "receipt-1"));
    }
}
