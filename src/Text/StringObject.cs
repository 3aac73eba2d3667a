/*
 * Value type pairing a display string with any object, usable wherever a string is expected
 * through the implicit conversion.
 */
using System;

namespace BackupAgent.Utils.Text
{
	/// <summary>
	/// Summary description for StringObject.
	/// </summary>
	public struct StringObject
	{
		private string String;

		public StringObject(string str, object obj)
		{
			String = str;
			Object = obj;
		}
		public object Object;

		public override string ToString()
		{
			return String;
		}
		public static implicit operator string(StringObject obj)
		{
			return obj.ToString();
		}
		/// <summary>
		/// The converted string carries a null Object.
		/// </summary>
		public static explicit operator StringObject(string str)
		{
			return new StringObject(str, null);
		}
	}
}
