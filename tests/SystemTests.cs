/*
 * Exercises Win32's OS version, privilege, shutdown and shell calls, plus BackupAgentStream,
 * Languages and the special-folder getters. The OS version the calls report is set through
 * WIN32STUB_OSVERSION, either in this process or for a run of Program through ChildProcess.Run.
 * Run takes an optional version string as its second argument, and the tests read element 0 or 1
 * of what it returns. Calls that shut down, beep or open the shell run only in that second
 * process.
 */
using System;
using System.IO;
using BackupAgent.Utils.IO;
using BackupAgent.Utils.System;
using BackupAgent.WebService.BAService;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// Jobs that reach the Windows DLLs go through the stand-in in stubs/win32.
	/// </summary>
	public class SystemTests
	{
		private const string Windows7 = "6.1.7601 1 0x0100 1 0 Service Pack 1";
		private const string Server2003R2 = "5.2.3790 3 0x0002 0 1 Service Pack 2";

		[Fact]
		public void OsVersionFromTheSystem()
		{
			// The joined line has one field per Win32 call in Program: version enum, short name,
			// detailed version, full name and whether shutdown is allowed. The server line ends in
			// False where the other ends in True.
			Assert.Equal( "Win7|Windows 7|Seven|Microsoft Windows 7 Ultimate Edition, 64-bit Service Pack 1 (build 7601)|True", ChildProcess.Run( "os", Windows7 )[0] );
			Assert.Equal( "Win2003|Windows 2003|Server2003R2|Microsoft Windows Server 2003 R2, Enterprise x64 Edition Service Pack 2 (build 3790)|False", ChildProcess.Run( "os", Server2003R2 )[0] );
			// Without a version string, the lookups fall back to UnknownNT, Windows NT and
			// Unknown, and the full name is empty.
			Assert.Equal( "UnknownNT|Windows NT|Unknown||True", ChildProcess.Run( "os" )[0] );
		}

		[Fact]
		public void VersionDetails()
		{
			try
			{
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "5.2.3790 1 0 0 0" );
				// Each set-and-check pair pins one case of the mapping to OSVersion. This line and
				// the next share the same leading numbers but give WinXP and Win2003, so the later
				// fields, not the numbers alone, decide between them.
				Assert.Equal( OSVersion.WinXP, Win32.GetOSVersion() );
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "5.2.3790 3 0x2000 0 0" );
				Assert.Equal( OSVersion.Win2003, Win32.GetOSVersion() );
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "6.0.6002 3 0 8 0" );
				Assert.Equal( OSVersion.Win2008, Win32.GetOSVersion() );
				// CanShutDownComputer reads the same setting, so it is checked while this version
				// is in effect.
				Assert.False( Win32.CanShutDownComputer );
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "5.1.2600 1 0x0200 0 0" );
				Assert.Equal( "Windows XP", Win32.GetOsName() );
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "5.0.2195 3 0x0080 0 0" );
				Assert.Equal( OSVersion.Win2000, Win32.GetOSVersion() );
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "6.2.9200 1 0 4 0" );
				Assert.Equal( OSVersion.Win8, Win32.GetOSVersion() );
			}
			finally
			{
				// The variable is process-wide, so it is cleared in finally; otherwise later
				// lookups would see the last value set here.
				Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", null );
			}

			Assert.Equal( IntPtr.Size == 8, Win32.IsWin64 );
			Assert.False( Win32.IsWinNTFamily() );
			string domain = File.ReadAllText( "/proc/sys/kernel/domainname" ).Trim();
			// IsInDomain is compared with the kernel's domain name, where an empty value or (none)
			// counts as no domain.
			Assert.Equal( domain != "" && domain != "(none)", Win32.IsInDomain() );
		}

		[Fact]
		public void PrivilegesAreSetOnlyForKnownNames()
		{
			// SetPrivilege returns false for a name it does not know. SetPrivileges pairs names
			// with flags by index and fails as a whole when any name is unknown, even if another
			// name is valid.
			Assert.True( Win32.SetPrivilege( SystemPriviliges.SHUTDOWN_PRIVILEGE, true ) );
			Assert.False( Win32.SetPrivilege( "SeNoSuchPrivilege", true ) );
			Assert.True( Win32.SetPrivileges( new[] { SystemPriviliges.SHUTDOWN_PRIVILEGE }, new[] { false } ) );
			Assert.False( Win32.SetPrivileges( new[] { "SeNoSuchPrivilege", SystemPriviliges.SHUTDOWN_PRIVILEGE }, new[] { true, true } ) );
		}

		[Fact]
		public void ShutdownAsksWindowsWithItsFlags()
		{
			// The child calls ShutdownSystem twice, once with a bool and once with REBOOT. Each
			// call leaves one ExitWindowsEx line, and both flag values are pinned exactly.
			Assert.Equal( "ExitWindowsEx: flags 0x0d\nExitWindowsEx: flags 0x02", ChildProcess.Run( "shutdown" )[1] );
		}

		[Fact]
		public void BeepAndPropertiesGoToTheShell()
		{
			// A path with a non-ASCII letter checks that the text reaches the properties call
			// unchanged.
			Assert.Equal( "Beep: 440 Hz, 50 ms\nSHObjectProperties: /data/Zürich", ChildProcess.Run( "shell /data/Zürich" )[1] );
		}

		[Fact]
		public void BackupStreamRestoresAndReadsBackAFile()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				// Restore mode creates and writes the file, and Backup mode reads it; each stream
				// is disposed before the next one opens the same path.
				using ( BackupAgentStream restore = new BackupAgentStream( temp["data.bin"], BackupAgentStream.StreamModes.Restore ) )
					restore.NETFileStream.Write( new byte[] { 1, 2, 3 }, 0, 3 );

				using ( BackupAgentStream backup = new BackupAgentStream( temp["data.bin"], BackupAgentStream.StreamModes.Backup ) )
				{
					byte[] read = new byte[10];
					Assert.Equal( 3, backup.NETFileStream.Read( read, 0, 10 ) );
					Assert.Equal( new byte[] { 1, 2, 3 }, new ArraySegment<byte>( read, 0, 3 ) );
				}

				// Opening a missing file for backup throws Win32Exception with a Failed to open
				// file message.
				Assert.Contains( "Failed to open file", Assert.Throws<global::System.ComponentModel.Win32Exception>( () => new BackupAgentStream( temp["missing.bin"], BackupAgentStream.StreamModes.Backup ) ).Message );
			}
		}

		[Fact]
		public void LanguagesMapToCulturesAndClientTypes()
		{
			// Codes are matched case-sensitively: UK gives en-GB, while lowercase uk gives en-US.
			Assert.Equal( "en-GB", Languages.GetCultureInfo( "UK" ) );
			Assert.Equal( "da-DK", Languages.GetCultureInfo( "DK" ) );
			Assert.Equal( "en-US", Languages.GetCultureInfo( "uk" ) );
			Assert.Equal( ClientLanguageType.PortugueseBR, Languages.GetClientLanguageType( "PTBR" ) );
			// PL and the unknown XX both give English.
			Assert.Equal( ClientLanguageType.English, Languages.GetClientLanguageType( "PL" ) );
			Assert.Equal( ClientLanguageType.English, Languages.GetClientLanguageType( "XX" ) );
		}

		[Fact]
		public void SpecialFolders()
		{
			// Each getter must agree with the special folder of the same kind; GetMyFavorites is
			// only compared with GetFavorites.
			Assert.Equal( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), Win32.GetMyDocuments() );
			Assert.Equal( Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory ), Win32.GetDesktop() );
			Assert.Equal( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), Win32.GetApplicationData() );
			Assert.Equal( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), Win32.GetLocalApplicationData() );
			Assert.Equal( Environment.GetFolderPath( Environment.SpecialFolder.Cookies ), Win32.GetCookies() );
			Assert.Equal( Win32.GetFavorites(), Win32.GetMyFavorites() );
		}
	}
}
