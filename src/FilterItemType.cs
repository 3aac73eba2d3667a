namespace BackupAgent.Utils
{
	/// <summary>
	/// Summary description for FilterItemType.
	/// </summary>
	public enum FilterItemType
	{
		/// <summary>
		/// Kinds of entries a filter item can describe.
		/// </summary>
		FilenamePattern,
		Folder,
		PathPattern,
	}
}
