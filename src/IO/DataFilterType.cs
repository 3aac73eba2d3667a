using System;

namespace BackupAgent.Utils.IO
{
	/// <summary>
	/// Summary description for DataFilterType.
	/// </summary>
	[Serializable]
	public enum DataFilterType
	{
		/// <summary>
		/// Which files a data filter keeps: all, only the listed ones, or all but the listed ones.
		/// </summary>
		AllFiles,
		OnlyFiles,
		ExceptFiles,
	}
}
