/*
 * Achievement kinds, and their status values: Locked 0, Unlocked 1.
 */
namespace DalraVo.Achievement
{
    public enum AchievementType
    {
        TotalStarCount,
        CollectWinterSkin
    }

    public enum AchievementStatus
    {
        Locked = 0,
        Unlocked = 1
    }
}
