/// <summary>
/// Mission tier IDs: NONE is 0, and tiers run from 2 to 4.
/// </summary>
public class MissionTierID
{
    #region Enum
    public enum ID
    {
        NONE = 0,
        Tier_01 = 2,
        Tier_02 = 3,
        Tier_03 = 4,
    }
    #endregion


}
