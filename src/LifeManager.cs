/// <summary>
/// Supplies life limits and countdown text. m_MaxLife gives LIVES_LIMIT from GameConstants, or one
/// fewer unless the player has a login count above zero or a non-empty m_FacebookID.
/// GetTimerInStringFormat formats the time left until i_Time, measured against the server-adjusted
/// clock, as two-digit minutes and seconds. It returns an empty string once that time has passed
/// and drops hours, so 1h05m03s shows as "05:03".
/// </summary>
public class LifeManager : Singleton<LifeManager>
{
    public int m_MaxLife
    {
        get
        {
            int maxLife = GameConstants.ints["LIVES_LIMIT"];
            if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount > 0 || !string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID))
            {
                return maxLife;
            }
            else
            {
                return maxLife - 1;
            }
        }
    }
    public double m_LifeTimerSec
    {
        get
        {
            return GameConstants.ints["LIVES_REGEN_TIME"];
        }
    }

    public string GetTimerInStringFormat(System.DateTime i_Time)
    {
        System.TimeSpan timespan = i_Time - Singleton<GameplayManager>.Instance.GetCurrentTime();
        if (timespan.TotalSeconds <= 0)
        {
            return string.Empty;
        }
        string minutes = (timespan.Minutes >= 10) ? timespan.Minutes.ToString() : "0" + timespan.Minutes.ToString();
        string seconds = (timespan.Seconds >= 10) ? timespan.Seconds.ToString() : "0" + timespan.Seconds.ToString();

        return minutes + ":" + seconds;
    }
}
