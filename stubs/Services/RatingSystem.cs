// Stands in for the platform's in-app rating dialog: logs and counts each request to rate.
using UnityEngine;

namespace DalraVo.TransportLayer
{
    public class RatingSystem
    {
        public int RateCount { get; private set; }

        public void Rate()
        {
            RateCount++;
            Debug.Log("RatingSystem: rate page opened");
        }

        public void Clear() => RateCount = 0;
    }
}
