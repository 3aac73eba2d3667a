namespace BackupAgent.Utils.Text.Search
{
	/// <summary>
	/// Summary description for ISearchEngine.
	/// </summary>
	public interface ISearchEngine
	{
		/// <summary>
		/// The return value is a position, as defined by the implementer.
		/// </summary>
		int Find(object target, SearchArgs args);
		int Find(object target, SearchArgs[] args);
		bool SupportsMultipleArgs();
	}
}
