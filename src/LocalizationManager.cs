// The game's texts in the current language.
public class LocalizationManager : Singleton<LocalizationManager>
{
	public string GetString(LocID i_ID)
	{
		return GetString(i_ID.ToString());
	}

	public string GetString(string i_Key)
	{
		return LanguageLocalizer.Get(i_Key);
	}
}
