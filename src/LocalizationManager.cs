using System;
using System.Globalization;

// The game's texts in the current language: the device's when a sheet exists for it, else English.
public class LocalizationManager : Singleton<LocalizationManager>
{
	public const LanguageCode DEFAULT_LANGUAGE = LanguageCode.en;

	public override void Awake()
	{
		base.Awake();
		LanguageLocalizer.ReadLanguages();
		string device = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		LanguageCode language = DEFAULT_LANGUAGE;
		if (Array.IndexOf(LanguageLocalizer.GetAllLanguages(), device) >= 0)
		{
			language = (LanguageCode)Enum.Parse(typeof(LanguageCode), device);
		}
		LanguageLocalizer.SwitchLanguage(language);
	}

	public string GetString(LocID i_ID)
	{
		return GetString(i_ID.ToString());
	}

	public string GetString(string i_Key)
	{
		return LanguageLocalizer.Get(i_Key);
	}
}
