namespace BackupAgent.Utils.Text.Search
{
	/// <summary>
	/// Summary description for SearchExpression.
	/// </summary>
	public enum SearchExpression
	{
		/// <summary>
		/// How the search text must match a candidate.
		/// </summary>
		FullMatch,
		StartsWith,
		Contains,
		EndsWith,
	}
}
