using System.Collections.Generic;
using DalraVo.TransportLayer;
using UnityEngine;

/// <summary>
/// Runs a match from start to result: map, spawn, player, scores, and the way back to the menu.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager instance;
    public static GameManager Instance => instance;

    public static event System.Action OnGameStart;

    [HideInInspector] public bool isEventPlayActive, EventPlay, screenshotTaken, GameFlag;
    [HideInInspector] public GameMode Mode;
    [HideInInspector] public int PlayerCount;
    [HideInInspector] public float CurrentLivingAreaSize;

    public Character playerCharacter;
    public GameObject confetti;

    // Ordered as their enums; MapGenerator indexes MeleeWeapons by MeleeWeaponType.
    public List<MeleeWeaponData> MeleeWeapons = new List<MeleeWeaponData>();
    public List<RangeWeaponData> RangeWeapons = new List<RangeWeaponData>();

    private SkinSprites skin;
    private float startTime;

    private void Awake()
    {
        instance = this;
        // Removed first so a rebuilt scene never counts one rewarded ad twice.
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdUtilities.HandleRewardedAdShow;
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdUtilities.HandleRewardedAdShow;
    }

    /// <summary>
    /// Opens the loading screen, which waits for AIManager.SpawnCompleted after the map is built.
    /// isStronger belongs to the weapon setup of the match, which is not part of this project.
    /// </summary>
    public void StartGame(GameMode mode, bool isStronger, SkinSprites skin, MapType mapType)
    {
        Mode = mode;
        this.skin = skin;
        SkinCollection.Instance.DailyPlayCalculation();
        UIScreenController.Instance.OpenLoadingScreen();
        MapGenerator.Instance.CreateMap(mapType, AIManager.Instance.Spawn);
    }

    public void LastProcess4Start()
    {
        playerCharacter.SetSkin(skin);
        playerCharacter.Spawn(GetRandomPosition(8f));
        CurrentLivingAreaSize = Values.Instance.MapSize;
        startTime = Time.time;
    }

    public void FireOnGameStart()
    {
        if (OnGameStart != null)
        {
            OnGameStart();
        }
    }

    /// <summary>
    /// A point inside the round map, at least margin away from its edge.
    /// </summary>
    public Vector2 GetRandomPosition(float margin)
    {
        return Random.insideUnitCircle * (Values.Instance.MapSize - margin);
    }

    public RangeWeaponData GetRangeWeapon(RangeWeaponType type)
    {
        return new RangeWeaponData(RangeWeapons.Find(w => w.type == type));
    }

    public MeleeWeaponData GetMeleeWeapon(MeleeWeaponType type)
    {
        return new MeleeWeaponData(MeleeWeapons.Find(w => w.type == type));
    }

    /// <summary>
    /// Records the match just ended. A player still alive at the end has won.
    /// </summary>
    public void UpdateScoreData()
    {
        Character player = playerCharacter;
        bool victory = player.IsAlive;
        float surviveTime = (victory ? Time.time : player.DeathTime) - startTime;

        ScoreManager.LastRank = victory ? 1 : player.DeathRank;
        ScoreManager.LastKill = player.KillCount;
        ScoreManager.LastSurviveTime = surviveTime;

        ScoreManager.TotalPlayTime += surviveTime;
        ScoreManager.TotalKillCount += player.KillCount;
        if (player.KillCount > ScoreManager.BestKill)
        {
            ScoreManager.BestKill = player.KillCount;
        }
        if (victory)
        {
            ScoreManager.TotalVictories++;
            if (surviveTime < ScoreManager.BestVictoryTime)
            {
                ScoreManager.BestVictoryTime = surviveTime;
            }
        }

        if (!EventPlay)
        {
            return;
        }
        switch (ClownEvents.Instance.CurrentEvent.EventName)
        {
            case "EasterEvent":
                ScoreManager.TotalCollectedEggCount += player.EggCount;
                ScoreManager.TotalCollectedGoldenEggCount += player.GoldenEggCount;
                break;
            case "HalloweenEvent":
                ScoreManager.TotalCollectedHalloweenCandyCount += player.CandyCount;
                ScoreManager.TotalZombieKillCount += player.ZombieKillCount;
                ScoreManager.TotalEventKillCount += player.KillCount;
                break;
            case "WinterEvent":
                ScoreManager.TotalYetiCatch += player.YetiCatchCount;
                ScoreManager.TotalEventKillCount += player.KillCount;
                if (victory)
                {
                    ScoreManager.TotalVictoriesOnSnow++;
                }
                break;
        }
    }

    public void ShowResult()
    {
        GameFlag = false;
        UIScreenController.Instance.OpenResultScreen();
        if (ScoreManager.LastRank == 1)
        {
            confetti.SetActive(true);
        }
    }

    public void ResetConfetti()
    {
        confetti.SetActive(false);
    }

    public void FinishGame()
    {
        UIScreenController.Instance.OpenMenuScreen();
        if (RatePopup.Instance.CanShowRate(ScoreManager.LastSurviveTime))
        {
            RatePopup.Instance.ShowPopup();
        }
    }
}
