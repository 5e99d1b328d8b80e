/*
 * Placeholder screen that waits for AIManager's SpawnCompleted event and then switches to the game
 * screen and starts the match.
 */
using UnityEngine;

public class LoadingScreen : UIScreen
{
    private void OnEnable()
    {
        // Subscribed only while enabled, so GameReady fires only while this screen is active.
        AIManager.Instance.SpawnCompleted += GameReady;
    }

    private void OnDisable()
    {
        AIManager.Instance.SpawnCompleted -= GameReady;
    }
    /// <summary>
    /// Overridden with an empty body, so the base ShowScreen is not called here.
    /// </summary>
    protected override void ShowScreen()
    {
        
    }

    private void GameReady()
    {
        // The game screen is opened before the start hooks run.
        UIScreenController.Instance.OpenGameScreen();
        GameManager.Instance.LastProcess4Start();
        GameManager.Instance.FireOnGameStart();
    }
}
