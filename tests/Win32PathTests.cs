/*
 * Checks the Win32 helpers: path comparison and mapping on forward-slash strings, folder and file
 * helpers on a real temporary directory, and the reversible encoding of names for the file system.
 */
using System.IO;
using BackupAgent.Utils.System;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class Win32PathTests
	{
		[Fact]
		public void PathsAreComparedWithoutCaseOrOneTrailingSeparator()
		{
			// Case and one trailing separator are ignored, but a doubled separator is not; null
			// matches only null.
			Assert.True( Win32.IsSamePath( "/Data/Logs/", "/data/logs" ) );
			Assert.False( Win32.IsSamePath( "/data/logs//", "/data/logs" ) );
			Assert.False( Win32.IsSamePath( null, "" ) );
			Assert.True( Win32.IsSamePath( null, null ) );

			Assert.True( Win32.IsSubPath( "/data/logs/2026/x.txt", "/Data/Logs/" ) );
			// A prefix counts only at a separator boundary, and an empty parent contains nothing.
			Assert.False( Win32.IsSubPath( "/data/logsold", "/data/logs" ) );
			Assert.False( Win32.IsSubPath( "/data", "" ) );

			Assert.True( Win32.IsNetworkPath( "//server/share" ) );
			Assert.False( Win32.IsNetworkPath( "/folder" ) );
			// An empty path counts as relative.
			Assert.True( Win32.IsPathRelative( "" ) );
			Assert.True( Win32.IsPathRelative( "logs/today" ) );
			Assert.False( Win32.IsPathRelative( "//server/share" ) );

			Assert.Equal( "/data/logs", Win32.MapPath( "/data", "logs" ) );
			// A rooted part restarts the result, so "/other" drops the parts before it.
			Assert.Equal( "/other/x", Win32.MapPath( new[] { "/data", "logs", "/other", "x" } ) );
		}

		[Fact]
		public void FoldersAndFiles()
		{
			string temp = Win32.CreateTempDirectory();
			try
			{
				Assert.True( Directory.Exists( temp ) );
				Assert.StartsWith( Path.GetTempPath(), temp );

				Assert.True( Win32.ForceDirectories( Path.Combine( temp, "a/b/c" ) ) );
				File.WriteAllText( Path.Combine( temp, "a/one.txt" ), "" );
				File.WriteAllText( Path.Combine( temp, "a/b/c/two.txt" ), "" );
				// The default count is recursive; without recursion it is 0 because the temp root
				// holds no files itself.
				Assert.Equal( 2, Win32.GetFilesCount( temp ) );
				Assert.Equal( 0, Win32.GetFilesCount( temp, false ) );

				string file = Path.Combine( temp, "new/settings.txt" );
				// The missing "new" folder is created by the save, but a second save over the
				// existing file throws.
				Win32.SaveStringToFile( file, "profile=home" );
				Assert.Equal( "profile=home", Win32.LoadStringFromFile( file ) );
				Assert.Throws<IOException>( () => Win32.SaveStringToFile( file, "again" ) );
				// A missing file loads as an empty string rather than throwing.
				Assert.Equal( "", Win32.LoadStringFromFile( Path.Combine( temp, "missing.txt" ) ) );
			}
			finally
			{
				Directory.Delete( temp, true );
			}
		}

		[Fact]
		public void NamesAreEncodedForTheFileSystemAndBack()
		{
			// Literal brackets are encoded too, so the trailing "[NL]" text decodes back to text
			// and not to a newline.
			string name = "a[b]c\n\r\v\\/:*?\"<>|[NL]";
			string encoded = Win32.EncodeStringToFS( name );
			Assert.Equal( "a[LB]b[RB]c[NL][CR][VT][BS][FS][CO][MS][QM][DQ][ST][GT][PP][LB]NL[RB]", encoded );
			Assert.Equal( name, Win32.DecodeStringFromFS( encoded ) );
		}
	}
}
