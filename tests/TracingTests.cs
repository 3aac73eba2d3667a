/*
 * Checks the Tracing singleton against real files. Each test's constructor points the
 * settings-path registry value at a fresh temporary folder, so trace output lands in its Tracing
 * subfolder, and Dispose stops tracing and undoes both. The singleton and the static useTracing
 * switch are shared by every test, so Dispose, not each test, returns them to off. Each test
 * starts a mode, traces, stops and then reads the files back.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BackupAgent.Utils.Common;
using BackupAgent.Utils.Text;
using Microsoft.Win32;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// Points HKLM\SOFTWARE\OnlineBackupClient\SettingsPath at a temporary folder, as an installer
	/// would, for the time of each test.
	/// </summary>
	public class TracingTests : IDisposable
	{
		private readonly TempFolder settings = new TempFolder();
		private readonly string mainFile;

		public TracingTests()
		{
			// Writing under HKLM needs rights to that hive, so these tests need an elevated
			// process.
			using ( RegistryKey key = Registry.LocalMachine.CreateSubKey( @"SOFTWARE\" + StringConstants.RegistryKeyAppname ) )
				key.SetValue( StringConstants.RegistryValueSettingsPath, settings.Path );
			// Only the path is built here; the Tracing folder is not created, so its absence later
			// shows that nothing was traced.
			mainFile = Path.Combine( settings.Path, "Tracing", "Tracing.txt" );
			Tracing.useTracing = true;
		}

		public void Dispose()
		{
			// Stop runs before the temporary folder is disposed, so tracing has ended before its
			// files are removed.
			Tracing.Instance.Stop();
			Tracing.useTracing = false;
			using ( RegistryKey key = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\" + StringConstants.RegistryKeyAppname, true ) )
				key.DeleteValue( StringConstants.RegistryValueSettingsPath );
			settings.Dispose();
		}

		[Fact]
		public void OneFileModeWritesEverythingIntoTheSharedFile()
		{
			Tracing.Instance.Start( TraceModes.OneFile );
			Tracing.Instance.StartTrace( this );
			Tracing.Instance.TraceMessage( "backup started" );
			// An empty message is expected to appear as "None" in the file.
			Tracing.Instance.TraceMessage( this, "" );
			// Without an object this still goes to the shared file, adding a "Stack Trace: " line
			// and frames that name this test method.
			Tracing.Instance.TraceStack( "copying" );
			Tracing.Instance.Stop();

			string[] lines = File.ReadAllLines( mainFile );
			Assert.StartsWith( "START ", lines[0] );
			Assert.Contains( lines, l => l.EndsWith( ", TraceMessage: backup started" ) );
			Assert.Contains( lines, l => l.EndsWith( ", TraceMessage: None" ) );
			Assert.Contains( lines, l => l.EndsWith( ", TraceMessage: copying" ) );
			Assert.Contains( "Stack Trace: ", lines );
			Assert.Contains( lines, l => l.Contains( nameof( OneFileModeWritesEverythingIntoTheSharedFile ) ) );
			// The file must end with a STOP line followed by a line of 100 asterisks.
			Assert.StartsWith( "STOP ", lines[lines.Length - 2] );
			Assert.Equal( new string( '*', 100 ), lines[lines.Length - 1] );
			Assert.Single( Directory.GetFiles( Path.GetDirectoryName( mainFile ) ) );
		}

		[Fact]
		public void FilePerObjectModeWritesOnlyForObjectsThatStartedATrace()
		{
			object other = new object();
			Tracing.Instance.Start( TraceModes.FilePerObject );
			Tracing.Instance.StartTrace( this );
			Tracing.Instance.TraceMessage( this, "mine" );
			Tracing.Instance.TraceStack( this, "here" );
			// other never called StartTrace, so its message must appear in no file.
			Tracing.Instance.TraceMessage( other, "not traced" );
			Tracing.Instance.Stop();

			// The per-object file name is built from the type name and the hash code of the object
			// that started the trace.
			string own = Path.Combine( settings.Path, "Tracing", "Trace_TracingTests_" + GetHashCode() + ".txt" );
			string text = File.ReadAllText( own );
			Assert.Contains( ", TraceMessage: mine", text );
			Assert.Contains( ", TraceMessage: here", text );
			Assert.Contains( "STOP ", text );
			Assert.DoesNotContain( "not traced", File.ReadAllText( mainFile ) );
			// Expects only the shared file plus this object's own file, and none for other.
			Assert.Equal( 2, Directory.GetFiles( Path.GetDirectoryName( mainFile ) ).Length );
		}

		[Fact]
		public void NothingIsWrittenWhileTracingIsOffOrDisabled()
		{
			// With the switch off, Start and TraceMessage must not even create the Tracing folder.
			Tracing.useTracing = false;
			Tracing.Instance.Start( TraceModes.OneFile );
			Tracing.Instance.TraceMessage( "off" );
			Assert.False( Directory.Exists( Path.GetDirectoryName( mainFile ) ) );

			Tracing.useTracing = true;
			Tracing.Instance.Start( TraceModes.Disabled );
			Tracing.Instance.StartTrace( this );
			Tracing.Instance.TraceMessage( this, "disabled" );
			Tracing.Instance.TraceStack();
			Assert.False( Directory.Exists( Path.GetDirectoryName( mainFile ) ) );
		}

		[Fact]
		public void FullFileDropsItsOldestLines()
		{
			Directory.CreateDirectory( Path.GetDirectoryName( mainFile ) );
			StringBuilder old = new StringBuilder();
			// 41943 lines of 100 bytes each (99 characters plus a newline) make 4,194,300 bytes, 4
			// bytes under the 4,194,304 limit checked below, so the next message overflows it.
			for ( int i = 0; i < 41943; i++ )
				old.Append( ( "old line " + i ).PadRight( 99, '.' ) ).Append( '\n' );
			File.WriteAllText( mainFile, old.ToString() );

			Tracing.Instance.Start( TraceModes.OneFile );
			Tracing.Instance.TraceMessage( "newest" );

			string[] lines = File.ReadAllLines( mainFile );
			Assert.StartsWith( "old line 1.", lines[0] );
			// The new message sits on the second-last line, and the file stays within the limit.
			Assert.EndsWith( ", TraceMessage: newest", lines[lines.Length - 2] );
			Assert.True( new FileInfo( mainFile ).Length <= 4194304 );
			Assert.Single( Directory.GetFiles( Path.GetDirectoryName( mainFile ) ) );
		}
	}
}
