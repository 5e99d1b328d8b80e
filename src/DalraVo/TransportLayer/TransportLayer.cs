namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Single access point to the outside services the game talks to.
    /// </summary>
    public static class TransportLayer
    {
        public static readonly AdManager AdManager = new AdManager();
        public static readonly AnalyticManager AnalyticManager = new AnalyticManager();
        public static readonly ShareMediaManager ShareMediaManager = new ShareMediaManager();
        public static readonly RatingSystem RatingSystem = new RatingSystem();
    }
}
