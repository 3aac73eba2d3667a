namespace BackupAgent.Utils.Text.Search
{
	/// <summary>
	/// Summary description for SearchDirection.
	/// </summary>
	public enum SearchScope
	{
		/// <summary>
		/// Direction of search from SearchArgs.Position.
		/// </summary>
		Forward,
		Backward
	}
}
