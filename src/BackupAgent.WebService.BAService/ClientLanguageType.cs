namespace BackupAgent.WebService.BAService
{
	/// <summary>
	/// The interface languages the backup service knows.
	/// </summary>
	public enum ClientLanguageType
	{
		Dutch,
		Spanish,
		French,
		German,
		Italian,
		English,
		UKEnglish,
		Japanese,
		PortugueseBR,
		Vietnamese
	}
}
