/*
 * Drives the Win32 start-up and mail-client lookups against the runtime's real registry and checks
 * their effects by reading the keys back. All tests share that registry. xUnit disposes each
 * test's fresh instance after the test, so Dispose deletes every tree the tests create. It also
 * clears WIN32STUB_OSVERSION, which some tests set to change the OS version the lookups see.
 * DeleteSubKeyTree with false does not throw when a tree is already gone.
 */
using System;
using BackupAgent.Utils.System;
using Microsoft.Win32;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// Mono's registry (HKLM lives under /etc/mono/registry; the tests run as root). Every key a
	/// test writes is deleted again.
	/// </summary>
	public class RegistryTests : IDisposable
	{
		private const string Agent = "/opt/backup/BackupAgentTest.exe";

		public void Dispose()
		{
			Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", null );
			Registry.LocalMachine.DeleteSubKeyTree( @"software\Clients\Mail", false );
			Registry.CurrentUser.DeleteSubKeyTree( "Identities", false );
			Registry.CurrentUser.DeleteSubKeyTree( @"Software\Microsoft\Internet Account Manager", false );
			Registry.CurrentUser.DeleteSubKeyTree( @"Software\Microsoft\IAM", false );
			Registry.CurrentUser.DeleteSubKeyTree( @"Software\Microsoft\Windows Mail", false );
			Registry.ClassesRoot.DeleteSubKeyTree( "mailto", false );
		}

		/// <summary>The value that Windows starts: a command line under Run or RunOnce.</summary>
		private static object StartUpValue( RegistryKey root, bool runOnce )
		{
			// The key is opened read-only, and null comes back both when the Run or RunOnce key is
			// absent and when the value is missing, so Assert.Null covers both cases.
			using ( RegistryKey key = root.OpenSubKey( @"Software\Microsoft\Windows\CurrentVersion\" + ( runOnce ? "RunOnce" : "Run" ) ) )
				return key == null ? null : key.GetValue( "BackupAgentTest" );
		}

		[Fact]
		public void ApplicationIsAddedToAndRemovedFromStartUp()
		{
			// Only the path is given, yet the value lands under BackupAgentTest, the file name of
			// Agent without its extension; with false it goes under Run and not RunOnce.
			Win32.AddApplicationToStartUp( Agent, false );
			Assert.Equal( Agent, StartUpValue( Registry.LocalMachine, false ) );
			Assert.Null( StartUpValue( Registry.LocalMachine, true ) );

			Win32.RemoveApplicationPathFromStartUp( Agent, false );
			Assert.Null( StartUpValue( Registry.LocalMachine, false ) );
		}

		[Fact]
		public void RunOnceAndTheCurrentUsersKey()
		{
			// This overload takes the value name and the command line separately, so arguments
			// such as /update stay in the stored value.
			Win32.AddApplicationToStartUp( "BackupAgentTest", Agent + " /update", true );
			Assert.Equal( Agent + " /update", StartUpValue( Registry.LocalMachine, true ) );
			// A second value under the current user's RunOnce key checks that removal clears both
			// roots, not only the machine key.
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( Win32.RegistryConstants.runOncePath ) )
				key.SetValue( "BackupAgentTest", Agent );

			Win32.RemoveApplicationFromStartUp( "BackupAgentTest", true );
			Assert.Null( StartUpValue( Registry.LocalMachine, true ) );
			Assert.Null( StartUpValue( Registry.CurrentUser, true ) );
			// A second removal, with nothing left to remove, must not throw.
			Win32.RemoveApplicationFromStartUp( "BackupAgentTest", true );
		}

		[Fact]
		public void MailClientsAreFoundInTheRegistry()
		{
			// Pins the OS version the lookups see. With no mail keys yet, every lookup reports
			// absent, and the folder lookup gives an empty string rather than null.
			Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "5.1.2600 1 0 0 0" );
			Assert.False( Win32.MSOutlookExist() );
			Assert.Equal( "", Win32.GetMSOutlookExpressFolder() );
			Assert.False( Win32.MSOutlookExpressExist() );
			Assert.False( Win32.MSOutlookExpressIsDefault() );

			// Together the four keys below make the three existence and default lookups report
			// true.
			Registry.LocalMachine.CreateSubKey( @"software\Clients\Mail\Outlook Express" ).Close();
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"Software\Microsoft\Internet Account Manager" ) )
				key.SetValue( "Account Name", "home" );
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"Identities\{0001}\Software\Microsoft\Outlook Express\5.0" ) )
				key.SetValue( "Store Root", @"C:\Mail\Store" );
			using ( RegistryKey key = Registry.ClassesRoot.CreateSubKey( Win32.RegistryConstants.strMailTo ) )
				key.SetValue( "", @"""C:\Program Files\Outlook Express\msimn.exe"" /mailurl:%1" );

			Assert.True( Win32.MSOutlookExist() );
			// This folder is not read from the registry. It is the local application data path
			// joined with a backslash suffix, so the expected value is built the same way.
			Assert.Equal( Win32.GetLocalApplicationData() + @"\Microsoft\Outlook", Win32.GetMSOutlookFolder() );
			Assert.Equal( @"C:\Mail\Store", Win32.GetMSOutlookExpressFolder() );
			Assert.True( Win32.MSOutlookExpressExist() );
			Assert.True( Win32.MSOutlookExpressIsDefault() );
			// The lookups for the other client stay empty and false, since none of its keys exist
			// in this test.
			Assert.Equal( "", Win32.GetMSWindowsMailFolder() );
			Assert.False( Win32.MSWindowsMailExist() );
		}

		[Fact]
		public void WindowsMailIsLookedUpOnVista()
		{
			Registry.LocalMachine.CreateSubKey( @"software\Clients\Mail\Windows Mail" ).Close();
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"Software\Microsoft\IAM" ) )
				key.SetValue( "Default Mail Account", "work" );
			using ( RegistryKey key = Registry.CurrentUser.CreateSubKey( @"Software\Microsoft\Windows Mail" ) )
				key.SetValue( "Store Root", @"C:\Users\me\Mail" );
			using ( RegistryKey key = Registry.ClassesRoot.CreateSubKey( Win32.RegistryConstants.strMailTo ) )
				key.SetValue( "", @"""C:\Program Files\Windows Mail\WinMail.exe"" /mailurl:%1" );

			// Every key is written, but no OS version has been set in this test, and the lookups
			// still report absent. So the OS version decides whether these keys are read at all.
			Assert.False( Win32.MSWindowsMailExist() );
			Assert.Equal( "", Win32.GetMSWindowsMailFolder() );

			// With this version the same keys are found. The default check is also true with the
			// other program in mailto, while the first client's folder is empty because this test
			// writes no identity keys.
			Environment.SetEnvironmentVariable( "WIN32STUB_OSVERSION", "6.0.6000 1 0 1 0" );
			Assert.True( Win32.MSWindowsMailExist() );
			Assert.Equal( @"C:\Users\me\Mail", Win32.GetMSWindowsMailFolder() );
			Assert.True( Win32.MSOutlookExpressIsDefault() );
			Assert.Equal( "", Win32.GetMSOutlookExpressFolder() );
		}
	}
}
