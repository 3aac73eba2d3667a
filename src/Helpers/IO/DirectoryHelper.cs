/*
 * Checks whether a directory exists after making sure the path ends with the platform's directory
 * separator.
 */
using System;
using System.IO;

namespace BackupAgent.Utils.Helpers.IO
{
	public class DirectoryHelper
	{
		public static bool Exists(string path)
		{
			return Directory.Exists( Normalize(path) );
		}

		public static string Normalize(string path)
		{
			if ( !path.EndsWith(Path.DirectorySeparatorChar.ToString()) )
				path += Path.DirectorySeparatorChar;
			return path;
		}
	}
}
