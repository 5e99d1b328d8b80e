/*
 * Checks achievement tiers, the star currency, the achievement screen with its flying-star
 * animation, and the ranking panel, each on the main scene that EngineTest.Scene builds and runs
 * for one frame. The shortcut properties look up the singletons afresh on each use, so they follow
 * the new objects after Engine.UnloadAll and another Scene. Some tests seed PlayerPrefs,
 * ScoreManager or RankingManager before Scene so that start-up reads them. Tests that open the
 * achievement screen first set ScoreManager.TotalPlayTime to 1, and the scene then starts on the
 * menu, which holds achievementButton.
 */
using System.Linq;
using System.Reflection;
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using DalraVo.TransportLayer;
using UnityEngine;
using Xunit;

// Default tiers: stars_10/30/60 (TotalStarCount, rewards 10/20/30), winter_1/2 (CollectWinterSkin, WinterEvent).
// Ranks: Bronze 1-4 at 10/20/40/60 stars, Silver 1-4 at 90/120/160/200.
public class AchievementTests : EngineTest
{
    static AchievementSystem Sys => AchievementSystem.Instance;
    static StarCurrency Stars => CurrencyManager.Instance.StarCurrency;
    static AchievementData Tier(string id) => Sys.AchievementDataStore.Achievements.Single(a => a.Id == id);
    /// <summary>
    /// Lists one tier per type, the lowest one not yet collected, so collecting stars_10 turns the
    /// first entry into stars_30.
    /// </summary>
    static string[] UiIds => Sys.GetAchievementDataForUI().Select(a => a.Id).ToArray();
    static AchievementScreen Screen => UIScreenController.Instance.achievementScreen;
    static RankingPanel Ranks => Screen.RankingPanel;

    [Fact]
    public void TiersUnlockInOrderAndARewardIsCollectedOnce()
    {
        Scene();
        Assert.Equal(new[] { "stars_10", "winter_1" }, UiIds);
        Assert.False(Sys.CanCollectAnyReward());
        // Before any check every tier is locked, so collecting fails.
        Assert.False(Sys.CollectAchievement(AchievementType.TotalStarCount, "stars_10"));

        Sys.CheckAchievement(AchievementType.TotalStarCount, 10);
        Sys.CheckAchievement(AchievementType.TotalStarCount, 30);
        Assert.Equal(AchievementStatus.Unlocked, Tier("stars_30").GetAchievementStatus());
        Assert.Equal(AchievementStatus.Locked, Tier("stars_60").GetAchievementStatus());
        Assert.True(Sys.CanCollectAnyReward());

        Assert.True(Sys.CollectAchievement(AchievementType.TotalStarCount, "stars_10"));
        Assert.False(Sys.CollectAchievement(AchievementType.TotalStarCount, "stars_10"));
        Assert.Equal(10, Stars.TotalAmount);
        Assert.Equal(new[] { "stars_30", "winter_1" }, UiIds);
        Assert.Single(TransportLayer.AnalyticManager.Records, r => r.Name == "GD_Player_Achievement_Collect_stars_10");
        Assert.True(Sys.CollectAchievement(AchievementType.TotalStarCount, "stars_30"));
        Assert.False(Sys.CanCollectAnyReward());
    }

    [Fact]
    public void TiersStopAtTheFirstThatDoesNotUnlock()
    {
        Scene(root =>
        {
            // The callback edits the built hierarchy before Scene runs its first frame; passing
            // true also searches inactive objects.
            var list = root.GetComponentInChildren<AchievementSystem>(true).AchievementDataStore.Achievements;
            list.Reverse(0, 2);
        });
        Sys.CheckAchievement(AchievementType.TotalStarCount, 10);
        Assert.Equal(AchievementStatus.Locked, Tier("stars_10").GetAchievementStatus());
        Sys.CheckAchievement(AchievementType.TotalStarCount, 30);
        Assert.Equal(AchievementStatus.Unlocked, Tier("stars_10").GetAchievementStatus());
    }

    [Theory]
    [InlineData(true, 59, AchievementStatus.Locked)]
    [InlineData(true, 60, AchievementStatus.Unlocked)]
    [InlineData(false, 60, AchievementStatus.Locked)]
    [InlineData(false, 59, AchievementStatus.Unlocked)]
    public void CheckPointMeetsTheTargetOrStaysStrictlyBelowIt(bool largerIsBetter, int point, AchievementStatus expected)
    {
        var a = ScriptableObject.CreateInstance<AchievementData>();
        // The three fields are private, so they are set through reflection, and Init runs only
        // after all of them hold their values.
        foreach (var (field, value) in new (string, object)[] { ("id", "time_60"), ("targetPoint", 60), ("largerIsBetter", largerIsBetter) })
            typeof(AchievementData).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(a, value);
        a.Init();
        // CheckPoint returns the new status, and the tier keeps it afterwards.
        Assert.Equal(expected, a.CheckPoint(point));
        Assert.Equal(expected, a.GetAchievementStatus());
    }

