using System;
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is global: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as a fresh install of the app: no objects, no PlayerPrefs, no remote value given, no service records.
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Engine.UnloadAll();
        PlayerPrefs.DeleteAll();
        RemoteSettings.SetString("GameConfigV1", null);
        UnityWebRequest.HostRedirects.Clear();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.platform = RuntimePlatform.Android;
        AdUtilities.RewardedAdUnitId = string.Empty;
        TransportLayer.AdManager.Clear();
        TransportLayer.AnalyticManager.Clear();
        TransportLayer.ShareMediaManager.Clear();
        TransportLayer.RatingSystem.Clear();
        NativeStore.Clear();
        Debug.Logs.Clear();
    }

    public void Dispose() => Engine.UnloadAll();

    // The example's main scene, after its first frame (Start has run).
    protected static GameObject Scene(Action<GameObject> configure = null)
    {
        var root = MainScene.Build(configure);
        Engine.Frame();
        return root;
    }

    protected static UIScreenType Current => UIScreenController.Instance.CurrentScreenType;

    protected static void Tap(string name) => GameObject.Find(name).GetComponent<Button>().onClick.Invoke();

    // Runs frames until done() holds, at most the given simulated seconds.
    protected static void RunUntil(Func<bool> done, float seconds = 15)
    {
        for (float t = 0; t < seconds && !done(); t += 0.02f)
            Engine.Frame();
        Assert.True(done());
    }

    // First screen → tutorial → match.
    protected static void StartFirstMatch()
    {
        Tap("playButton");
        Tap("continueButton");
        RunUntil(() => Current == UIScreenType.Game);
    }

    // Ends the running match at the given rank (1 = the player survived) and waits for the result screen.
    protected static void EndMatch(int rank, int kills = 0)
    {
        var player = GameManager.Instance.playerCharacter;
        player.KillCount = kills;
        if (rank > 1)
        {
            GameManager.Instance.PlayerCount = rank;
            player.Die();
        }
        GameScreen.Instance.EndGame();
        RunUntil(() => Current == UIScreenType.Result);
    }

    protected static void AssertNoErrors() =>
        Assert.DoesNotContain(Debug.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
}
