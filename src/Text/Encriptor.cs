using System;
using System.Text;

namespace BackupAgent.Utils.Text
{
	/// <summary>
	/// Summary description for Encriptor.
	/// </summary>
	public sealed class Encriptor
	{
		/// <summary>
		/// Non-ASCII characters cannot survive this round trip: ASCII encoding turns them into '?'
		/// before encoding.
		/// </summary>
		public static string EncodeTo64(string toEncode)
		{
			byte[] toEncodeAsBytes = Encoding.ASCII.GetBytes(toEncode);
			string returnValue = Convert.ToBase64String(toEncodeAsBytes);
			return returnValue;
		}
		public static string DecodeFrom64(string encodedData)
		{
			byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
			string returnValue = Encoding.ASCII.GetString(encodedDataAsBytes);
			return returnValue;
		}
		/// <summary>
		/// Use to encript message using XOR algorithm 
		/// </summary>
		/// <param name="message">message to be encripted (decripted)</param>
		/// <param name="key">string used as key for XOR</param>
		/// <returns>string contained encripted (decripted) message</returns>
		public static string XOREncript ( string message, string key)
		{
			StringBuilder builder = new StringBuilder(message.Length);
			int index = 0;
			// The key repeats over the message. An empty key throws on the first character.
			foreach (int ch in message.ToCharArray() )
			{
				int k = key[index++];
				int val = ch;
				// Keeps the output free of '\0' characters that would come from equal characters.
				if ( ch != k)
					val = ch ^ k;
				builder.Append((char)val);
				if ( index >= key.Length)
					index = 0;
			}
			return builder.ToString();
		}
		/// <summary>
		/// Use to decript message using XOR algorithm
		/// </summary>
		/// <param name="message">message to be decripted</param>
		/// <param name="key">string used as key for XOR</param>
		/// <returns>string contained decripted message</returns>
		public static string XORDecript ( string message, string key)
		{
			return XOREncript(message, key);
		}
	}
}
