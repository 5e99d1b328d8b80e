/*
 * Defines one achievement as an editor-made asset whose progress is kept in PlayerPrefs rather
 * than in the asset. Init builds two PlayerPrefs keys from the id: one for the unlock state and
 * one for whether the reward was taken. Every status method reads or writes those keys, so Init
 * has to run first. CheckPoint compares a reported value with the target and records the unlock,
 * and CollectReward records the collection once.
 */
using UnityEngine;

namespace DalraVo.Achievement
{
    [CreateAssetMenu (fileName = "AchievementData", menuName = "AchievementSystem/AchievementData")]
    public class AchievementData : ScriptableObject
    {
        //The JSON Unity Dump in terms of the Serializer, does not (cannot) serialize private members unless
        //they are denoted as SerializeField
        [SerializeField]
        private string displayName;
        [SerializeField]
        private string id;
        [SerializeField]
        private AchievementType type;
        [SerializeField]
        private string description;
        [SerializeField]
        private int targetPoint;
        [SerializeField]
        private Sprite visual;
        [SerializeField]
        private int reward;
        [SerializeField]
        private int level;
        [SerializeField]
        private string season;
        [SerializeField]
        private bool largerIsBetter = true;

        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private string unlockSaveTag;
        private string collectSaveTag;

        public string DisplayName => displayName;
        public string Id => id;
        public AchievementType Type => type;
        public bool LargerIsBetter => largerIsBetter;
        public string Description => description;
        public int TargetPoint => targetPoint;
        public Sprite Visual => visual;
        public int Reward => reward;
        public int Level => level;
        public string Season => season;

        public virtual void Init()
        {
            this.unlockSaveTag = string.Format("Achievement_Unlock_{0}", id);
            this.collectSaveTag = string.Format("Achievement_Collect_{0}", id);
        }

        public AchievementStatus GetAchievementStatus()
        {
            return (AchievementStatus)PlayerPrefs.GetInt(unlockSaveTag, (int)AchievementStatus.Locked);
        }

        /// <summary>
        /// Unlocking is one-way: once it is stored, later points are ignored and Unlocked is
        /// returned. With largerIsBetter, a point equal to the target unlocks (target 100, point
        /// 100). Otherwise the point must be strictly below the target (target 30: 29 unlocks, 30
        /// does not).
        /// </summary>
        public AchievementStatus CheckPoint(int point)
        {
            if (GetAchievementStatus() == AchievementStatus.Locked)
            {
                if (LargerIsBetter && targetPoint <= point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, 1);
                    return AchievementStatus.Unlocked;
                }
                else if (!LargerIsBetter && targetPoint > point)
                {
                    PlayerPrefs.SetInt(unlockSaveTag, 1);
                    return AchievementStatus.Unlocked;
                }
                else
                {
                    return AchievementStatus.Locked;
                }
            }
            else
            {
                return AchievementStatus.Unlocked;
            }
        }

        public bool IsRewardCollected()
        {
            return PlayerPrefs.GetInt(collectSaveTag, 0) == 1;
        }

        public bool CanCollectReward()
        {
            return GetAchievementStatus() == AchievementStatus.Unlocked && !IsRewardCollected();
        }

        /// <summary>
        /// Only the collect flag is checked here, so a second call returns false. Checking the
        /// unlock is left to callers through CanCollectReward.
        /// </summary>
        public bool CollectReward()
        {
            if (!IsRewardCollected())
            {
                PlayerPrefs.SetInt(collectSaveTag, 1);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
