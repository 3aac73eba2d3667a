/*
 * Writes a string to a text file, replacing any earlier content, and reads a file back as one
 * string.
 */
using System.IO;

namespace BackupAgent.Utils.Common
{
	#region Persistence
	public sealed class Persistence
	{
		#region SaveToFile
		public static void SaveToFile(string fileName, string data)
		{
			FileInfo fi = new FileInfo( fileName );
			using ( StreamWriter sw = fi.CreateText() )
			{
				sw.Write( data );
			}
		}
		#endregion

		#region LoadFromFile
		/// <summary>
		/// Line breaks are dropped while reading, so text saved over several lines loads as those
		/// lines joined together; a missing file throws.
		/// </summary>
		public static string LoadFromFile(string fileName)
		{
			FileInfo fi = new FileInfo( fileName );
			string data = string.Empty;
			using ( StreamReader sr = fi.OpenText() )
			{
				string buf = string.Empty;
				while ( (buf = sr.ReadLine()) != null )
					data += buf;
			}
			return data;
		}
		#endregion

	}
	#endregion
}
