/*
 * Drives the game's screen flow end to end. Each test builds the main scene, either directly or
 * through Returning, then taps buttons by name and advances simulated time with Engine.Run, Frame
 * or RunUntil. It then checks the current screen, which objects are visible, the score statistics,
 * and the records that TransportLayer's ad, analytics and share managers keep. Returning and
 * LoadRewardedAd prepare state that the scene reads when it is built. For that reason every test
 * that uses LoadRewardedAd calls it before Returning. Most tests finish with AssertNoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlowTests : EngineTest
{
    /// <summary>
    /// Both shortcuts read the singletons on every access, so they follow the new scene after
    /// Engine.UnloadAll instead of holding objects from the old one.
    /// </summary>
    static UIScreenController UI => UIScreenController.Instance;
    static TrySkinPopup Popup => UI.menuScreen.trySkinPopup;

    /// <summary>
    /// Sets TotalPlayTime to 30 before the scene is built, and the tests that use this helper
    /// expect the scene to open on the menu. Passing a season also replaces the remote GameConfigV1
    /// with an active event of that season.
    /// </summary>
    static void Returning(string season = null)
    {
        // With no season, the remote config is left as it is; in MenuButtonsReachTheirTargets that
        // config still has the Winter event on.
        if (season != null)
            RemoteSettings.SetString("GameConfigV1", MainScene.RemoteConfig(new SeasonSetting { seasonName = season, isEventActive = true }));
        ScoreManager.TotalPlayTime = 30;
        Scene();
    }

    /// <summary>
    /// Marks the "rewarded" unit as loaded and sets the result the ad manager reports once the
    /// video is shown. With an ad ready, the try-skin popup starts a SpinAd animation instead of
    /// SpinFree.
    /// </summary>
    static void LoadRewardedAd(AdResult result)
    {
        AdUtilities.RewardedAdUnitId = "rewarded";
        TransportLayer.AdManager.SetRewardedVideoLoaded("rewarded");
        TransportLayer.AdManager.RewardedResult = result;
    }

    [Fact]
    public void ReturningPlayerSeesScreenshotThenCongratsThenMenu()
    {
        ScoreManager.TotalPlayTime = 30;
        ScoreManager.BestKill = 3; // opens the Kill skin "Ninja"
        MainScene.Build();
        // Set after Build but before the first frame, so start-up finds a pending screenshot and
        // opens the Screenshot screen ahead of the Congrats screen and the menu.
        GameManager.Instance.screenshotTaken = true;
        Engine.Frame();
        Assert.Equal(UIScreenType.Screenshot, Current);
        Tap("closeButton");
        Assert.Equal(UIScreenType.Congrats, Current);
        Assert.Equal("Ninja", UI.congratsScreen.skinHead.sprite.name);
        Tap("closeButton");
        Assert.Equal(UIScreenType.Menu, Current);
        AssertNoErrors();
    }

    [Fact]
    public void ChangeCanvasKeepsOneScreenActiveAndThePreviousType()
    {
        Scene();
        var screens = new Component[] { UI.firstScreen, UI.menuScreen, UI.loadingScreen, UI.gameScreen, UI.resultScreen, UI.screenshotScreen,
            UI.tutorialScreen, UI.skinsScreen, UI.congratsScreen, UI.achievementScreen };
        // Re-evaluated on every call, so each assertion sees which screens are active at that
        // moment.
        Func<Component[]> active = () => screens.Where(s => s.gameObject.activeSelf).ToArray();
        UI.OpenSkinsScreen();
        Assert.Equal(new Component[] { UI.skinsScreen }, active());
        // No play time was set, so the scene opened on First, and that is what opening Skins
        // records as the previous type.
        Assert.Equal(UIScreenType.First, UI.PreviousScreenType);
        UI.ChangeCanvas(UIScreenType.Achievement, UI.achievementScreen.gameObject);
        Assert.Equal(new Component[] { UI.achievementScreen }, active());
        Assert.Equal(UIScreenType.Skins, UI.PreviousScreenType);
        // A null target still switches Current and shifts the previous type, but leaves every
        // listed screen inactive.
        UI.ChangeCanvas(UIScreenType.Menu, null);
        Assert.Empty(active());
        Assert.Equal(UIScreenType.Menu, Current);
        Assert.Equal(UIScreenType.Achievement, UI.PreviousScreenType);
    }

    [Fact]
    public void MenuButtonsReachTheirTargets()
    {
        Returning();
        Assert.Equal(UIScreenType.Menu, Current);
        Assert.True(UI.menuScreen.eventPlayButton.gameObject.activeSelf); // the scene's Winter event is on
        Tap("skinsButton");
        Assert.Equal(UIScreenType.Skins, Current);
        Tap("backButton");
        Tap("achievementButton");
        Assert.Equal(UIScreenType.Achievement, Current);
        UI.OpenMenuScreen();
        Tap("playButton");
        Assert.True(Popup.gameObject.activeSelf);
        Assert.False(GameManager.Instance.isEventPlayActive);
        Popup.gameObject.SetActive(false);
        Tap("eventPlayButton");
        Assert.True(Popup.gameObject.activeSelf);
        Assert.True(GameManager.Instance.isEventPlayActive);
        // The name filter keeps only main-menu button events, so the backButton tap adds nothing
        // here and the four taps appear in tap order.
        Assert.Equal(new[] { AnalyticUtility.MainMenuSkins, AnalyticUtility.MainMenuAchievement, AnalyticUtility.MainMenuPlay, AnalyticUtility.MainMenuEventPlay },
            TransportLayer.AnalyticManager.Records.Where(r => r.Kind == AnalyticManager.Event && r.Name.StartsWith("UI_Button_MainMenu_")).Select(r => r.Name));

        // After a reload with a config that has no season, the event button stays hidden.
        Engine.UnloadAll();
        RemoteSettings.SetString("GameConfigV1", MainScene.RemoteConfig());
        Scene();
        Assert.False(UI.menuScreen.eventPlayButton.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void TrySkinPopupWithoutAdSpinsThenStartsTheMatchFree()
    {
        Returning();
        Tap("playButton");
        Assert.Equal("SpinFree", Popup.SpinAnim.CurrentState);
        // With no ad ready, after 4.8 s the spin is still running on the menu, and the match must
        // begin within the next 0.5 s. It starts on classic ground, shows no video and is not an
        // event play.
        Engine.Run(4.8f);
        Assert.Equal(UIScreenType.Menu, Current);
        RunUntil(() => Current == UIScreenType.Game, 0.5f);
        Assert.False(Popup.gameObject.activeSelf);
        Assert.Empty(TransportLayer.AdManager.ShownRewardedVideos);
        Assert.Equal("ClassicGround", MapGenerator.Instance.mapGround.sprite.name);
        Assert.False(GameManager.Instance.EventPlay);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(AdResult.REWARD)]
    [InlineData(AdResult.CLOSE)]
    public void TrySkinPopupWithAdStartsOnlyOnReward(AdResult result)
    {
        LoadRewardedAd(result);
        Returning();
        Tap("playButton");
        Assert.StartsWith("SpinAd", Popup.SpinAnim.CurrentState);
        // No video may be shown during these 1.4 s. Within a further 0.2 s, exactly one TrySkin
        // video must appear and the popup must close.
        Engine.Run(1.4f); // spin 0.5 s + 1 s
        Assert.Empty(TransportLayer.AdManager.ShownRewardedVideos);
        RunUntil(() => TransportLayer.AdManager.ShownRewardedVideos.Count > 0, 0.2f);
        Assert.Equal(("rewarded", "TrySkin"), TransportLayer.AdManager.ShownRewardedVideos.Single());
        Assert.False(Popup.gameObject.activeSelf);
        // Only REWARD starts the match; CLOSE leaves the player on the menu even 6 s later.
        if (result == AdResult.REWARD)
            RunUntil(() => Current == UIScreenType.Game);
        else
        {
            Engine.Run(6);
            Assert.Equal(UIScreenType.Menu, Current);
        }
        AssertNoErrors();
    }

    [Fact]
    public void TrySkinPopupIgnoresOtherPlacementsAndStopsListeningWhenHidden()
    {
        LoadRewardedAd(AdResult.REWARD);
        Returning();
        Tap("playButton");
        // A finished video for the Revive placement must not close the open popup or start a
        // match.
        TransportLayer.AdManager.ShowRewardedVideo("rewarded", AdUtilities.RewardedAd.Revive.ToString());
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal(UIScreenType.Menu, Current);
        Popup.gameObject.SetActive(false);
        // Once the popup is hidden, even a TrySkin video is ignored.
        TransportLayer.AdManager.ShowRewardedVideo("rewarded", AdUtilities.RewardedAd.TrySkin.ToString());
        Engine.Run(3);
        Assert.Equal(UIScreenType.Menu, Current);
        Assert.Equal(2, TransportLayer.AdManager.ShownRewardedVideos.Count); // the hidden popup's spin stopped too
    }

    [Theory]
    [InlineData("Easter", 1, 0, 0)]
    [InlineData("Halloween", 0, 1, 0)]
    [InlineData("Winter", 0, 0, 1)]
    public void EventPlayCountsTheEventPicksItsMapAndShowsItsCounters(string season, int easter, int halloween, int winter)
    {
        // Exactly one season counter rises to 1; for example, "Halloween" gives {0, 1, 0}. The
        // ground uses the sprite HalloweenEventGround tinted with its EventColorChanger colour.
        // Egg counters show only for Easter and the candy counter only for Halloween.
        Returning(season);
        Tap("eventPlayButton");
        RunUntil(() => Current == UIScreenType.Game);
        Assert.Equal(new[] { easter, halloween, winter }, new[] { ScoreManager.PlayEasterXTimes, ScoreManager.PlayHalloweenXTimes, ScoreManager.PlayWinterXTimes });
        Assert.True(GameManager.Instance.EventPlay);
        var ground = MapGenerator.Instance.mapGround;
        Assert.Equal(season + "EventGround", ground.sprite.name);
        Assert.Equal(ground.GetComponent<EventColorChanger>().EventUiColor, ground.color);
        var hud = GameScreen.Instance;
        Assert.Equal(easter == 1, hud.easterEggCount.transform.parent.gameObject.activeSelf);
        Assert.Equal(easter == 1, hud.goldenEggCount.transform.parent.gameObject.activeSelf);
        Assert.Equal(halloween == 1, hud.halloweenCandy.transform.parent.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void MatchStartsThroughLoadingAfterSpawnAndRecoloursWhite()
    {
        Scene();
        var ground = MapGenerator.Instance.mapGround;
        var corner = UI.gameScreen.topLeft.GetComponent<Image>();
        // Painting both black lets the test prove that starting the match recolours them white.
        ground.color = corner.color = Color.black;
        var seen = new List<string>();
        // The order of the recorded entries proves that spawning finishes while Loading is shown
        // on classic ground, and that OnGameStart fires only after the screen has changed to Game
        // with a living player.
        AIManager.Instance.SpawnCompleted += () => seen.Add($"spawn {Current} {ground.sprite.name}");
        Action started = () => seen.Add($"start {Current} {GameManager.Instance.playerCharacter.IsAlive}");
        GameManager.OnGameStart += started;
        StartFirstMatch();
        // OnGameStart is static, so the handler is removed to keep it from firing in later tests.
        GameManager.OnGameStart -= started;
        Assert.Equal(new[] { "spawn Loading ClassicGround", "start Game True" }, seen);
        Assert.Equal(UIScreenType.Loading, UI.PreviousScreenType);
        Assert.Equal(20, GameManager.Instance.PlayerCount);
        Assert.Equal(Values.Instance.MapSize, GameManager.Instance.CurrentLivingAreaSize);
        Assert.Equal(Color.white, ground.color);
        Assert.Equal(Color.white, corner.color);
        AssertNoErrors();
    }

    [Fact]
    public void GameReadyFiresOncePerStart()
    {
        Scene();
        int starts = 0;
        Action count = () => starts++;
        GameManager.OnGameStart += count;
        StartFirstMatch();
        // Spawning outside the loading step must not raise OnGameStart, while a second StartGame
        // raises it again, bringing the count to 2.
        AIManager.Instance.Spawn(); // not loading: nothing starts
        Assert.Equal(1, starts);
        GameManager.Instance.StartGame(GameMode.ClosingBorder, false, SkinStoreManager.Instance.GetSelectedSkin(), MapType.Classic);
        RunUntil(() => Current == UIScreenType.Game);
        Engine.Frame();
        GameManager.OnGameStart -= count;
        Assert.Equal(2, starts);
    }

    [Fact]
    public void HudShowsCountersPointerAndScreenshot()
    {
        Scene();
        StartFirstMatch();
        var hud = GameScreen.Instance;
        hud.SetAliveCount(20);
        hud.SetKillCount(3);
        hud.ShowAmmoInfo();
        hud.SetAmmoAmountText(30);
        Assert.Equal(new[] { "20", "3", "30" }, new[] { hud.aliveCount.text, hud.killCount.text, hud.ammoAmountText.text });
        Assert.True(hud.ammoInfo.gameObject.activeSelf);
        hud.HideAmmoInfo();
        Assert.False(hud.ammoInfo.gameObject.activeSelf);

        var speed = hud.powerUps.Single(p => p.PowerUpType == PowerUpType.Speed);
        hud.AddPowerUp(PowerUpType.Speed);
        Assert.True(speed.gameObject.activeSelf);
        // A single power-up shows no number; a second one of the same type shows "2", and other
        // types stay hidden.
        Assert.Equal("", speed.countText.text); // no number for one
        hud.AddPowerUp(PowerUpType.Speed);
        Assert.Equal("2", speed.countText.text);
        Assert.False(hud.powerUps.Single(p => p.PowerUpType == PowerUpType.Shield).gameObject.activeSelf);

        // 50 percent gives 150 by 150 and 100 percent gives 300 by 300, so the size is 3 per
        // percent.
        hud.SetAreaIndicatorPergentage(50);
        Assert.Equal(new Vector2(150, 150), hud.areaIndicator.sizeDelta);
        hud.SetAreaIndicatorPergentage(100);
        Assert.Equal(new Vector2(300, 300), hud.areaIndicator.sizeDelta);
        Assert.False(hud.easterEggCount.transform.parent.gameObject.activeSelf);

        GameManager.Instance.playerCharacter.rigidbody.position = new Vector2(50, -25);
        Engine.Frame();
        // A player at (50, -25) puts the pointer at (75, -37.5), which is 1.5 times the world
        // position.
        Assert.Equal(new Vector2(75, -37.5f), hud.CharacterPointer.anchoredPosition);

        var button = (RectTransform)hud.takeScreenshot.transform;
        var rest = button.anchoredPosition;
        // The screenshot button rests for 4.5 s, slides to x = -195 within 1.5 s, stays there 4.5
        // s, then slides back within 1.5 s.
        Engine.Run(4.5f);
        Assert.Equal(rest, button.anchoredPosition);
        RunUntil(() => button.anchoredPosition == new Vector2(-195, rest.y), 1.5f);
        Engine.Run(4.5f);
        Assert.Equal(-195, button.anchoredPosition.x);
        RunUntil(() => button.anchoredPosition == rest, 1.5f);

        // During the capture frame the button is hidden and the controls are transparent. On the
        // next frame both return, the captured texture is shown, and the button stays disabled for
        // about 1.1 s.
        Tap("takeScreenshot");
        Assert.True(GameManager.Instance.screenshotTaken);
        Assert.False(hud.takeScreenshot.gameObject.activeSelf);
        Assert.Equal(0, hud.ControllerContainer.alpha);
        Engine.Frame();
        Assert.NotNull(hud.screenshotImage.texture);
        Assert.Same(CaptureScreenshot.instance.ScreenshotTexture, hud.screenshotImage.texture);
        Assert.True(hud.takeScreenshot.gameObject.activeSelf);
        Assert.Equal(1, hud.ControllerContainer.alpha);
        Assert.False(hud.takeScreenshot.enabled);
        Engine.Run(1.1f);
        Assert.True(hud.takeScreenshot.enabled);
        AssertNoErrors();
    }

    // Background tap does nothing on a victory and finishes a defeat; the rate popup only after a long enough match.
    [Theory]
    [InlineData(1, 0f)]
    [InlineData(2, 0f)]
    [InlineData(3, 0f)]
    [InlineData(7, 11f)]
    public void MatchEndShowsTheBoardForTheRankThenReturnsToTheMenu(int rank, float seconds)
    {
        Scene();
        SkinStoreManager.Instance.SkinStore.skins[2].SetOpenStatus(true); // else a quick victory opens the VictoryTime skin
        StartFirstMatch();
        Engine.Run(seconds);
        EndMatch(rank, 2);
        var r = UI.resultScreen;
        var confetti = GameManager.Instance.confetti;
        Assert.Equal(rank, ScoreManager.LastRank);
        // Only rank 1 shows the victory board and confetti. Ranks 2 and 3 get their own icon, and
        // anything above 3 gets the defeat icon.
        Assert.Equal(new[] { rank == 1, rank == 1, rank > 1, rank == 2, rank == 3, rank > 3 },
            new[] { r.VictoryBoard, confetti, r.DefeatBoard, r.SecondIcon, r.ThirdIcon, r.DefeatIcon }.Select(g => g.activeSelf));
        Assert.Equal("2", (rank == 1 ? r.VictoryLastKill : r.DefeatLastKill).text);
        if (rank > 1)
            Assert.Equal("#" + rank, r.DefeatRank.text);
        Tap("Container");
        if (rank == 1)
        {
            Assert.Equal(UIScreenType.Result, Current);
            Tap("Close");
            Assert.False(confetti.activeSelf);
        }
        Assert.Equal(UIScreenType.Menu, Current);
        // The rate popup appears only for a match longer than 10 s; here that is the rank 7 case
        // at 11 s.
        Assert.Equal(seconds > 10, RatePopup.Instance.panel.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void ScoresKeepBestsAndCountOnlyVictories()
    {
        Scene();
        StartFirstMatch();
        var game = GameManager.Instance;
        // Each round restarts timing with LastProcess4Start. A rank above 1 also needs the player
        // to die so that UpdateScoreData records a defeat.
        foreach (var (rank, seconds, kills) in new[] { (1, 10f, 5), (4, 5f, 2), (1, 30f, 1) })
        {
            game.LastProcess4Start();
            Engine.Run(seconds);
            game.playerCharacter.KillCount = kills;
            game.PlayerCount = rank;
            if (rank > 1)
                game.playerCharacter.Die();
            game.UpdateScoreData();
            Assert.Equal(rank, ScoreManager.LastRank);
        }
        // Kills 5, 2 and 1 give a best of 5 and a total of 8. The two wins take 10 s and 30 s, so
        // the best is 10. Play time is 10 + 5 + 30 = 45.
        Assert.Equal(5, ScoreManager.BestKill);
        Assert.Equal(8, ScoreManager.TotalKillCount);
        Assert.Equal(2, ScoreManager.TotalVictories);
        Assert.InRange(ScoreManager.BestVictoryTime, 9.9f, 10.1f);
        Assert.InRange(ScoreManager.TotalPlayTime, 44.9f, 45.1f);
    }

    [Fact]
    public void TakenScreenshotGivesAResultCardToShare()
    {
        Scene();
        StartFirstMatch();
        Tap("takeScreenshot");
        Engine.Frame();
        var shot = CaptureScreenshot.instance.ScreenshotTexture;
        Engine.Run(3);
        // Ending second with one kill after a screenshot redraws the card: silver cup, "#2", "1"
        // and the survival time cut to whole seconds. The card is a new texture, not the frame
        // captured earlier.
        EndMatch(2, 1);
        Engine.Frame();
        var board = ScreenshotScoreboard.Instance;
        Assert.Equal(new[] { false, true, false }, new[] { board.VictoryCup, board.SilverCup, board.BronzeCup }.Select(c => c.activeSelf));
        Assert.Equal(new[] { "#2", "1", ((int)ScoreManager.LastSurviveTime).ToString() }, new[] { board.LastRank.text, board.LastKill.text, board.SurvivalTime.text });
        var card = CaptureScreenshot.instance.ScreenshotTexture;
        Assert.NotSame(shot, card);

        // Closing the result screen goes to the Screenshot screen rather than the menu while a
        // screenshot is pending; closing that screen clears the flag.
        Tap("Close");
        Assert.Equal(UIScreenType.Screenshot, Current);
        Assert.Same(card, UI.screenshotScreen.screenshotImage.texture);
        Tap("shareButton");
        var share = TransportLayer.ShareMediaManager.Shares.Single();
        Assert.Same(card, share.image);
        Assert.Equal((Utils.StorePageURL, InstagramShareType.CHOOSER), (share.url, share.type));
        Tap("closeButton");
        Assert.False(GameManager.Instance.screenshotTaken);
        Assert.Equal(UIScreenType.Menu, Current);
        AssertNoErrors();
    }

    [Fact]
    public void ResultCardShowsOneCupAtMost()
    {
        Scene();
        var b = ScreenshotScoreboard.Instance;
        var cups = new[] { b.VictoryCup, b.SilverCup, b.BronzeCup };
        // Each entry pairs a rank with the index of the single cup expected: rank 1 is the victory
        // cup, rank 3 bronze, and rank 7 uses -1 for none.
        foreach (var (rank, cup) in new[] { (1, 0), (3, 2), (7, -1) })
        {
            b.SetScreenshot(rank, 0, 0);
            Assert.Equal(cups.Select((c, i) => i == cup), cups.Select(c => c.activeSelf));
        }
    }
}
