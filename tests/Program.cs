using System;
using System.Text;
using BackupAgent.Interfaces;
using BackupAgent.Utils.Common;
using BackupAgent.Utils.Remoting;
using BackupAgent.Utils.System;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// The second process of the tests (ChildProcess starts it): runs one job of the library in a
	/// process of its own and prints what it gives.
	/// </summary>
	public static class Program
	{
		/// <summary>What the server of "remoting-server" notifies: one line of its input each.</summary>
		public static readonly Subject Events = new Subject( "events" );

		public static int Main( string[] args )
		{
			switch ( args[0] )
			{
				case "os":
					Console.WriteLine( string.Join( "|", Win32.GetOSVersion(), Win32.GetOsName(), Win32.FullOsVersion, Win32.FullOsName, Win32.CanShutDownComputer ) );
					break;
				case "shutdown":
					Win32.ShutdownSystem( true );
					Win32.ShutdownSystem( ShutdownFlags.REBOOT );
					break;
				case "shell":
					Win32.DoBeep( 440, 50 );
					Win32.DisplayProperties( args[1] );
					break;
				case "split-words":
					Console.OutputEncoding = new UTF8Encoding( false );
					Console.WriteLine( string.Join( "|", Helper.SplitWords( "ÜberÄrger" ) ) );
					break;
				case "remoting-server":
					RemotingManager.RegisterSingletonClass( "events", typeof( EventServer ), int.Parse( args[1] ) );
					Console.WriteLine( "ready" );
					string line;
					while ( ( line = Console.ReadLine() ) != null )
						Events.Notify( "line", line );
					break;
			}
			return 0;
		}
	}

	/// <summary>The server class of "remoting-server": a RemoteObject on Program.Events.</summary>
	public class EventServer : RemoteObject
	{
		public EventServer() : base( Program.Events, "EventServer" )
		{
		}
	}
}
