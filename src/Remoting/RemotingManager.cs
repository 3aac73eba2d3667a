/*
 * Sets up .NET Remoting over TCP. A server calls RegisterClass to open a channel on a port and
 * publish a type under a name. A client builds a URI from name, host and port, then either maps a
 * type to that URI, which first registers one shared client channel, or gets a proxy directly.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Collections;

namespace BackupAgent.Utils.Remoting
{
	public sealed class RemotingManager
	{
		public const string LocalTcpHost = "tcp://localhost";
		public const string LocalHttpHost = "http://localhost";
		#region Server remoting configuration
		private static TcpChannel CreateTcpChannel( int port )
		{
			// Full type filtering lets observers be passed by reference for the call-backs, so the
			// channel accepts requests from this machine only.
			BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
			serverProv.TypeFilterLevel = TypeFilterLevel.Full;
			
			IDictionary props = new Hashtable();
			// Port 0 lets the system choose a free port, which the client channel uses so it can
			// still receive call-backs.
			props[ "port" ] = port;
			props[ "rejectRemoteRequests" ] = true;
			
			// A null client sink provider leaves the channel with its default client formatter.
			return new TcpChannel( props, null, serverProv );
		}
		
		public static void RegisterClass( string serverName, Type serverClass, int port, bool singletone )
		{
			TcpChannel serverChannel = CreateTcpChannel( port );
			ChannelServices.RegisterChannel( serverChannel );
			
			// With singletone true one server instance serves all calls; with false each call gets
			// a new instance.
			WellKnownObjectMode mode = singletone ? WellKnownObjectMode.Singleton : WellKnownObjectMode.SingleCall;
			RemotingConfiguration.RegisterWellKnownServiceType( serverClass, serverName, mode );
		}
		
		public static void RegisterSingletonClass( string serverName, Type serverClass, int port )
		{
			RegisterClass( serverName, serverClass, port, true );
		}
		#endregion
	
		#region Client remoting configuration
		public static string GetServerUri( string serverName, string serverHost, int serverPort )
		{
			UriBuilder builder = new UriBuilder( serverHost );
			builder.Port = serverPort;
			builder.Path = serverName;
			
			return builder.Uri.ToString();
		}
		
		/// <summary>
		/// Set after the first client channel is registered, so later RegisterClientClass calls
		/// reuse that channel instead of opening another.
		/// </summary>
		private static bool clientChannelRegistered = false;
		
		private static void RegisterDuplexChannel()
		{
			if ( clientChannelRegistered == false )
			{
				TcpChannel clientChannel = CreateTcpChannel( 0 );
				ChannelServices.RegisterChannel( clientChannel );
				clientChannelRegistered = true;
			}
		}
		
		public static void RegisterClientClass( string serverUri, Type serverType )
		{
			RegisterDuplexChannel();
			// After this mapping, creating serverType with new yields a proxy to serverUri.
			RemotingConfiguration.RegisterWellKnownClientType( serverType, serverUri );
		}
		
		public static void RegisterClientClass( string serverName, Type serverType, int serverPort )
		{
			// Host defaults to LocalTcpHost.
			RegisterClientClass( serverName, serverType, LocalTcpHost, serverPort );
		}
		
		public static void RegisterClientClass( string serverName, Type serverType, string serverHost, int serverPort )
		{
			RegisterClientClass( GetServerUri( serverName, serverHost, serverPort ), serverType );
		}
			
		public static object CreateServerProxy( string serverUri, Type serverType )
		{
			// Activator.GetObject only builds the proxy; no connection is made until the first
			// call through it.
			return Activator.GetObject( serverType, serverUri );
		}
		
		public static object CreateServerProxy( string serverName, Type serverType, int serverPort )
		{
			// Host defaults to LocalTcpHost.
			return CreateServerProxy( serverName, serverType, LocalTcpHost, serverPort );
		}
		
		public static object CreateServerProxy( string serverName, Type serverType, string serverHost, int serverPort )
		{
			return CreateServerProxy( GetServerUri( serverName, serverHost, serverPort ), serverType );
		}
		
		#endregion
	}
}
