/*
 * Downloads a fixed payload from a local HttpListener through Network.IO.DownloadFile and checks
 * what reaches the IDownloadObserver: the UpdateProgressionDlg's texts, bar and threads, or the
 * calls Calls records in order. The server answers only once its ready delegate holds. It serves
 * an open path and a path behind Basic credentials, and failing downloads must leave no partial
 * file and still report start and finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BackupAgent.Utils.Forms;
using BackupAgent.Utils.System.Controls;
using BackupAgent.Utils.Update;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class DownloadTests
	{
		/// <summary>
		/// 10240 zero bytes, so the dialog ends at 10 KB of 10 KB and the last progress call reads
		/// 10240/10240.
		/// </summary>
		private static readonly byte[] Payload = new byte[10240];

		/// <summary>
		/// Serves Payload on 127.0.0.1: /file to anyone, /secure to Basic user "agent" with
		/// password "secret". Each answer waits for ready first.
		/// </summary>
		private static HttpListener Serve( out string prefix, Func<bool> ready )
		{
			HttpListener listener = new HttpListener();
			prefix = "http://127.0.0.1:" + Wait.FreePort() + "/";
			listener.Prefixes.Add( prefix );
			// Only /secure asks for Basic credentials, so /file is fetched with no login.
			listener.AuthenticationSchemeSelectorDelegate = request =>
				request.Url.AbsolutePath == "/secure" ? AuthenticationSchemes.Basic : AuthenticationSchemes.Anonymous;
			listener.Start();
			new Thread( () =>
			{
				while ( true )
				{
					HttpListenerContext context;
					// GetContext throws once the test's using block disposes the listener, and
					// that ends this loop.
					try { context = listener.GetContext(); }
					catch ( Exception ) { return; }
					Wait.Until( ready );
					string path = context.Request.Url.AbsolutePath;
					HttpListenerBasicIdentity user = context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity;
					// A missing or wrong login gets a 401 with no body, and the credentials test
					// expects the download to fail with WebException on it.
					if ( path == "/secure" && ( user == null || user.Name != "agent" || user.Password != "secret" ) )
					{
						context.Response.StatusCode = 401;
						context.Response.Close();
						continue;
					}
					context.Response.ContentLength64 = Payload.Length;
					context.Response.OutputStream.Write( Payload, 0, Payload.Length );
					context.Response.Close();
				}
			} ) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>
		/// Records each observer call as a string in call order. With Fail set, the first progress
		/// call throws an IOException, as a full disk would.
		/// </summary>
		private class Calls : IDownloadObserver
		{
			public readonly List<string> Names = new List<string>();
			public bool Fail;
			public void OnStartDownload() { Names.Add( "start" ); }
			public void OnFinishDownload() { Names.Add( "finish" ); }
			public void OnUpdateProgress( UpdateStatus status, long downloadBytes, long length )
			{
				Names.Add( downloadBytes + "/" + length );
				if ( Fail )
					throw new IOException( "disk full" );
			}
		}

		[Fact]
		public void DownloadShowsItsProgressInTheDialogAndClosesIt()
		{
			using ( TempFolder temp = new TempFolder() )
			using ( Form owner = new Form() )
			{
				UpdateProgressionDlg dialog = new UpdateProgressionDlg( owner );
				// the dialog's thread, and the threads that its label and its closing ran on
				Thread shownOn = null;
				ApartmentState apartment = ApartmentState.Unknown;
				List<Thread> ranOn = new List<Thread>();
				// Shown, the label's TextChanged and FormClosed record the threads they run on.
				// This lets the test check that every label update and the closing ran on the one
				// STA thread that showed the dialog.
				dialog.Shown += ( sender, e ) =>
				{
					shownOn = Thread.CurrentThread;
					apartment = shownOn.GetApartmentState();
				};
				ControlFacade.GetControl( dialog, "lblMessage" ).TextChanged += ( sender, e ) => ranOn.Add( Thread.CurrentThread );
				dialog.FormClosed += ( sender, e ) => ranOn.Add( Thread.CurrentThread );
				string prefix;
				// The server holds its answer until the dialog is visible, so the download cannot
				// end before the dialog has shown.
				using ( Serve( out prefix, () => dialog.Visible ) )
					Network.IO.DownloadFile( prefix + "file", temp["update.zip"], null, null, dialog );

				Assert.True( Wait.Until( () => !dialog.Visible ) );
				Assert.Equal( ApartmentState.STA, apartment );
				Assert.All( ranOn, thread => Assert.Same( shownOn, thread ) );
				Assert.Contains( shownOn, ranOn );
				Assert.Equal( Payload, File.ReadAllBytes( temp["update.zip"] ) );
				Assert.Equal( "Software update", dialog.Text );
				Assert.Equal( "Downloading update: 10 KB of 10 KB", ControlFacade.GetControl( dialog, "lblMessage" ).Text );
				Assert.Equal( 100, ( (ProgressBar)ControlFacade.GetControl( dialog, "pbSoftwareUpdate" ) ).Value );
			}

			// a download that fails at once finishes right after it starts: the dialog still closes
			using ( Form owner = new Form() )
			{
				UpdateProgressionDlg dialog = new UpdateProgressionDlg( owner );
				dialog.OnStartDownload();
				dialog.OnFinishDownload();
				Thread.Sleep( 500 );
				Assert.False( dialog.Visible );
			}
		}

		[Fact]
		public void DialogShowsUnpackingAndHidesTheBarWithoutALength()
		{
			using ( Form owner = new Form() )
			{
				UpdateProgressionDlg dialog = new UpdateProgressionDlg( owner );
				Assert.Equal( "Initializing update...", ControlFacade.GetControl( dialog, "lblMessage" ).Text );
				dialog.Show();
				// Decompressing switches the label to the unpacking text. A length of 0 hides the
				// bar, and so does -1.
				dialog.OnUpdateProgress( UpdateStatus.Decompressing, 1, 0 );
				Assert.Equal( "Unpacking update...", ControlFacade.GetControl( dialog, "lblMessage" ).Text );
				Assert.False( ControlFacade.GetControl( dialog, "pbSoftwareUpdate" ).Visible );
				dialog.OnUpdateProgress( UpdateStatus.Downloading, 5000, -1 );
				Assert.False( ControlFacade.GetControl( dialog, "pbSoftwareUpdate" ).Visible );
				// 4096 bytes of a 2048-byte length leave the bar at 100, not past it.
				dialog.OnUpdateProgress( UpdateStatus.Downloading, 4096, 2048 );
				Assert.Equal( 100, ( (ProgressBar)ControlFacade.GetControl( dialog, "pbSoftwareUpdate" ) ).Value );
				dialog.OnFinishDownload();
				Assert.False( dialog.Visible );
			}
		}

		[Fact]
		public void DownloadWithCredentials()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				string prefix;
				using ( Serve( out prefix, () => true ) )
				{
					Calls calls = new Calls();
					Network.IO.DownloadFile( prefix + "secure", temp["a.zip"], "agent", "secret", calls );
					Assert.Equal( Payload, File.ReadAllBytes( temp["a.zip"] ) );
					Assert.Equal( "start", calls.Names[0] );
					// Only the first call and the last two are checked, since the number of
					// progress calls in between depends on how the reads are split.
					Assert.Equal( new[] { "10240/10240", "finish" }, calls.Names.GetRange( calls.Names.Count - 2, 2 ) );

					calls = new Calls();
					// A wrong password fails with WebException and leaves no file, yet finish
					// still follows start, with no progress call in between.
					Assert.Throws<WebException>( () => Network.IO.DownloadFile( prefix + "secure", temp["b.zip"], "agent", "wrong", calls ) );
					Assert.False( File.Exists( temp["b.zip"] ) );
					Assert.Equal( new[] { "start", "finish" }, calls.Names );
				}
			}
		}

		[Fact]
		public void FailedDownloadLeavesNoPartialFile()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				string prefix;
				using ( Serve( out prefix, () => true ) )
				{
					Calls calls = null;
					// each failed download gives its connection back, so the next ones still get one
					for ( int i = 0; i < 2; i++ )
					{
						calls = new Calls { Fail = true };
						Assert.Equal( "disk full", Assert.Throws<IOException>( () => Network.IO.DownloadFile( prefix + "file", temp["c.zip"], null, null, calls ) ).Message );
					}
					Assert.False( File.Exists( temp["c.zip"] ) );
					// The calls are start, the progress call that threw, then finish, so finish
					// sits at index 2.
					Assert.Equal( "finish", calls.Names[2] );
					// A third download from the same server still gets through and writes the
					// whole payload.
					Network.IO.DownloadFile( prefix + "file", temp["d.zip"], null, null, new Calls() );
					Assert.Equal( Payload, File.ReadAllBytes( temp["d.zip"] ) );
				}
			}
		}
	}
}
