using System;
using UnityEngine;

namespace DalraVo.Ranking
{
    [Serializable]
    public class RankSet
    {
        public string name;
        public SubRank[] subRanks;
    }

    /// <summary>
    /// Rank sets in order; their sub-ranks form one ladder with ascending requiredStars.
    /// </summary>
    [CreateAssetMenu(fileName = "LevellingData", menuName = "Ranking/LevellingData")]
    public class LevellingData : ScriptableObject
    {
        public RankSet[] Ranking;

        private SubRank[] ladder;

        public int RankCount => ladder.Length;

        /// <summary>
        /// Numbers every sub-rank across the sets and names its set; needed before any other call.
        /// </summary>
        public void Init()
        {
            int count = 0;
            foreach (RankSet set in Ranking)
                count += set.subRanks.Length;

            ladder = new SubRank[count];
            int id = 0;
            foreach (RankSet set in Ranking)
            {
                foreach (SubRank subRank in set.subRanks)
                {
                    subRank.subRankId = id;
                    subRank.RankName = set.name;
                    ladder[id++] = subRank;
                }
            }
        }

        public SubRank GetSubRank(int id)
        {
            return ladder[id];
        }
    }
}
