/*
 * Raised when activation by URL returns nothing; the message names the URL.
 */
using System;

namespace BackupAgent.Utils.Remoting
{
	public class RemotingActivationException : Exception
	{
		public RemotingActivationException( string url ) : base( "Failed to activate object by url: " + url )
		{
		}
	}
}
