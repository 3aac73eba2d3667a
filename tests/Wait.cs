using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BackupAgent.Utils.Tests
{
	public static class Wait
	{
		/// <summary>Polls for up to ten seconds; gives whether the condition came true.</summary>
		public static bool Until( Func<bool> condition )
		{
			for ( int i = 0; i < 200; i++ )
			{
				if ( condition() )
					return true;
				Thread.Sleep( 50 );
			}
			return condition();
		}

		/// <summary>A TCP port on 127.0.0.1 that nothing listens on now.</summary>
		public static int FreePort()
		{
			TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
			listener.Start();
			int port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
			listener.Stop();
			return port;
		}
	}
}
