/*
 * An Exception type carrying a message and, optionally, an inner exception; it adds no members.
 */
using System;

namespace BackupAgent.Utils.Exceptions
{
	#region ExchangeVersionException
	public class ExchangeVersionException : Exception 
	{
		public ExchangeVersionException(string message):base(message)
		{}

		public ExchangeVersionException(string message, Exception exception):base(message, exception)
		{}
	} 
	#endregion
}