    [Fact]
    public void StarsPersistReCheckStarTiersAndCollectedTiersAddStars()
    {
        Scene();
        Stars.Earn(30);
        Assert.Equal(AchievementStatus.Unlocked, Tier("stars_30").GetAchievementStatus());
        Assert.True(Stars.Spend(25));
        Assert.True(Sys.CollectAchievement(AchievementType.TotalStarCount, "stars_30"));
        Assert.Equal(25, Stars.TotalAmount);

        Engine.UnloadAll();
        Scene();
        Assert.Equal(25, Stars.TotalAmount);
        Assert.Equal(25, PlayerPrefs.GetInt("Currency_Star"));
    }

    [Fact]
    public void SpendingMoreStarsThanHeldChangesNothing()
    {
        Scene();
        Stars.Earn(5);
        int changes = 0;
        Stars.OnCurrencyChanged += _ => changes++;
        // A spend above the balance returns false without raising OnCurrencyChanged or changing
        // the stored value; spending exactly the balance succeeds and leaves 0.
        Assert.False(Stars.Spend(6));
        Assert.Equal(0, changes);
        Assert.Equal(5, PlayerPrefs.GetInt("Currency_Star"));
        Assert.True(Stars.Spend(5));
        Assert.Equal(0, Stars.TotalAmount);
    }

    /// <summary>
    /// Rows leaves out inactive rows, while AnimStars passes true and so counts the whole star
    /// pool, shown or hidden.
    /// </summary>
    static AchievementRow[] Rows => Screen.AchievementPanel.rowContainer.GetComponentsInChildren<AchievementRow>();
    static StarAnim[] AnimStars => Screen.AnimStarContainer.GetComponentsInChildren<StarAnim>(true);

    static void OpenScreenWithStarsToCollect()
    {
        ScoreManager.TotalPlayTime = 1;
        // Stored before Scene so stars_10 starts unlocked with 0 stars held, which gives the
        // screen exactly one row to collect.
        PlayerPrefs.SetInt("Achievement_Unlock_stars_10", 1);
        Scene();
        Tap("achievementButton");
        Assert.Equal(UIScreenType.Achievement, Current);
    }

    [Fact]
    public void CollectOnTheScreenSendsStarsFromTheRowToTheCounterAndBackToThePool()
    {
        // With Easter on instead of Winter, only the star tiers have a row.
        RemoteSettings.SetString("GameConfigV1", MainScene.RemoteConfig(new SeasonSetting { seasonName = "Easter", isEventActive = true }));
        OpenScreenWithStarsToCollect();

        var row = Rows.Single();
        Assert.Equal("Star Collector", row.titleText.text);
        Assert.True(row.collectButton.interactable);
        Assert.Equal("0", Screen.CurrencyPanel.starText.text);

        // Collecting pays 10 to the counter and replaces the row with stars_30, which is still
        // locked. It also plays the counter's change state and shows one star at the row's
        // position.
        row.collectButton.onClick.Invoke();
        Assert.Equal("10", Screen.CurrencyPanel.starText.text);
        Assert.Equal("Star Hoarder", Rows.Single().titleText.text);
        Assert.False(Rows.Single().collectButton.interactable);
        Assert.Equal("CurrencyInfoChange", Screen.CurrencyPanel.GetComponent<Animator>().CurrentState);
        Assert.Equal(row.transform.position, AnimStars.Single(s => s.gameObject.activeSelf).transform.position);

        // A star counts as arrived when it comes within 1.5 units of a point 1.6 to the right of
        // the counter. The loop ends once 8 distinct stars have arrived and every pooled star is
        // hidden with isCompleted cleared. The pool still holds 50 afterwards, so flown stars are
        // reused and none are added.
        var flown = new System.Collections.Generic.HashSet<StarAnim>();
        var end = Screen.CurrencyPanel.transform.position + new Vector3(1.6f, 0, 0);
        RunUntil(() =>
        {
            foreach (var s in AnimStars.Where(s => s.gameObject.activeSelf && Vector3.Distance(s.transform.position, end) <= 1.5f))
                flown.Add(s);
            return flown.Count == 8 && AnimStars.All(s => !s.gameObject.activeSelf && !s.isCompleted);
        });
        Assert.Equal(50, AnimStars.Length);

        Tap("closeButton");
        Assert.Equal(UIScreenType.Menu, Current);
        AssertNoErrors();
    }

