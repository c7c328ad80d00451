/// <summary>
/// Mission type IDs: NONE is 0, and types use 2 and 3.
/// </summary>
public class MissionTypeID
{
    #region Enum
    public enum ID
    {
        NONE = 0,
        Type_01 = 2,
        Type_02 = 3,
    }
    #endregion
}
