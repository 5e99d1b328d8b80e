/*
 * Runs the achievement rules at run time as a scene singleton. Awake prepares every achievement
 * and groups them by type, keeping the store's order inside each group; the lookups treat that
 * order as tier order. Gameplay code reports a value for a type through CheckAchievement. Unlocks
 * and reward collections are announced through static events and analytics, and CurrencyManager
 * turns a collected reward into stars. The query methods pick, for each type, the first tier that
 * still needs action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Achievement
{
    public class AchievementSystem : MonoBehaviour
    {
        private static AchievementSystem instance;
        public AchievementDataStore AchievementDataStore;
        /// <summary>
        /// Holds a list for every AchievementType value, even types with no achievements, so
        /// indexing by type never needs a key check.
        /// </summary>
        private Dictionary<AchievementType, List<AchievementData>> AchievementsDictionary;
        private int achievementTypeCount;

        public static AchievementSystem Instance { get { return instance; } }

        public delegate void AchievementAction(string name, string description, int reward);
        public static event AchievementAction OnAchievementUnlocked;
        private void SendAchievementUnlockEvent(string name, string description, int reward) { if (OnAchievementUnlocked != null) { OnAchievementUnlocked(name, description, reward); } }

        public static event AchievementAction OnAchievementCollected;
        private void SendAchievementCollectEvent(string name, string description, int reward) { if (OnAchievementCollected != null) { OnAchievementCollected(name, description, reward); } }

        public int AchievementTypeCount => achievementTypeCount;

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }

            AchievementDataStore.Init();

            AchievementsDictionary = new Dictionary<AchievementType, List<AchievementData>>();
            var enumValues = (int[])System.Enum.GetValues(typeof(AchievementType));
            achievementTypeCount = enumValues.Length;
            for (int i = 0, count = enumValues.Length; i < count; i++)
            {
                AchievementsDictionary.Add((AchievementType)enumValues[i], new List<AchievementData>());
            }

            foreach (var a in AchievementDataStore.Achievements)
            {
                AchievementsDictionary[a.Type].Add(a);
            }
        }

        public void CheckAchievement(AchievementType type, int point)
        {
            // Walks the tiers in order and stops at the first locked one that the point does not
            // reach. Example with targets 10, 50 and 100 and a point of 60: 10 and 50 unlock and
            // are announced, while 100 stays locked and ends the loop. Tiers that are already
            // unlocked are skipped without ending it.
            foreach (var a in AchievementsDictionary[type])
            {
                if (a.GetAchievementStatus() != AchievementStatus.Unlocked)
                {
                    if (a.CheckPoint(point) == AchievementStatus.Unlocked)
                    {
                        SendAchievementUnlockEvent(a.DisplayName, a.Description, a.Reward);
                        SendAchievementAnalytic(a.Id, "Unlock");
                    }
                    else //do fast exit if we want accomplished achievements do not release
                    {
                        break;
                    }
                }
            }
        }

        public bool CollectAchievement(AchievementType type, string achievementId)
        {
            // Returns true only when an achievement with this id exists in the type's list, is
            // unlocked and is still uncollected. The collect event then hands its reward to
            // listeners.
            foreach (var a in AchievementsDictionary[type])
            {
                if (a.Id.Equals(achievementId) && a.CanCollectReward())
                {
                    if (a.CollectReward())
                    {
                        SendAchievementCollectEvent(a.DisplayName, a.Description, a.Reward);
                        SendAchievementAnalytic(a.Id, "Collect");
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        public AchievementData[] GetAchievementDataForUI()
        {
            var list = new List<AchievementData>();
            // For each type, picks the first tier from the Classic season or the current event's
            // season that is still locked or has an uncollected reward. If no tier qualifies
            // before the end, the last entry is added when it matches the season, so a finished
            // type still shows its top tier. A type whose last entry belongs to another season
            // then adds nothing.
            foreach (var achievements in AchievementsDictionary.Values)
            {
                for (int i = 0, count = achievements.Count; i < count; i++)
                {
                    if (achievements[i].Season.Equals("Classic") || ClownEvents.Instance.CurrentEvent.EventName.Equals(achievements[i].Season))
                    {
                        if (i == count - 1)
                        {
                            list.Add(achievements[i]);
                            break;
                        }
                        else if (achievements[i].GetAchievementStatus() == AchievementStatus.Locked || achievements[i].CanCollectReward())
                        {
                            list.Add(achievements[i]);
                            break;
                        }
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Uses the same tier rule as the UI list but without the season filter. It returns the
        /// last entry when every earlier one is unlocked and collected, and null only for a type
        /// with no achievements.
        /// </summary>
        public AchievementData GetNextAchievementDataForType(AchievementType type)
        {
            var list = AchievementsDictionary[type];

            for (int i = 0, count = list.Count; i < count; i++)
            {
                if (i == count - 1)
                {
                    return list[i];
                }
                else if (list[i].GetAchievementStatus() == AchievementStatus.Locked ||
                        list[i].CanCollectReward())
                {
                    return list[i];
                }
            }

            //this should not happen!
            return null;
        }

        public bool CanCollectAnyReward()
        {
            // Within each type, only the leading run of unlocked tiers is checked. The first tier
            // that is not unlocked ends that type, and later tiers in it are not looked at.
            foreach (var achievements in AchievementsDictionary.Values)
            {
                for (int i = 0, count = achievements.Count; i < count; i++)
                {
                    if (achievements[i].GetAchievementStatus() == AchievementStatus.Unlocked)
                    {
                        if (!achievements[i].IsRewardCollected())
                        {
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return false;
        }

        private void SendAchievementAnalytic(string id, string status)
        {
            // Analytics failures are logged and swallowed, so they cannot interrupt an unlock or a
            // collect.
            try
            {
                AnalyticUtility.SendEvent(string.Format("GD_Player_Achievement_{0}_{1}", status, id));
                AnalyticUtility.LogGD_PlayerAchievementEvent(id, status);
            }
            catch (System.Exception _exp)
            {
                Debug.Log("error : " + _exp);
            }
        }
    }
}
