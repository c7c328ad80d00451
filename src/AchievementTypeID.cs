using UnityEngine;

// Each achievement type has its own ID
public class AchievementTypeID
{
    /// <summary>
    /// Values are fixed IDs. 1 is unused, so keep existing numbers when adding entries.
    /// </summary>
    public enum ID
	{
		NONE = 0,
	    Type_01 = 2,
		Type_02 = 3,
	}
}
