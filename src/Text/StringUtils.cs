/*
 * Independent static string helpers: substring splitting, URI escaping, quote trimming,
 * string/byte conversions and display text for durations and sizes. StringToBytes and
 * BytesToString share one big-endian two-byte layout and invert each other; ObjectToString sends
 * byte arrays through BytesToString.
 */
using System;
using System.Collections;
using System.Text;

namespace BackupAgent.Utils.Text
{
	/// <summary>
	/// Summary description for StringUtils.
	/// </summary>
	public sealed class StringUtils
	{
		/// <summary>
		/// BytesToStr divides by Mega; DisplaySizeFromBytes uses its own local double constants.
		/// </summary>
		public const long Kilo = 1024;
		public const long Mega = 1024 * 1024;

		public static string CopyBefore(string subStr, string str)
		{
			// Only the first occurrence counts; if subStr is absent, the result is empty rather
			// than the input.
			int pos = str.IndexOf(subStr);
			if (pos >= 0)
				return str.Substring(0, pos);
			return string.Empty;
		}
		public static string CopyAfter(string subStr, string str)
		{
			int pos = str.IndexOf(subStr);
			// For "key=value" and "=", pos is 3 and the length is 9-1-3 = 5, giving "value".
			if (pos >= 0)
				return str.Substring(pos + subStr.Length, str.Length - subStr.Length - pos);
			return string.Empty;
		}
		public static void CopyBeforeAndAfter(string subStr, string str, out string before, out string after)
		{
			int pos = str.IndexOf(subStr);
			before = (pos < 0) ? string.Empty : str.Substring(0, pos);
			after = (pos < 0) ? string.Empty : str.Substring(pos + subStr.Length, str.Length - subStr.Length - pos);
		}
		public static string EscapeUriString(string uri)
    {
      StringBuilder builder = new StringBuilder(uri.Length);
      // Every character becomes a %XX escape, letters and digits included; Uri.HexEscape throws
      // for characters above 0xFF.
      for (int index = 0; index < uri.Length; )
        builder.Append(Uri.HexEscape(uri[index++]));

      return builder.ToString();
    }

    public static string UnescapeUriString(string uri)
    {
      StringBuilder builder = new StringBuilder(uri.Length);
      // HexUnescape advances index past a %XX sequence or by one character, so the loop has no
      // increment of its own.
      for (int index = 0; index < uri.Length; )
        builder.Append(Uri.HexUnescape(uri, ref index));

      return builder.ToString();
    }

		public static string StringArrayToString(string[] array)
		{
			StringBuilder builder = new StringBuilder();
			// Only values after the first get a leading newline, so there is no trailing
			// separator; an empty array yields an empty string.
			string format = "{0}";
			foreach(string value in array)
			{
				builder.Append(MessageFormat.DoFormat(format, value));
				format = "\n{0}";
			}
			return builder.ToString();
		}

		public static string RemoveQuotations(string line)
		{
			if (string.IsNullOrEmpty(line))
				return line;
			// Whitespace is trimmed first, then at most one quote is stripped from each end; a
			// lone quote becomes an empty string.
			line = line.Trim();
			string str = StringConstants.DOUBLE_QUOTE_STRING;
			if (line.StartsWith(str))
				line = line.Remove(0, str.Length);
			if (line.EndsWith(str))
				line = line.Remove(line.Length - str.Length, str.Length);
			return line;
		}

		public static void StringArrayToList(string[] strings, ArrayList list)
		{
			// The list is cleared first, so it ends with only the non-empty entries, in order.
			list.Clear();
			foreach(string str in strings)
				if (!string.IsNullOrEmpty(str))
					list.Add(str);
		}

		public static string BytesToString(byte[] bytes)
		{
			StringBuilder builder = new StringBuilder();
			// Pairs are read high byte first; an odd trailing byte is ignored.
			for(int i = 0; i < bytes.Length - 1; i += 2)
			{
				char ch = (char)((bytes[i] << 8) + bytes[i + 1]);
				builder.Append(ch);
			}
			return builder.ToString();
		}

		public static string[] BytesToArray(byte[] bytes, bool unicode)
		{
			ArrayList list = new ArrayList();
			StringBuilder builder = new StringBuilder();
			for(int i = 0; i < bytes.Length - 1; i += 2)
			{
				char ch;
				if ((!unicode) || (bytes[i + 1] == 0))
				{
					ch = (char)bytes[i];
				}
				else
				{
					ch = (char)((bytes[i + 1] << 8) + bytes[i]);
				}
				// A zero character ends the current string; a zero met while the current string is
				// empty stops parsing, and characters after the last zero are dropped.
				if( ch == 0)
				{
					if (string.IsNullOrEmpty(builder.ToString()))
						break;
					list.Add(builder.ToString());
					builder = new StringBuilder();
				}
				else
				{
					builder.Append(ch);
				}
			}
			string[] array = new string[list.Count];
			int index = 0;
			foreach(object obj in list)
				array[index++] = (obj == null) ? string.Empty : obj.ToString();
			return array;
		}

