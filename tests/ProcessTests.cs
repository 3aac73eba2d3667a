/*
 * Runs real shell commands through CustomProcess and the Win32 launch helpers and checks exit
 * codes, captured output and files the commands create. Run and Navigate are checked only through
 * a file that appears later, so those checks poll with Wait.Until instead of asserting at once.
 */
using System.IO;
using BackupAgent.Utils.System;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class ProcessTests
	{
		[Fact]
		public void CustomProcessGivesOutputAndResultCode()
		{
			CustomProcess process = new CustomProcess( "/bin/sh", "-c \"echo checked; exit 2\"", false );
			// A shell exit status of 2 comes back as ResultCode.RuntimeError, and Output holds
			// what the command printed, including its newline.
			Assert.Equal( ResultCode.RuntimeError, process.Execute() );
			Assert.Equal( "checked\n", process.Output );

			Assert.Equal( ResultCode.Success, new CustomProcess( "/bin/sh", "-c true", true ).Execute() );
		}

		[Fact]
		public void RunAndNavigateStartTheFile()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				Win32.Run( "/bin/sh", "-c \"echo run > '" + temp["run.txt"] + "'\"" );
				Assert.True( Wait.Until( () => File.Exists( temp["run.txt"] ) ) );

				File.WriteAllText( temp["open.sh"], "#!/bin/sh\necho navigated > \"" + temp["navigated.txt"] + "\"\n" );
				// Navigate is handed the script itself, so the script needs its execute bit first;
				// the result of the chmod call is not checked.
				new CustomProcess( "/bin/chmod", "+x \"" + temp["open.sh"] + "\"", false ).Execute();
				Win32.Navigate( temp["open.sh"] );
				Assert.True( Wait.Until( () => File.Exists( temp["navigated.txt"] ) ) );
			}
		}
	}
}
