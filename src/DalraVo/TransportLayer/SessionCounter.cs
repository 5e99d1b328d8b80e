using UnityEngine;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// The number of app starts, kept in PlayerPrefs; the game counts it up once per start.
    /// </summary>
    public static class SessionCounter
    {
        private const string SESSION_COUNT_KEY = "SessionCount";

        public static int SessionCount
        {
            get { return PlayerPrefs.GetInt(SESSION_COUNT_KEY, 0); }
            set { PlayerPrefs.SetInt(SESSION_COUNT_KEY, value); }
        }
    }
}
