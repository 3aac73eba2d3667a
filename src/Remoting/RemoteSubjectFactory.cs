/*
 * Gets a remoting proxy for an ISubject at a URL and throws RemotingActivationException when
 * activation returns null.
 */
using System;
using BackupAgent.Interfaces;

namespace BackupAgent.Utils.Remoting
{
	public class RemoteSubjectFactory
	{
		public static ISubject Create( string url )
		{
			object obj = Activator.GetObject( typeof( ISubject ), url );
			if( obj == null )
			{
				throw new RemotingActivationException( url );
			}
			
			return obj as ISubject ;
		}
	}
}
