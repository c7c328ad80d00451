// The languages the texts exist in; each name is the prefix of its sheet Resources/Languages/<code>_<sheet>.
public enum LanguageCode
{
	en,
}
