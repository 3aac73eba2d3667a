/*
 * Starts a second process as a remoting server and registers the same EventServer type here as a
 * client class. It then checks that a notification raised in the child reaches a local Recorder
 * through a RemoteObserver. Each line written to the child's standard input triggers one
 * notification there, so the test controls exactly when events happen.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using BackupAgent.Interfaces;
using BackupAgent.Utils.Remoting;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class RemotingTests
	{
		[Fact]
		public void GetServerUri()
		{
			Assert.Equal( "tcp://localhost:8085/events", RemotingManager.GetServerUri( "events", RemotingManager.LocalTcpHost, 8085 ) );
		}

		[Fact]
		public void EventOfAServerInAnotherProcessReachesAnObserverHere()
		{
			int port = Wait.FreePort();
			using ( Process server = ChildProcess.Start( "remoting-server " + port ) )
			{
				try
				{
					// The child prints ready only after registering its singleton, so reading this
					// line first ensures the client calls below find the server.
					Assert.Equal( "ready", server.StandardOutput.ReadLine() );

					RemotingManager.RegisterClientClass( "events", typeof( EventServer ), port );
					// The server calls the observer back at the address that this process's channel
					// publishes: the channel takes requests from this machine only.
					Assert.All( ChannelServices.RegisteredChannels.OfType<TcpChannel>().SelectMany( c => ( (ChannelDataStore)c.ChannelData ).ChannelUris ),
						uri => Assert.StartsWith( "tcp://127.0.0.1:", uri ) );
					ISubject subject = RemoteSubjectFactory.Create( RemotingManager.GetServerUri( "events", RemotingManager.LocalTcpHost, port ) );
					RemoteObserver observer = new RemoteObserver( subject );
					Recorder recorder = new Recorder();
					observer.Subject.Attach( recorder );

					server.StandardInput.WriteLine( "backup finished" );
					server.StandardInput.Flush();
					// The callback arrives on a remoting thread, hence the poll; Recorder locks
					// its list for this reason.
					Wait.Until( () => recorder.Updates.Count > 0 );

					Assert.Equal( "line", recorder.Updates.Single().Key );
					Assert.Equal( "backup finished", recorder.Updates.Single().Value );

					// the proxy that the client registration makes reaches the same server
					EventServer proxy = new EventServer();
					// After Detach through the proxy, the next line must not reach the recorder;
					// the sleep gives a late update time to show up if one were sent.
					proxy.Detach( observer );
					server.StandardInput.WriteLine( "not seen" );
					server.StandardInput.Flush();
					Thread.Sleep( 500 );
					Assert.Single( recorder.Updates );
				}
				finally
				{
					// Closing standard input ends the child's read loop so it exits; Kill is the
					// fallback if it has not exited after ten seconds.
					server.StandardInput.Close();
					if ( !server.WaitForExit( 10000 ) )
						server.Kill();
				}
			}
		}
	}
}
