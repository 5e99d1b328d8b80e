/*
 * Checks the seasonal special events: how ClownEvents picks the active event from the remote
 * season settings and each event's dates, the countdown, and the flyer popup that opens once per
 * event name through PlayerPrefs flags. It also checks the event counters on the achievement
 * screen and the match HUD, and the reading of the encrypted remote game config. Remote stores a
 * config under GameConfigV1 before Scene, so start-up reads it. Key takes the private SecurityKey
 * from a new GeneralGameConfig, so tests can encrypt values the game accepts.
 */
using System;
using System.Linq;
using System.Reflection;
using DalraVo.Security;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests : EngineTest
{
    static SpecialEvent ActiveEvent => ClownEvents.Instance.CurrentEvent;

    static Animator Flyer => EventFlyerController.Instance.GetComponent<Animator>();

    static string Key => (string)typeof(GeneralGameConfig).GetField("SecurityKey", BindingFlags.Instance | BindingFlags.NonPublic)
        .GetValue(ScriptableObject.CreateInstance<GeneralGameConfig>());

    static SeasonSetting Season(string name, bool on) => new SeasonSetting { seasonName = name, isEventActive = on };

    static void Remote(params SeasonSetting[] seasons) => RemoteSettings.SetString("GameConfigV1", MainScene.RemoteConfig(seasons));

    // The texts whose holder is shown, joined.
    static string Shown(params Graphic[] texts) =>
        string.Join(" ", texts.Where(t => t.transform.parent.gameObject.activeSelf).Select(t => t is Text x ? x.text : ((TMP_Text)t).text));

    [Fact]
    public void RemotelyEnabledEventIsActiveCountsDownAndShowsItsFlyerOnce()
    {
        ScoreManager.TotalPlayTime = 1;
        SpecialEvent announced = null;
        Action<SpecialEvent> listener = e => announced = e;
        // The handler is removed in finally because the event is static and would outlive this
        // test's scene.
        ClownEvents.onSpecialEvent += listener;
        try { Scene(); }
        finally { ClownEvents.onSpecialEvent -= listener; }
        // With no remote value, only the third event, WinterEvent, is enabled, and it is announced
        // and made current during start-up.
        Assert.Equal(new[] { false, false, true }, MainScene.Events.Select(e => e.isEnable));
        Assert.Same(MainScene.Events[2], announced);
        Assert.Same(announced, ActiveEvent);
        // The range allows for time passing since start-up. After EndDate moves to two days away,
        // one frame is enough for the countdown to follow.
        Assert.InRange(ClownEvents.Instance.EventDateCounter.Ticks, TimeSpan.FromDays(29.99).Ticks, TimeSpan.FromDays(30).Ticks);
        ActiveEvent.EndDate = DateTime.Now.AddDays(2).ToString();
        Engine.Frame();
        Assert.InRange(ClownEvents.Instance.EventDateCounter.Ticks, TimeSpan.FromDays(1.99).Ticks, TimeSpan.FromDays(2).Ticks);
        Assert.NotNull(GameObject.Find("eventPlayButton"));

        Assert.Equal("EventPopupOpen", Flyer.CurrentState);
        Assert.Equal("WinterEventFlyer", EventFlyerController.Instance.EventFlyer.sprite.name);
        // 540 by 960 is half the default Screen size of 1080 by 1920.
        Assert.Equal(new Vector2(540, 960), EventFlyerController.Instance.FlyerBorder.sizeDelta);
        Tap("CloseButton");
        Assert.Equal("EventPopupClose", Flyer.CurrentState);
        // The shown flag is stored, so the flyer stays closed in a fresh scene.
        Engine.UnloadAll();
        Scene();
        Assert.Null(Flyer.CurrentState);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(30, "EasterEvent")]
    [InlineData(-1, "HalloweenEvent")]
    public void RemoteSeasonsSwitchEventsByNameAndTheFirstInItsDatesWins(int easterEndsInDays, string active)
    {
        Remote(Season("Easter", true), Season("Winter", false));
        Scene(_ =>
        {
            MainScene.Events[0].EndDate = DateTime.Now.AddDays(easterEndsInDays).ToString();
            MainScene.Events[1].isEnable = MainScene.Events[2].isEnable = true;
        });
        Assert.Equal(new[] { true, true, false }, MainScene.Events.Select(e => e.isEnable));
        Assert.Equal(active, ActiveEvent.EventName);
    }

    [Theory]
    [InlineData(1, 30, true)]
    [InlineData(-30, -1, true)]
    [InlineData(-1, 30, false)]
    public void WithNoActiveEventClassicStaysAndTheMenuOffersNoEventPlay(int startsInDays, int endsInDays, bool on)
    {
        ScoreManager.TotalPlayTime = 1;
        Remote(Season("Winter", on));
        Scene(_ =>
        {
            MainScene.Events[2].StartDate = DateTime.Now.AddDays(startsInDays).ToString();
            MainScene.Events[2].EndDate = DateTime.Now.AddDays(endsInDays).ToString();
        });
        Engine.Frame();
        Assert.Equal("Classic", ActiveEvent.EventName);
        Assert.False(ActiveEvent.isEnable);
        Assert.Equal(0, ClownEvents.Instance.EventDateCounter.Ticks);
        Assert.Equal(UIScreenType.Menu, Current);
        Assert.Null(GameObject.Find("eventPlayButton"));
        Assert.Null(Flyer.CurrentState);
    }

    [Fact]
    public void FlyerOpensOncePerEventNameAndClassicClearsItsFlag()
    {
        PlayerPrefs.SetInt("isWinterEventFlyerShowed", 1);
        PlayerPrefs.SetInt("isClassicFlyerShowed", 1);
        Remote(Season("Easter", true));
        Scene(_ => MainScene.Events[0].eventFlyer = null);
        Assert.Equal("EventPopupOpen", Flyer.CurrentState);
        Assert.Equal(Color.black, EventFlyerController.Instance.EventFlyer.color);
        Assert.Equal(1, PlayerPrefs.GetInt("isEasterEventFlyerShowed"));

        Engine.UnloadAll();
        Remote(Season("Winter", true));
        Scene();
        Assert.Equal("WinterEvent", ActiveEvent.EventName);
        Assert.Null(Flyer.CurrentState);

        Engine.UnloadAll();
        Remote();
        Scene();
        Assert.Null(Flyer.CurrentState);
        Assert.Equal(0, PlayerPrefs.GetInt("isClassicFlyerShowed", -1));
    }

    [Theory]
    [InlineData("Easter", "4 2", "0 0")]
    [InlineData("Halloween", "3", "0")]
    public void EventCountersShowOnTheAchievementScreenAndTheEventMatchHud(string season, string totals, string hud)
    {
        ScoreManager.TotalPlayTime = 1;
        ScoreManager.TotalCollectedEggCount = 4;
        ScoreManager.TotalCollectedGoldenEggCount = 2;
        ScoreManager.TotalCollectedHalloweenCandyCount = 3;
        Remote(Season("Winter", false), Season(season, true));
        Scene();
        Tap("achievementButton");
        var a = UIScreenController.Instance.achievementScreen;
        Assert.Equal(totals, Shown(a.easterEggText, a.goldenEggText, a.halloweenCandyText));
        Tap("closeButton");
        Tap("eventPlayButton");
        RunUntil(() => Current == UIScreenType.Game);
        var g = GameScreen.Instance;
        Assert.Equal(hud, Shown(g.easterEggCount, g.goldenEggCount, g.halloweenCandy));
        EndMatch(2);
        Tap("Container");
        Tap("playButton");
        RunUntil(() => Current == UIScreenType.Game);
        Assert.Equal("", Shown(g.easterEggCount, g.goldenEggCount, g.halloweenCandy)); // a plain match after it shows none
        AssertNoErrors();
    }

    [Fact]
    public void RemoteGameConfigIsDecryptedAndParsedAtStart()
    {
        // The config is encrypted with the game's own key. requestTime, absent from the JSON,
        // reads 5, and Halloween becomes active from the parsed seasons.
        RemoteSettings.SetString("GameConfigV1", DalraVoSecurity.EncryptStringAES("{\"gameConfig\":{\"interstitialConfig\":{\"minShowTime\":40,\"showGaps\":[2,3]}," +
            "\"clownSeasonSettings\":{\"seasons\":[{\"seasonName\":\"Halloween\",\"isEventActive\":true}]}}}", Key));
        Scene();
        var config = RemoteSettingsUtility.Instance.GeneralConfig.gameConfig.interstitialConfig;
        Assert.Equal(40, config.minShowTime);
        Assert.Equal(new[] { 2, 3 }, config.showGaps);
        Assert.Equal(5, config.requestTime);
        Assert.Equal("HalloweenEvent", ActiveEvent.EventName);
    }

    [Theory]
    [InlineData("another key", "{\"gameConfig\":{}}", "decrypt error")]
    [InlineData(null, "{\"gameConfig\":", "parse error")]
    public void BadRemoteConfigKeepsTheCurrentOne(string key, string json, string error)
    {
        var config = ScriptableObject.CreateInstance<GeneralGameConfig>();
        config.LoadGameConfig(MainScene.RemoteConfig(Season("Winter", true)));
        var before = config.gameConfig;
        string value = DalraVoSecurity.EncryptStringAES(json, key ?? Key);
        config.LoadGameConfig(value);
        Assert.Same(before, config.gameConfig);
        Assert.Equal("Winter", before.clownSeasonSettings.seasons.Single().seasonName);
        Assert.Contains(Debug.Logs, l => l.StartsWith("GeneralGameConfig " + error));
        RemoteSettings.SetString("GameConfigV1", value);
        // Given the same bad value at start-up, the scene still opens on the first screen with
        // Classic active. The logged line starts with GeneralGameConfig, not Exception or Error,
        // so AssertNoErrors still passes.
        Scene();
        Assert.Equal(UIScreenType.First, Current);
        Assert.Equal("Classic", ActiveEvent.EventName);
        AssertNoErrors();
    }
}
