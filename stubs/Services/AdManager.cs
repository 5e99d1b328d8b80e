// Stands in for the ad network SDK's rewarded videos: no ad is loaded until a test loads one, a show reports the result the test set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public enum AdResult { CLOSE, REWARD }

    public class AdManager
    {
        public event Action<string, string, AdResult> OnRewardedVideoShowEvent;

        public AdResult RewardedResult = AdResult.CLOSE;
        public readonly List<(string unitId, string from)> ShownRewardedVideos = new List<(string, string)>();
        private readonly HashSet<string> loadedUnits = new HashSet<string>();

        public void SetRewardedVideoLoaded(string unitId, bool loaded = true)
        {
            if (loaded) loadedUnits.Add(unitId); else loadedUnits.Remove(unitId);
        }

        public bool HasRewardedVideo(string unitId)
        {
            return unitId != null && loadedUnits.Contains(unitId);
        }

        public void ShowRewardedVideo(string unitId, string from)
        {
            Debug.Log($"AdManager: rewarded video {unitId} from {from} -> {RewardedResult}");
            ShownRewardedVideos.Add((unitId, from));
            OnRewardedVideoShowEvent?.Invoke(unitId, from, RewardedResult);
        }

        public void Clear()
        {
            loadedUnits.Clear();
            ShownRewardedVideos.Clear();
            RewardedResult = AdResult.CLOSE;
        }
    }
}
