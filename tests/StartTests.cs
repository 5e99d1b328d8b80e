/*
 * Checks the first launch: a fresh save opens on the first screen, play goes to the tutorial
 * marked as coming from the campaign, and continue starts a match with a living player.
 */
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void NewPlayerLandsOnFirstScreenAndFirstPlayStartsAMatch()
    {
        Scene();
        Assert.Equal(UIScreenType.First, Current);
        Tap("playButton");
        Assert.Equal(UIScreenType.Tutorial, Current);
        Assert.Equal(GameStates.CAMPAIGN, TutorialScreen.from);
        Tap("continueButton");
        RunUntil(() => Current == UIScreenType.Game);
        Assert.True(GameManager.Instance.playerCharacter.IsAlive);
        AssertNoErrors();
    }
}
