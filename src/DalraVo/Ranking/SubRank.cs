using System;
using UnityEngine;

namespace DalraVo.Ranking
{
    /// <summary>
    /// One badge. requiredStars is the star total that opens it; subRankId and RankName are filled
    /// by LevellingData.Init from its place in the rank sets.
    /// </summary>
    [Serializable]
    public class SubRank
    {
        public string subRankName;
        public Sprite rankBadge;
        public int requiredStars;
        [HideInInspector] public int subRankId;
        [HideInInspector] public string RankName;
    }
}
