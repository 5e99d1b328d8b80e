/*
 * Holds the full list of achievement assets plus a sprite for each achievement type. Init prepares
 * every achievement's PlayerPrefs keys, and AchievementSystem calls it in Awake before using any
 * achievement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.Achievement
{
    [CreateAssetMenu(fileName = "AchievementDataStore", menuName = "AchievementSystem/AchievementDataStore")]
    public class AchievementDataStore : ScriptableObject
    {
        public List<AchievementData> Achievements;

        [System.Serializable]
        public struct AchievementTypeVisual
        {
            public AchievementType type;
            public Sprite visual;
        }

        [SerializeField]
        public AchievementTypeVisual[] AchievementVisuals;

        public void Init()
        {
            foreach (var achievement in Achievements)
            {
                achievement.Init();
            }
        }
    }
}
