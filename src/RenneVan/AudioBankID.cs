namespace RenneVan
{
	// The sound banks; each name is the m_BankName of its AudioController.
	public enum AudioBankID
	{
		SFX,
		MUSIC,
	}
}
