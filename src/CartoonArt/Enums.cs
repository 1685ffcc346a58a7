/*
 * Two enums: application registration or trial state, and data storage status.
 */
namespace CartoonArt
{
    public enum ApplicationStat
    {
        Registered,
        Expired,
        Trial,
        TrialFirst
    }

    public enum DataStorageStatus
    {
        Ok,
        Empty,
        Broken
    }
}
