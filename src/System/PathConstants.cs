using System;
using System.IO;

namespace BackupAgent.Utils.System
{
	/// <summary>
	/// The Win values come from the running platform's Path separators, so they are backslash and
	/// colon only on Windows.
	/// </summary>
	public class PathConstants
	{
		/// <summary>Path separator "\"</summary>
		public static readonly string WinPathSeparator;
		/// <summary>Volume separator ":"</summary>
		public static readonly string WinVolumeSeparator;
		/// <summary>Root separator - concatenated volume separator and path separator, ":\"</summary>
		public static readonly string WinRootSeparator;
		/// <summary>Web path separator "/"</summary>
		public static readonly string WebPathSeparator;
		/// <summary>Web port separator ":"</summary>
		public static readonly string WebPortSeparator;
		/// <summary>Web scheme separator "://"</summary>
		public static readonly string WebSchemeSeparator;
		
		static PathConstants()
		{
			char ch = Path.DirectorySeparatorChar;
			WinPathSeparator = ch.ToString();
			
			ch = Path.VolumeSeparatorChar;
			WinVolumeSeparator = ch.ToString();
			
			// On Windows this gives ":\".
			WinRootSeparator = WinVolumeSeparator + WinPathSeparator;
			
			WebPathSeparator = "/";
			WebPortSeparator = ":";
			WebSchemeSeparator = Uri.SchemeDelimiter.ToString();
		}
	}
}
