/*
 * Covers which skins open from saved scores, selection and the highlight, random skin picks, the
 * skin that opens through rewarded ads, the congrats screens and the daily play streak. Each test
 * sets ScoreManager values or PlayerPrefs before Scene, so the collection reads them at start. It
 * then taps buttons by name and reads Items, the store, the congrats screen and the recorded
 * shares. Item indexes follow the default skin list in the comment above the class.
 */
using System;
using System.Linq;
using DalraVo.Achievement;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

// Default skins: 0 Classic (2 variants), 1 Ninja Kill 3, 2 Sprinter VictoryTime 120, 3 Pilot WatchAd 2,
// 4 Hunter TotalKill 10, 5 Snowman PlayWinterXTimes 1, 6 Yeti TotalYetiCatch 3 (5, 6 winter); Winter is on.
public class SkinTests : EngineTest
{
    /// <summary>
    /// The properties read the singletons on every access, so they point at the objects of the
    /// scene each test builds.
    /// </summary>
    static SkinItem[] Items => SkinCollection.Instance.skinItems;
    static SkinStoreManager Store => SkinStoreManager.Instance;
    static System.Collections.Generic.List<(string text, string url, Texture2D image, InstagramShareType type)> Shares =>
        TransportLayer.ShareMediaManager.Shares;

    [Fact]
    public void OpenedSkinsStepThroughCongratsWithInstagramShareThenMenu()
    {
        // Best kills 3 and yeti catches 3 open Ninja (1) and Yeti (6) at start, so a returning
        // player lands on congrats, Ninja first.
        ScoreManager.TotalPlayTime = 1;
        ScoreManager.BestKill = 3;
        ScoreManager.TotalYetiCatch = 3;
        Scene();
        Assert.Equal(UIScreenType.Congrats, Current);
        Assert.True(Items[1].Opened && Items[6].Opened);
        Assert.False(Items[1].lockPanel.activeSelf);
        var congrats = UIScreenController.Instance.congratsScreen;
        Assert.Equal("Ninja", congrats.skinHead.sprite.name);

        // The share image is captured a frame after the first tap; a second tap records a share
        // with the same texture at once.
        Tap("instagramButton");
        Assert.Empty(Shares);
        Engine.Frame();
        Assert.Equal("Ninja", Shares.Single().image.name);
        Tap("instagramButton");
        Assert.Same(Shares[0].image, Shares[1].image);

        // Close steps to the next opened skin, Yeti with its own hand sprites; closing the last
        // one goes to the menu.
        Tap("closeButton");
        Assert.Equal("Yeti", congrats.skinHead.sprite.name);
        Assert.Equal("YetiHands", congrats.skinHandRight.sprite.name);
        Tap("instagramButton");
        Engine.Frame();
        Assert.Equal("Yeti", Shares[2].image.name);
        Assert.Equal("Yeti", CaptureScreenshot.instance.skinshotCanvas.skinImage.sprite.name);

        Tap("closeButton");
        Assert.Equal(UIScreenType.Menu, Current);
        AssertNoErrors();
    }