		public static byte[] StringToBytes(string value)
		{
			// Two bytes per char, high byte first, as BytesToString reads them back.
			byte[] bytes = new byte[value.Length * 2];
			for(int i = 0; i < value.Length; ++i)
			{
				char ch = value[i];
				bytes[2*i] = (byte)(ch >> 8);
				bytes[2*i+1] = (byte)ch;
			}
			return bytes;
		}

		public static int IndexOfString(string[] strings, string value, bool ignoreCase)
		{
			int index = -1;
			for(int i = 0; i < strings.Length; ++i)
			{
				// Returns the first matching index or -1; ignoreCase compares upper-cased copies
				// under the current culture.
				if (ignoreCase && strings[i].ToUpper() == value.ToUpper())
				{
					index = i;
					break;
				}
				else if (!ignoreCase && strings[i] == value)
				{
					index = i;
					break;
				}
			}
			return index;
		}
		
		public static bool ContainString(string[] strings, string value, bool ignoreCase)
		{
			return IndexOfString(strings, value, ignoreCase) >= 0;
		}

		public static string ObjectToString(object obj)
		{
			Type type = obj.GetType();
			string value = string.Empty;
			// Only these five exact types are handled; any other type throws.
			if (type == typeof(string))
			{
				value = (string)obj;
			}
			else if (type == typeof(string[]))
			{
				string[] values = (string[])obj;
				StringBuilder builder = new StringBuilder();
				foreach(string str in values)
				{
					builder.Append(str);
					builder.Append(StringConstants.END_LINE);
				}
				// Removes the separator after the last element, so {"a","b"} becomes "a\r\nb".
				if (values.Length > 0)
					builder.Remove(builder.Length - StringConstants.END_LINE.Length, StringConstants.END_LINE.Length);
				value = builder.ToString();
			}
			else if (type == typeof(byte[]))
			{
				value = StringUtils.BytesToString((byte[])obj);
			}
			else if (type == typeof(int))
			{
				value = Convert.ToString((int)obj);
			}
			else if (type == typeof(long))
			{
				value = Convert.ToString((long)obj);
			}
			else
			{
				throw new Exception("Error: trying to read value of unknown type");
			}
			return value;
		}

		public static string FormatTime(long seconds)
		{
			long Day = 0;
			long Hour = 0;
			long Min = 0;

			if(seconds <= 0)
			{
				return "00:00:00";
			}

			// Days are split off first; 90061 seconds is 1 day plus 3661, giving "1 day(s),
			// 01:01:01".
			if(seconds >= 24 * 3600)
			{
				Day = seconds / (24*3600);
				seconds -= Day * (24*3600);
			}
			
			Hour = seconds / 3600;
			seconds -= Hour * 3600;

			Min = seconds / 60;
			seconds -= Min * 60;
			
			StringBuilder builder = new StringBuilder();
			if(Day > 0)
				builder.AppendFormat("{0} day(s), {1:d2}:{2:d2}:{3:d2}", Day, Hour, Min, seconds);
			else
				builder.AppendFormat("{0:d2}:{1:d2}:{2:d2}", Hour, Min, seconds);
			return builder.ToString();
		}

		public static string DisplaySizeFromBytes(double bytes)
		{
			if (bytes < 0)
				bytes = 0;

			const double Kilo = 1024.0;
			const double Mega = Kilo * Kilo;
			const double Giga = Mega * Kilo;
			const double Tera = Giga * Kilo;

			string val;

			// Thresholds are inclusive, so exactly 1024 shows "1024 B" while 1536 gives "1.5 KB";
			// Convert.ToString uses the current culture's decimal separator.
			if (bytes <= Kilo)
				val = Convert.ToString(Math.Round(bytes, 2)) + " B";
			else if (bytes <= Mega)
				val = Convert.ToString(Math.Round(bytes / Kilo, 2)) + " KB";
			else if (bytes <= Giga)
				val = Convert.ToString(Math.Round(bytes / Mega, 2)) + " MB";
			else if (bytes <= Tera)
				val = Convert.ToString(Math.Round(bytes / Giga, 2)) + " GB";
			else
				val = Convert.ToString(Math.Round(bytes / Tera, 2)) + " TB";
			return val;
		}

		public static string BytesToStr(long value)
		{
			// -1 is shown as "-".
			if (value == -1)
				return "-";

			// Whole units of 1024*1024 bytes, truncated; a positive value below one unit, such as
			// 500000, shows "< 1".
			long res = value/Mega;

			if (res == 0 && value > 0) 
				return "< 1";

			return res.ToString();
		}
	}
}
