/*
 * Static path, string, date and time helpers. The path methods assume backslash separators:
 * PathInvalidate appends a trailing backslash, and GetParentPath splits on it. PathReplace and
 * RevIndexOf build on IsFilled and Split. SplitWords tests case through the Windows IsCharUpperW
 * function, so it needs user32.dll.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace BackupAgent.Utils.Common
{
	#region Helper
	public abstract class Helper
	{
		#region Methods
		#region GetFolderSize
		/// <summary>
		/// Sums file lengths recursively below path. A reparse point such as a junction counts as
		/// zero and is not followed, so linked folders are neither counted twice nor recursed into
		/// without end. A folder or file list that can't be read is skipped silently, so the result
		/// can be smaller than the real size.
		/// </summary>
		public static long GetFolderSize(string path)
		{
			long size = 0;
			DirectoryInfo dir = new DirectoryInfo(PathInvalidate(path));
			if((dir.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                return size;

			try
			{
				foreach(DirectoryInfo folder in dir.GetDirectories())
					size += Helper.GetFolderSize(folder.FullName);
			}
			catch(Exception){}

			try
			{
				foreach(FileInfo file in dir.GetFiles())
					size += file.Length;
			}
			catch(Exception){}
			return size;
		}
		#endregion

		#region PathInvalidate
		/// <summary>
		/// Only appends a missing trailing backslash; a path that already ends with one is returned
		/// as is.
		/// </summary>
		public static string PathInvalidate(string path)
		{
			string result = path;
			if ( !result.EndsWith( @"\" ) )
				result += @"\";

			return result;
		}
		#endregion

		#region PathReplace
		public static string PathReplace( string path, string what )
		{
			return PathReplace( path, what, null, false );
		}

		public static string PathReplace( string path, string what, string with )
		{
			return PathReplace( path, what, with, false );			
		}

		/// <summary>
		/// Replaces every occurrence of what with with (null means remove). What is matched as plain
		/// text, and a path without it comes back unchanged.
		/// Case-insensitive example: (@"C:\Data\Logs", @"\data", @"\Backup") gives
		/// @"C:\Backup\Logs".
		/// </summary>
		public static string PathReplace( string path, string what, string with, bool caseSensitive )
		{
			if ( !IsFilled( path ) )
				throw new Exception( "Path not specified" );

			if ( !IsFilled( what ) )
				throw new Exception( "'what' parameter not specified" );

			if ( with == null )
				with = string.Empty;

			string inPath = path;
			// Escaping makes what a literal pattern for Regex.Split, so a backslash or dot in a
			// path isn't read as regex syntax.
			string inWhat = Regex.Escape( what );

			if ( !caseSensitive )
			{
				inPath = path.ToLower();
				inWhat = inWhat.ToLower();
			}

			// When case-insensitive, the split runs on lowercased copies, so the pieces come out
			// lowercase and are mapped back below.
			string[] parts = Regex.Split( inPath, inWhat );

			if ( !caseSensitive )
			{
				// Each lowercased piece is found in the lowercased path from idx onward, and the
				// same span is copied from the original path; this relies on ToLower keeping each
				// character at the same index. Empty pieces need no mapping. Example:
				// 'c:\data\logs' split on '\data' gives 'c:' and '\logs', which become 'C:' and
				// '\Logs'.
				int idx = 0;
				for ( int i = 0; i < parts.Length; i++ )
				{
					if ( parts[i] == string.Empty )
						continue;

					idx = inPath.IndexOf( parts[i], idx );
					if ( idx == -1 )
						throw new Exception( string.Format( "No match found for part with index {0}", i ) );
					parts[i] = path.Substring( idx, parts[i].Length );
					idx += parts[i].Length;
				}
			}

			// Join puts with between neighbouring pieces, so each match is replaced by it.
			return string.Join( with, parts );
		}
		#endregion

		#region Truncate
		/// <summary>
		/// Returns source unchanged when it fits, otherwise its first maxLength characters.
		/// </summary>
		public static string Truncate(string source, uint maxLength)
		{
			if(source.Length <= maxLength)
				return source;
			else
				return source.Substring(0, (int)maxLength);
		}
		#endregion

		#region GetFormattedDateTime
		/// <summary>
		/// Day, month, four-digit year, then 24-hour time, each part zero-padded.
		/// </summary>
		const string DATE_TIME_FORMAT = @"{0:00}-{1:00}-{2:0000} {3:00}:{4:00}:{5:00}";

		/// <summary>
		/// Always uses the fixed format with the current local time.
		/// </summary>
		public static string GetFormattedDateTime(bool includeMilliseconds)
		{
			return GetFormattedDateTime( DateTime.Now, false, includeMilliseconds );
		}

		public static string GetFormattedDateTime(DateTime dt)
		{
			return GetFormattedDateTime( dt, false, false );
		}

		/// <summary>
		/// Without regional settings this gives day-month-year and 24-hour time, e.g. 05-03-2024
		/// 14:07:09. With regional settings it is the current culture's date and time. With
		/// milliseconds, ".007" is appended.
		/// </summary>
		public static string GetFormattedDateTime(DateTime dt, bool useRegionalSettings, bool includeMilliseconds)
		{
			// Both formats get the same argument list; "{6}" uses only the last argument, the
			// DateTime itself.
			string formatString = useRegionalSettings ? "{6}" : DATE_TIME_FORMAT;
			string value = string.Format( formatString, dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute, dt.Second, dt );
			if ( includeMilliseconds )
				value = string.Format( @"{0}.{1:000}", value, dt.Millisecond );

			return value;
		}
		#endregion

		#region StringToByteArray
		public static byte[] StringToByteArray(string source)
		{
			// Encodes as UTF-16 little-endian, two bytes per UTF-16 code unit; GetBytes writes no
			// byte order mark.
			UnicodeEncoding encoding = new UnicodeEncoding();
			byte[] bytes = encoding.GetBytes( source );
			return bytes;
		}
		#endregion

		#region SplitWords
		/// <summary>
		/// Splits a Pascal- or camel-case name before each uppercase character after the first,
		/// e.g. 'BackupProfileName' gives 'Backup', 'Profile', 'Name'. Each capital in a run starts
		/// its own word, so 'ABC' gives 'A', 'B', 'C'. Without such a capital the whole string is
		/// one word; an empty string gives an empty array.
		/// </summary>
		public static string[] SplitWords(string source)
		{
			string[] words;
			ArrayList buffer = new ArrayList();
			int lastUpperCharPosition = -1;

			if ( source.Length == 0 )
				return new string[0];
			else
			{
				string word;
				for ( int i = 0; i < source.Length; i++ )
				{
					if ( IsUpperCharacter( source[i] ) && i > 0 )
					{
						// -1 means no split yet, so the first word starts at index 0 even when
						// source begins lowercase.
						if ( lastUpperCharPosition == -1 )
							lastUpperCharPosition = 0;

						word = source.Substring( lastUpperCharPosition, i - lastUpperCharPosition );
						buffer.Add( word );
						lastUpperCharPosition = i;
					}
				}

				if ( buffer.Count == 0 )
					buffer.Add( source );
				else
				{
					word = source.Substring( lastUpperCharPosition, source.Length - lastUpperCharPosition );
					buffer.Add( word );
				}

				words = new String[buffer.Count];
				buffer.CopyTo( words );
			}
			return words;
		}
		#endregion

		[DllImport("user32.dll", EntryPoint="IsCharUpperW", SetLastError=true, CharSet=CharSet.Unicode) ]
		private static extern bool IsCharUpper( char ch );

		#region IsUpperCharacter
		public static bool IsUpperCharacter(char ch)
		{
			return IsCharUpper( ch ); 
		}
		#endregion

		#region GetTimeInterval
		/// <summary>
		/// Takes element 0 as from and element 1 as to; any other length throws.
		/// </summary>
		public static string GetTimeInterval( DateTime[] dt )
		{
			if ( dt.Length != 2 )
				throw new Exception( "DateTime array must contain exactly 2 elements" );

			return GetTimeInterval( dt[0], dt[1] );
		}

		/// <summary>
		/// Shows only the hours, minutes and seconds of to minus from, so whole days drop out: 25 h
		/// 3 min gives 01:03:00, and a negative span gives parts such as -01.
		/// </summary>
		public static string GetTimeInterval(DateTime from, DateTime to)
		{
			TimeSpan val = to.Subtract(from);
			return string.Format( @"{0:00}:{1:00}:{2:00}", val.Hours, val.Minutes, val.Seconds );
		}

		#endregion

		#region GetParentPath
		/// <summary>
		/// Blanks the last segment and rejoins, keeping a trailing backslash: 'C:\Data\Logs' and
		/// 'C:\Data\Logs\' both give 'C:\Data\'. A path with no backslash gives an empty string.
		/// </summary>
		public static string GetParentPath( string path )
		{
			ArrayList parts;
			string[] pathParts = Split( path, @"\" );
			if ( pathParts[pathParts.Length-1] == string.Empty )
			{
				pathParts[pathParts.Length-2] = string.Empty;
				parts = new ArrayList( pathParts );
				parts.RemoveAt( parts.Count-1 );
				pathParts = new string[parts.Count];
				parts.CopyTo( pathParts );
			}
			else
				pathParts[pathParts.Length-1] = string.Empty;

			return string.Join( @"\", pathParts );
		}
		#endregion

		#region MakeUniqueGuidString
		public static string MakeUniqueGuidString()
		{
			// Doubled braces are literal, so the result is the GUID's default 36-character form
			// wrapped in braces.
			return string.Format( @"{{{0}}}", Guid.NewGuid() );
		}
		#endregion

		#region GetGuidSeparator
		/// <summary>
		/// Returns the text between the first '{' and the next '}', braced again, or null when
		/// there is no '{'. With a '{' but no later '}', Substring gets a negative length and
		/// throws.
		/// </summary>
		public static string GetGUIDSeparator( string path )
		{
			string val = null;
			int idx1 = path.IndexOf( "{" );
			if ( idx1 != -1 )
			{
				int idx2 = path.IndexOf( "}", idx1+1 );
				val = string.Format( @"{{{0}}}", path.Substring( idx1+1, idx2-idx1-1 ) );
				new Guid( val );	// throws FormatException if failed
			}

			return val;
		}
		#endregion

		#region IIf
		public static T IIf<T>(bool condition, T trueValue, T falseValue)
		{
			return condition ? trueValue : falseValue;
		}
		#endregion

		#region IsFilled
		public static bool IsFilled( string param )
		{
			// A whitespace-only string counts as not filled.
			return param != null && param.Trim() != String.Empty;
		}
		#endregion

		#region Split
		public static string[] Split(string source, string delimiter)
		{
			return Split( source, delimiter, false );
		}

		/// <summary>
		/// A one-character delimiter splits literally; a longer one is treated as a regular
		/// expression, and when it doesn't occur the result is an empty array rather than one
		/// element holding source. With removeEmptyStrings, whitespace-only parts are dropped, but
		/// if every part is, the unfiltered array comes back.
		/// </summary>
		public static string[] Split(string source, string delimiter, bool removeEmptyStrings)
		{
			string[] result;
			if ( delimiter.Length == 1 )
				result = source.Split( delimiter.ToCharArray() );
			else
			{
				result = Regex.Split( source, delimiter );
				if ( result.Length == 1 && result[0] == source )
					result = new string[0];
			}

			if(removeEmptyStrings)
			{
				ArrayList array = new ArrayList();
				foreach(string str in result)
					if(str.Trim() != String.Empty)
						array.Add(str);

				if(array.Count > 0)
				{
					result = new String[array.Count];
					for(int i=0;i<array.Count;i++)
						result[i] = array[i].ToString();
				}
			}

			return result;
		}
		#endregion

		#region RevIndexOf
		/// <summary>
		/// Finds the last value ending at or before startIndex by cutting source there, splitting
		/// on value and measuring back from the last piece. Example: 'a\b\c', '\', 4 gives parts
		/// 'a','b','c' and 5-1-1 = 3. No match, or an empty input, gives -1; a value longer than
		/// one character is matched as a regex by Split.
		/// </summary>
		public static int RevIndexOf( string source, string value, int startIndex )
		{
			int idx = -1;
			if ( IsFilled( source ) && IsFilled( value ) )
			{
				if ( startIndex > source.Length-1 )
					throw new Exception( "Index out of bounds" );

				source = source.Substring( 0, startIndex+1 );
				string[] parts = Split( source, value );
				if ( parts.Length > 0 )
					idx = source.Length - parts[parts.Length - 1].Length - value.Length;
			}
			return idx;
		}
		#endregion

		#region DayOfWeekToInt
		/// <summary>
		/// Numbers Monday as 1 through Sunday as 7, unlike DayOfWeek, where Sunday is 0.
		/// </summary>
		public static int DayOfWeekToInt( DayOfWeek day )
		{
			Hashtable hashtable = new Hashtable
				{
					{ DayOfWeek.Monday, 1 },
					{ DayOfWeek.Tuesday, 2 },
					{ DayOfWeek.Wednesday, 3 },
					{ DayOfWeek.Thursday, 4 },
					{ DayOfWeek.Friday, 5 },
					{ DayOfWeek.Saturday, 6 },
					{ DayOfWeek.Sunday, 7 }
				};
			return (int)hashtable[day];
		}
		#endregion

		#endregion
		
	}
	#endregion
}
