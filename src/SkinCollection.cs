/*
 * Keeps one active skin-collection screen. It holds labels for unlock conditions, unlocks
 * condition skins when a player stat reaches the skin's limit, tracks which skin is selected and
 * counts play days. Awake fills the condition labels, and the event-specific labels depend on
 * which seasonal event is current. Start then gathers the SkinItem children, which CheckItem and
 * the selection handler need. CheckItems and Check4RewardedSkin pass stat values into CheckItem.
 * CheckItem compares each locked condition skin against its limit in the skin store.
 */
using System;
using System.Collections.Generic;
using DalraVo.Achievement;
using UnityEngine;

public class SkinCollection : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run, and any later copy destroys its own GameObject.
    /// </summary>
    private static SkinCollection instance;
    
    public Transform skinContainer;
    /// <summary>
    /// The selection handler indexes this array by skin index, so array positions are expected to
    /// match skin indices.
    /// </summary>
    public SkinItem[] skinItems;
    
    /// <summary>
    /// Text shown for each unlock condition, where "{0}" marks where a number goes. Event
    /// conditions get a plain "Available on ..." text when their event is not current.
    /// </summary>
    public Dictionary<SkinCondition, string> conditionLabelTexts;

    public List<int> IndexList;

    public static SkinCollection Instance => instance;

    /// <summary>
    /// Only the event-independent labels are filled here. The event ones need ClownEvents.Instance
    /// and are added in Awake.
    /// </summary>
    public SkinCollection()
    {
        conditionLabelTexts = new Dictionary<SkinCondition, string>()
        {
            { SkinCondition.Kill, "Kill {0} players in a single game to unlock!" },
            { SkinCondition.Survive, "Survive for {0} seconds in a single game to unlock!" },
            { SkinCondition.TotalKill, "Get a total of {0} Kills to unlock!" },
            { SkinCondition.ComeBackTomorrow, "Come back tomorrow to unlock!" },
            { SkinCondition.DailyPlay, "Play {0} different days to unlock!" },
            { SkinCondition.WatchAd, "Watch {0} ads to unlock!" },
            { SkinCondition.ReviveXTimes, "Use {0} more extra lives!" },
            { SkinCondition.PlayXTimes, "Play {0} more games!" },
            { SkinCondition.TotalVictory, "Have {0} more victories" },
            { SkinCondition.FirstVictory, "Have your first victory!" },
            { SkinCondition.VictoryTime, "Have a victory in less than {0} seconds" },
        };
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Dictionary.Add throws on a key that is already present, so these additions rely on Awake
        // running once per component.
        conditionLabelTexts.Add(SkinCondition.EasterEgg, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent")
            ? "Collect {0} easter egg during easter event"
            : "Available on Easter event");
        conditionLabelTexts.Add(SkinCondition.EasterGoldenEgg, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent")
            ? "Collect {0} golden egg during easter event"
            : "Available on Easter event");
        conditionLabelTexts.Add(SkinCondition.PlayEasterXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent")
            ? "Play {0} times during easter event"
            : "Available on Easter event");
        conditionLabelTexts.Add(SkinCondition.PlayHalloweenXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent")
            ? "Play {0} times during halloween event"
            : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.HalloweenCandy, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent")
            ? "Collect {0} candy during halloween event"
            : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.TotalKillAtHalloween, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent")
            ? "Get a total of {0} kills during halloween event"
            : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.TotalZombieKill, ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent")
            ? "Kill {0} zombies during halloween event"
            : "Available on Halloween event");
        conditionLabelTexts.Add(SkinCondition.PlayWinterXTimes, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent")
            ? "Play {0} times during winter event"
            : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalKillAtWinter, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent")
            ? "Get a total of {0} kills during winter event"
            : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalYetiCatch, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent")
            ? "Catch {0} yeti during winter event"
            : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.TotalVictoryAtWinter, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent")
            ? "Have {0} more victories during winter event"
            : "Available on Winter event");
        conditionLabelTexts.Add(SkinCondition.SeasonSkinCount, ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent")
            ? "Collect all winter event skins"
            : "Available on Winter event");
        
        IndexList = new List<int>();
    }

    private void Start()
	{
		// Passing false leaves out inactive children, so only skins that are active at Start are
		// checked or selected.
		skinItems = skinContainer.GetComponentsInChildren<SkinItem>(false);
		foreach (var skinItem in skinItems) 
        {
			skinItem.Initialize();
		}
	}

	private void OnEnable()
	{
		// The event is static, so the handler is detached in OnDisable to stop a disabled
		// collection from reacting to selections.
		SkinItem.OnSkinItemSelected += SkinItem_OnSkinItemSelected;
	}

	private void OnDisable()
	{
		SkinItem.OnSkinItemSelected -= SkinItem_OnSkinItemSelected;
	}

	public void CheckItems()
	{
		// Each call scans every skin item. A skin unlocks only if its store condition matches and
		// the stat meets its limit.
		CheckItem(SkinCondition.Kill, ScoreManager.BestKill);
		CheckItem(SkinCondition.Survive, (int)ScoreManager.LastSurviveTime);
		CheckItem(SkinCondition.TotalKill, ScoreManager.TotalKillCount);
		// ComeBackTomorrow reads the same day counter as DailyPlay, so a limit of 1 unlocks once
		// DailyPlayCalculation has counted a later day.
		CheckItem(SkinCondition.ComeBackTomorrow, SkinStoreManager.ConsecutiveDailyPlay);
		CheckItem(SkinCondition.DailyPlay, SkinStoreManager.ConsecutiveDailyPlay);
		// Rounded up, so 30.7 becomes 31 and does not meet a VictoryTime limit of 30 ("less than
		// 30 seconds").
		CheckItem(SkinCondition.VictoryTime, Mathf.CeilToInt(ScoreManager.BestVictoryTime));
		CheckItem(SkinCondition.FirstVictory, ScoreManager.TotalVictories);
		CheckItem(SkinCondition.TotalVictory, ScoreManager.TotalVictories);

		// Event conditions are checked only while their event is current. Their stats are not
		// compared outside the event.
		if (ClownEvents.Instance.CurrentEvent.EventName.Equals("EasterEvent"))
        {
			CheckItem(SkinCondition.EasterEgg, ScoreManager.TotalCollectedEggCount);
			CheckItem(SkinCondition.EasterGoldenEgg, ScoreManager.TotalCollectedGoldenEggCount);
            CheckItem(SkinCondition.PlayEasterXTimes, ScoreManager.PlayEasterXTimes);
		}

		if (ClownEvents.Instance.CurrentEvent.EventName.Equals("HalloweenEvent"))
        {
			CheckItem(SkinCondition.HalloweenCandy, ScoreManager.TotalCollectedHalloweenCandyCount);
            CheckItem(SkinCondition.TotalZombieKill, ScoreManager.TotalZombieKillCount);
			CheckItem(SkinCondition.TotalKillAtHalloween, ScoreManager.TotalEventKillCount);
            CheckItem(SkinCondition.PlayHalloweenXTimes, ScoreManager.PlayHalloweenXTimes);
		}

        if (ClownEvents.Instance.CurrentEvent.EventName.Equals("WinterEvent"))
        {
	        CheckItem(SkinCondition.PlayWinterXTimes, ScoreManager.PlayWinterXTimes);
	        CheckItem(SkinCondition.TotalYetiCatch, ScoreManager.TotalYetiCatch);
	        CheckItem(SkinCondition.TotalKillAtWinter, ScoreManager.TotalEventKillCount);
	        CheckItem(SkinCondition.TotalVictoryAtWinter, ScoreManager.TotalVictoriesOnSnow);
	        // This comes last in the winter block, so winter skins opened by the checks above are
	        // already counted in TotalSeasonSkinCount.
	        CheckItem(SkinCondition.SeasonSkinCount, ScoreManager.TotalSeasonSkinCount);
        }
	}
	
	/// <summary>
	/// Checks a single condition against a value the caller supplies, rather than a ScoreManager
	/// stat.
	/// </summary>
	public void Check4RewardedSkin(SkinCondition condition, int value)
	{
		CheckItem(condition, value);
	}

	/// <summary>
	/// Only Condition-type skins that are still locked are considered. For VictoryTime a lower
	/// value is better, so a skin opens when its limit is at least the value. Every other condition
	/// opens when the value reaches the limit. For example, a limit of 10 kills with a value of 12
	/// opens the skin.
	/// </summary>
	private void CheckItem(SkinCondition condition, int value)
	{
		for (int i = 0; i < skinItems.Length; i++)
		{
			if (skinItems[i].skinType == SkinType.Condition && !skinItems[i].Opened)
			{
				if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].skinCondition == condition)
				{
					if(condition == SkinCondition.VictoryTime)
					{
						if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].limit >= value)
						{
							skinItems[i].OpenItem();
                            
                            if (skinItems[i].skinSeason == SkinItem.SkinSeason.WinterEvent)
                            {
                                // Each winter-event skin opened here raises the season count and
                                // reports it to the achievement system straight away.
                                ScoreManager.TotalSeasonSkinCount++;
                                AchievementSystem.Instance.CheckAchievement(AchievementType.CollectWinterSkin, ScoreManager.TotalSeasonSkinCount);
                            }
							// Moves to the next item once the VictoryTime skin is opened. If the
							// limit is not met, the block below is skipped anyway because the
							// condition is VictoryTime.
							continue;
						}
					}
					if (condition != SkinCondition.VictoryTime)
					{
						if (SkinStoreManager.Instance.SkinStore.skins[skinItems[i].skinIndex].limit <= value)
						{
							skinItems[i].OpenItem();
							
                            if (skinItems[i].skinSeason == SkinItem.SkinSeason.WinterEvent)
                            {
                                ScoreManager.TotalSeasonSkinCount++;
                                AchievementSystem.Instance.CheckAchievement(AchievementType.CollectWinterSkin, ScoreManager.TotalSeasonSkinCount);
                            }
						}
					}
				}
			}
		}
	}

	private void SkinItem_OnSkinItemSelected(int skinIndex)
	{
		// The previous selection is cleared before the stored index is replaced, so the old and
		// new items never both show as selected.
		skinItems[SkinStoreManager.Instance.SelectedSkinIndex].DeselectItem();
		SkinStoreManager.Instance.SelectedSkinIndex = skinIndex;
		skinItems[skinIndex].SelectItem();
	}

	/// <summary>
	/// "None" marks a first run, so the first call stores today and adds nothing. A later call adds
	/// 1 only when the UTC calendar date is after the stored date. It then saves the current time.
	/// </summary>
	public void DailyPlayCalculation()
	{
		if (SkinStoreManager.LastDailyPlayDate == "None")
		{
			SkinStoreManager.LastDailyPlayDate = DateTime.UtcNow.ToString();
		}

		// Only dates are compared, so several plays in one day add 1 at most. A gap of several
		// days also adds just 1. The stored string is written by ToString and read by
		// Convert.ToDateTime, and both use the current culture.
		if (DateTime.UtcNow.Date > Convert.ToDateTime(SkinStoreManager.LastDailyPlayDate).Date)
		{
			SkinStoreManager.ConsecutiveDailyPlay += 1;
			SkinStoreManager.LastDailyPlayDate = DateTime.UtcNow.ToString();
		}
	}
}