    [Fact]
    public void SelectingAnOpenedSkinMovesTheHighlightAndTheStoreKeepsIt()
    {
        ScoreManager.TotalPlayTime = 1;
        // Ninja is saved as opened: Classic starts highlighted, tapping locked Sprinter keeps
        // index 0, and tapping Ninja moves the frame and saves index 1.
        PlayerPrefs.SetInt("Skin_Ninja", 1);
        Scene();
        Tap("skinsButton");
        Assert.True(Items[0].selectedFrame.activeSelf);
        Tap("SkinItem2");
        Assert.Equal(0, Store.SelectedSkinIndex);
        Tap("SkinItem1");
        Assert.False(Items[0].selectedFrame.activeSelf);
        Assert.True(Items[1].selectedFrame.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedSkinIndex"));
        Assert.Same(Store.SkinStore.skins[1].skinSprites, Store.GetSelectedSkin());

        // While the skins screen is open, quitting or pausing with true sets SkinMenuCheck, and
        // pausing with false does not; after backButton neither sets it.
        Engine.Quit();
        Assert.True(SkinStoreManager.SkinMenuCheck);
        SkinStoreManager.SkinMenuCheck = false;
        Engine.Pause(false);
        Assert.False(SkinStoreManager.SkinMenuCheck);
        Engine.Pause(true);
        Assert.True(SkinStoreManager.SkinMenuCheck);
        SkinStoreManager.SkinMenuCheck = false;
        Tap("backButton");
        Engine.Pause(true);
        Engine.Quit();
        Assert.False(SkinStoreManager.SkinMenuCheck);

        // 400 picks give enough draws to meet Classic's second variant and the Yeti skin, and
        // every pick must come from a store skin or one of its variants.
        var picks = Enumerable.Range(0, 400).Select(_ => Store.GetRandomSkin()).ToList();
        Assert.All(picks, p => Assert.Contains(Store.SkinStore.skins, s => s.skinSprites == p || s.multipleSkinSprites.Contains(p)));
        Assert.Contains(Store.SkinStore.skins[0].multipleSkinSprites[1], picks);
        Assert.Contains(Store.SkinStore.skins[6].skinSprites, picks);

        // With no saved date, the calculation stores today's UTC date and starts the streak at 1.
        SkinCollection.Instance.DailyPlayCalculation();
        Assert.Equal(DateTime.UtcNow.Date, Convert.ToDateTime(SkinStoreManager.LastDailyPlayDate).Date);
        Assert.Equal(1, SkinStoreManager.ConsecutiveDailyPlay);
        AssertNoErrors();
    }

    [Fact]
    public void CheckItemsOpensAtTheLimitVictoryTimeReversedAndCountsWinterSkins()
    {
        Scene();
        var winter = AchievementSystem.Instance.AchievementDataStore.Achievements.Where(a => a.Type == AchievementType.CollectWinterSkin).ToArray();
        // Kills 2 is one short of Ninja's 3, and 120.5 is over Sprinter's 120, while 119.9 below
        // opens it; nothing opens and IndexList stays empty.
        ScoreManager.BestKill = 2;
        ScoreManager.BestVictoryTime = 120.5f;
        SkinCollection.Instance.CheckItems();
        Assert.False(Items[1].Opened || Items[2].Opened);
        Assert.Empty(SkinCollection.Instance.IndexList);

        ScoreManager.BestKill = 3;
        ScoreManager.BestVictoryTime = 119.9f;
        SkinCollection.Instance.CheckItems();
        Assert.True(Items[1].Opened && Items[2].Opened);
        // Opening non-winter skins leaves the season count at 0 and the winter achievement locked.
        Assert.Equal(0, ScoreManager.TotalSeasonSkinCount);
        Assert.Equal(AchievementStatus.Locked, winter[0].GetAchievementStatus());

        ScoreManager.PlayWinterXTimes = 1;
        ScoreManager.TotalYetiCatch = 3;
        // The second call adds no duplicates; two winter skins give a season count of 2 and unlock
        // every winter-skin achievement.
        SkinCollection.Instance.CheckItems();
        SkinCollection.Instance.CheckItems();
        Assert.Equal(new[] { 1, 2, 5, 6 }, SkinCollection.Instance.IndexList);
        Assert.Equal(2, ScoreManager.TotalSeasonSkinCount);
        Assert.All(winter, a => Assert.Equal(AchievementStatus.Unlocked, a.GetAchievementStatus()));
    }

    [Fact]
    public void LockedWatchAdSkinCountsOnlyRewardsThenCongratsReturnsToSkins()
    {
        ScoreManager.TotalPlayTime = 1;
        Scene();
        Tap("skinsButton");
        // Both taps show a rewarded video, but only the REWARD one counts, so Pilot (needs 2)
        // stays locked; locked Hunter shows no video.
        Tap("SkinItem3");
        TransportLayer.AdManager.RewardedResult = AdResult.REWARD;
        Tap("SkinItem3");
        Assert.Equal(2, TransportLayer.AdManager.ShownRewardedVideos.Count(v => v.from == "RewardedSkin"));
        Assert.False(Items[3].Opened);
        Tap("SkinItem4");
        Assert.Equal(2, TransportLayer.AdManager.ShownRewardedVideos.Count);
        Tap("SkinItem3");
        Assert.True(Items[3].Opened);
        Assert.Equal(2, PlayerPrefs.GetInt("Skin_Pilot_WatchedAd"));

        // Leaving the skins screen with a new skin opened shows its congrats, and closing it
        // returns to the skins screen.
        Tap("backButton");
        Assert.Equal(UIScreenType.Congrats, Current);
        Assert.Equal("Pilot", UIScreenController.Instance.congratsScreen.skinHead.sprite.name);
        Tap("closeButton");
        Assert.Equal(UIScreenType.Skins, Current);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(99)]
    [InlineData(1)]
    public void MatchFallsBackToSkinZeroForASavedSkinPastTheEndOrNotOpened(int saved)
    {
        // A saved index past the list (99) or of an unopened skin (1) falls back to 0 when the
        // match starts, with Classic0 worn.
        PlayerPrefs.SetInt("SelectedSkinIndex", saved);
        Scene();
        StartFirstMatch();
        Assert.Equal("Classic0", GameManager.Instance.playerCharacter.skinRenderer.sprite.name);
        Assert.Equal(0, Store.SelectedSkinIndex);
    }

    [Fact]
    public void DailyPlayCountsANewDayOnceAndNotTwiceTheSameDay()
    {
        // A date from yesterday makes the match start count a new day, streak 2; a second
        // calculation the same day keeps 2.
        SkinStoreManager.LastDailyPlayDate = DateTime.UtcNow.AddDays(-1).ToString();
        Scene();
        StartFirstMatch();
        Assert.Equal(2, SkinStoreManager.ConsecutiveDailyPlay);
        SkinCollection.Instance.DailyPlayCalculation();
        Assert.Equal(2, SkinStoreManager.ConsecutiveDailyPlay);
    }
}
