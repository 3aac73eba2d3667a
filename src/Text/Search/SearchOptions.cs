namespace BackupAgent.Utils.Text.Search
{
	/// <summary>
	/// Summary description for SearchOptions.
	/// </summary>
	public enum SearchOptions : short
	{
		/// <summary>
		/// Bit flags combined with OR. No named value exists for 0.
		/// </summary>
		CaseSensitive = 0x01,
		WholeWord = 0x02,
		EntireScope = 0x04,
	}
}