    [Fact]
    public void HidingTheScreenClearsStarsInFlight()
    {
        OpenScreenWithStarsToCollect();
        Rows[0].collectButton.onClick.Invoke();
        Engine.Run(0.2f);
        // The image is scaled up so the close can be seen to reset it to one; closing also moves
        // every star, in flight or not, to the origin.
        Screen.StarCurrencyImage.localScale = new Vector3(2, 2, 2);
        Tap("closeButton");
        Assert.All(AnimStars, s => Assert.Equal(Vector3.zero, s.transform.position));
        Assert.Equal(Vector3.one, Screen.StarCurrencyImage.localScale);

        // Unlocks stars_30 so the reopened screen has a row to collect. The counter is forced to
        // Idle first, so seeing its change state and a star at the row proves the animation runs
        // again after the hide.
        Sys.CheckAchievement(AchievementType.TotalStarCount, 30);
        Tap("achievementButton");
        var counter = Screen.CurrencyPanel.GetComponent<Animator>();
        counter.Play("Idle");
        Rows[0].collectButton.onClick.Invoke();
        Assert.Equal("CurrencyInfoChange", counter.CurrentState);
        Assert.Equal(Rows[0].transform.position, AnimStars.Single(s => s.gameObject.activeSelf).transform.position);
    }

    [Fact]
    public void RankingPanelShowsStarsNeededThenUpgradesWithTheBadgeAnimation()
    {
        ScoreManager.TotalPlayTime = 1;
        RankingManager.RankID = 0;
        PlayerPrefs.SetInt("Currency_Star", 15);
        Scene();
        Tap("achievementButton");
        Assert.Equal("Bronze 1", Ranks.RankTitle.text);
        Assert.Equal("Bronze0", Ranks.RankImage.sprite.name);
        Assert.Equal("Bronze Set", Ranks.BadgeSetTitle.text);
        Assert.Equal(new[] { Color.white, Color.black, Color.black, Color.black }, Ranks.ClosedBadges.Select(b => b.color));
        Assert.Contains(">5 <", Ranks.NextRankInfo.text);
        Assert.False(Ranks.NextRankButton.gameObject.activeSelf);

        Stars.Earn(10);
        Assert.True(Ranks.NextRankButton.gameObject.activeSelf);
        Assert.False(Ranks.NextRankInfo.gameObject.activeSelf);

        Tap("NextRankButton");
        Assert.Equal(1, RankingManager.RankID);
        Assert.Equal("Bronze 2", Ranks.RankTitle.text);
        Assert.Equal(Color.white, Ranks.ClosedBadges[1].color);
        Assert.Contains(">15 <", Ranks.NextRankInfo.text);
        Assert.True(Ranks.NextRankInfo.gameObject.activeSelf);
        Assert.Equal("FadeOutBadge", Ranks.RankBadgeAnim.CurrentState);
        Assert.Equal("Bronze0", Ranks.RankImage.sprite.name);
        RunUntil(() => Ranks.RankBadgeAnim.CurrentState == "NewBadgeAnim");
        Assert.Equal("Bronze1", Ranks.RankImage.sprite.name);
        Assert.Equal("LightOpen", Ranks.RankLightAnim.CurrentState);
        Assert.Equal(1f, TransportLayer.AnalyticManager.Records.Single(r => r.Parameters != null && r.Parameters.ContainsKey("Index")).Parameters["Index"]);
        AssertNoErrors();
    }

    [Fact]
    public void RankingPanelUnrankedLookAndLastRankText()
    {
        ScoreManager.TotalPlayTime = 1;
        Scene();
        Tap("achievementButton");
        Assert.Equal("Unranked", Ranks.RankTitle.text);
        Assert.Equal(new Color(0, 0, 0, 1), Ranks.RankImage.color);
        Assert.Equal("Bronze0", Ranks.RankImage.sprite.name);
        Assert.Equal("Bronze Set", Ranks.BadgeSetTitle.text);
        Assert.All(Ranks.ClosedBadges, b => Assert.Equal(Color.black, b.color));
        Assert.Contains(">10 <", Ranks.NextRankInfo.text);

        // RankID 7 is Silver 4, the last of the eight ranks. Even with 300 stars the upgrade
        // button stays hidden and the info shows the coming-soon text. The screen is closed and
        // reopened so the panel is shown for the new RankID.
        RankingManager.RankID = 7;
        Stars.Earn(300);
        Tap("closeButton");
        Tap("achievementButton");
        Assert.Equal("Silver 4", Ranks.RankTitle.text);
        Assert.Equal(Color.white, Ranks.RankImage.color);
        Assert.Equal("Silver Set", Ranks.BadgeSetTitle.text);
        Assert.Equal("Next rank is coming soon", Ranks.NextRankInfo.text);
        Assert.True(Ranks.NextRankInfo.gameObject.activeSelf);
        Assert.False(Ranks.NextRankButton.gameObject.activeSelf);
    }
}
