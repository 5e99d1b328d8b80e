using UnityEngine;

namespace DalraVo.Ranking
{
    /// <summary>
    /// The player's badge on the rank ladder. RankID is the global sub-rank index, -1 while
    /// unranked; a badge opens once the star total reaches its requiredStars.
    /// </summary>
    public class RankingManager : MonoBehaviour
    {
        private static RankingManager instance;
        public static RankingManager Instance => instance;

        public LevellingData LevellingData;

        private static readonly SubRank unranked = new SubRank { subRankId = -1, subRankName = "Unranked", RankName = "Unranked" };

        public static int RankID
        {
            get => PlayerPrefs.GetInt("RankID", -1);
            set => PlayerPrefs.SetInt("RankID", value);
        }

        public static SubRank CurrentRank => RankID < 0 ? unranked : instance.LevellingData.GetSubRank(Mathf.Min(RankID, instance.LevellingData.RankCount - 1));

        private void Awake()
        {
            if (instance == null)
                instance = this;
            else
                Destroy(gameObject);

            LevellingData.Init();
        }

        /// <summary>
        /// The sub-rank after the current one; at the last rank, the last rank itself.
        /// </summary>
        public SubRank GetNextRank()
        {
            return LevellingData.GetSubRank(Mathf.Min(RankID + 1, LevellingData.RankCount - 1));
        }

        public int Remaining4NextLevel(int stars)
        {
            return Mathf.Max(0, GetNextRank().requiredStars - stars);
        }

        public bool CanOpenABadge(int stars)
        {
            return RankID < LevellingData.RankCount - 1 && Remaining4NextLevel(stars) <= 0;
        }

        public void SetRank(int remaining)
        {
            if (remaining <= 0 && RankID < LevellingData.RankCount - 1)
                RankID++;
        }

        public void SendAnalytic(int id)
        {
            AnalyticUtility.LogGD_PlayerBadgeEvent(id);
        }
    }
}
