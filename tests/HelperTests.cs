/*
 * Pins the behaviour of the small helpers: path replacing and splitting, text and date formatting,
 * GUID strings, folder sizes and file handling, readable sizes, powers, byte comparison, and the
 * single position that GenericEnumerator shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BackupAgent.Utils.Collections;
using BackupAgent.Utils.Common;
using BackupAgent.Utils.Generic;
using BackupAgent.Utils.Helpers.IO;
using BackupAgent.Utils.IO;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class HelperTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test runs under the invariant
		/// culture and outputs such as 1.5KB do not depend on the machine.
		/// </summary>
		public HelperTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void PathReplaceKeepsTheCaseOfThePath()
		{
			// The search ignores case while the rest of the path keeps its own. With no
			// replacement every match is removed, and a path without a match comes back unchanged.
			Assert.Equal( @"C:\Backup\Logs", Helper.PathReplace( @"C:\Data\Logs", @"\Data", @"\Backup", true ) );
			Assert.Equal( @"C:\Backup\Logs", Helper.PathReplace( @"C:\Data\Logs", @"\data", @"\Backup" ) );
			Assert.Equal( @"C:\Logs\Old", Helper.PathReplace( @"C:\DATA\Logs\data\Old", @"\data" ) );
			Assert.Equal( @"C:\Data\Logs", Helper.PathReplace( @"C:\Data\Logs", @"\Temp", @"\Backup", true ) );
			Assert.Equal( @"C:\Apps\new", Helper.PathReplace( @"C:\Apps\v1.0 (x86)", "v1.0 (x86)", "new" ) );
			Assert.Equal( @"C:\Apps\v100", Helper.PathReplace( @"C:\Apps\v100", "v1.0" ) );
			Assert.Throws<Exception>( () => Helper.PathReplace( " ", "x" ) );
			Assert.Throws<Exception>( () => Helper.PathReplace( "x", null ) );
		}

		[Fact]
		public void PathPartsAndSplitting()
		{
			// The parent keeps its trailing backslash, a trailing backslash on the input is
			// ignored, and a bare name has an empty parent.
			Assert.Equal( @"C:\a\", Helper.GetParentPath( @"C:\a\b" ) );
			Assert.Equal( @"C:\a\", Helper.GetParentPath( @"C:\a\b\" ) );
			Assert.Equal( "", Helper.GetParentPath( "file" ) );
			Assert.Equal( @"C:\a\", Helper.PathInvalidate( @"C:\a" ) );
			Assert.Equal( @"C:\a\", Helper.PathInvalidate( @"C:\a\" ) );

			// A lone dot splits literally, while a bracketed class acts as a regular expression.
			// Text with no separator gives an empty array.
			Assert.Equal( new[] { "a", "b+c" }, Helper.Split( "a.b+c", "." ) );
			Assert.Equal( new[] { "a", "c" }, Helper.Split( "a1b2c", "[0-9]b[0-9]" ) );
			Assert.Empty( Helper.Split( "abc", "xy" ) );
			Assert.Equal( new[] { "a", "b" }, Helper.Split( "a,,b, ", ",", true ) );
			Assert.Equal( new[] { " ", "" }, Helper.Split( " ,", ",", true ) );

			// The search runs backwards from the given index: from 5 it finds the backslash at 4,
			// and from 3 the one at 2.
			Assert.Equal( 4, Helper.RevIndexOf( @"C:\a\b", @"\", 5 ) );
			Assert.Equal( 2, Helper.RevIndexOf( @"C:\a\b", @"\", 3 ) );
			Assert.Equal( -1, Helper.RevIndexOf( "", @"\", 0 ) );
			Assert.Throws<Exception>( () => Helper.RevIndexOf( "abc", "b", 3 ) );
		}

		[Fact]
		public void SmallTextAndValueHelpers()
		{
			Assert.Equal( "abc", Helper.Truncate( "abcdef", 3 ) );
			Assert.Equal( "ab", Helper.Truncate( "ab", 3 ) );
			// Day first with dashes by default, and month first with slashes when the first flag
			// is set. The second flag adds milliseconds.
			Assert.Equal( "05-03-2024 14:07:09", Helper.GetFormattedDateTime( new DateTime( 2024, 3, 5, 14, 7, 9, 7 ) ) );
			Assert.Equal( "05-03-2024 14:07:09.007", Helper.GetFormattedDateTime( new DateTime( 2024, 3, 5, 14, 7, 9, 7 ), false, true ) );
			Assert.Equal( "03/05/2024 14:07:09.007", Helper.GetFormattedDateTime( new DateTime( 2024, 3, 5, 14, 7, 9, 7 ), true, true ) );
			// Only hours, minutes and seconds appear, so one day, two hours and five seconds reads
			// 02:00:05.
			Assert.Equal( "02:00:05", Helper.GetTimeInterval( new DateTime( 2024, 1, 1 ), new DateTime( 2024, 1, 2, 2, 0, 5 ) ) );
			Assert.Throws<Exception>( () => Helper.GetTimeInterval( new DateTime[1] ) );
			Assert.Equal( 7, Helper.DayOfWeekToInt( DayOfWeek.Sunday ) );
			Assert.Equal( 1, Helper.DayOfWeekToInt( DayOfWeek.Monday ) );
			// Two bytes per character, low byte first: A is 0x0041 and the euro sign is 0x20AC.
			Assert.Equal( new byte[] { 0x41, 0, 0xAC, 0x20 }, Helper.StringToByteArray( "A€" ) );
			Assert.Equal( "yes", Helper.IIf( true, "yes", "no" ) );
			Assert.False( Helper.IsFilled( " \t" ) );
			Assert.False( Helper.IsFilled( null ) );
			Assert.Equal( new[] { "Name" }, Helper.SplitWords( "Name" ) );
			Assert.Empty( Helper.SplitWords( "" ) );
			Assert.Equal( new[] { "my", "Backup" }, Helper.SplitWords( "myBackup" ) );
			// The split-words command runs in a child process with LC_ALL set to C, and its output
			// must be these two words joined by a bar.
			Assert.Equal( "Über|Ärger", ChildProcess.Run( "split-words", locale: "C" )[0] );
		}

		[Fact]
		public void GuidHelpers()
		{
			string guid = Helper.MakeUniqueGuidString();
			// A lower-case GUID in braces. GetGUIDSeparator finds one inside a path, gives null
			// when there is none, and throws FormatException for braces around anything else.
			Assert.Matches( "^{[0-9a-f-]{36}}$", guid );
			Assert.Equal( guid, Helper.GetGUIDSeparator( @"C:\Backups\" + guid + @"\file" ) );
			Assert.Null( Helper.GetGUIDSeparator( @"C:\Backups" ) );
			Assert.Throws<FormatException>( () => Helper.GetGUIDSeparator( "{not a guid}" ) );
		}

		[Fact]
		public void FolderSizeAndFiles()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				FileSystemHelper.CreateDirectory( temp["a/b"] );
				FileSystemHelper.CreateDirectory( null );
				File.WriteAllBytes( temp["one.bin"], new byte[100] );
				File.WriteAllBytes( temp["a/b/two.bin"], new byte[23] );
				// 100 bytes at the top plus 23 two folders down make 123.
				Assert.Equal( 123, Helper.GetFolderSize( temp.Path ) );
				Assert.True( DirectoryHelper.Exists( temp["a"] ) );
				Assert.Equal( temp["a"] + "/", DirectoryHelper.Normalize( temp["a"] ) );

				Persistence.SaveToFile( temp["p.txt"], "first\nsecond" );
				// The line break does not survive the round trip.
				Assert.Equal( "firstsecond", Persistence.LoadFromFile( temp["p.txt"] ) );

				FileSystemHelper.CheckAndDeleteFile( temp["p.txt"] );
				FileSystemHelper.CheckAndDeleteFile( temp["p.txt"] );
				Assert.False( File.Exists( temp["p.txt"] ) );
				FileSystemHelper.DeleteDirectory( temp["a"], true );
				Assert.False( Directory.Exists( temp["a"] ) );
			}
		}

		[Fact]
		public void SizesPowersAndBytes()
		{
			// The unit moves up only past 1024: 1024 stays 1024.0B, while 1536 becomes 1536 / 1024
			// = 1.5KB.
			Assert.Equal( "1024.0B", Format.GetHumanSize( 1024 ) );
			Assert.Equal( "1.5KB", Format.GetHumanSize( 1536 ) );
			Assert.Equal( "1024.0KB", Format.GetHumanSize( 1048576 ) );
			Assert.Equal( "2.5MB", Format.GetHumanSize( 2621440 ) );
			Assert.Equal( "3.0GB", Format.GetHumanSize( 3L * 1073741824 ) );

			Assert.Equal( 243, MathUtils.Power( 3, 5 ) );
			Assert.Equal( 1, MathUtils.Power( 3, 0 ) );
			Assert.Equal( 0, MathUtils.Power( 0, 0 ) );
			Assert.Equal( 1024.0, MathUtils.Power( 2.0, 10 ) );

			Assert.True( GenericValidator.IsBytesEqual( new byte[] { 1, 2 }, new byte[] { 1, 2 } ) );
			Assert.False( GenericValidator.IsBytesEqual( new byte[] { 1, 2 }, new byte[] { 1, 3 } ) );
			Assert.False( GenericValidator.IsBytesEqual( new byte[] { 1 }, new byte[] { 1, 2 } ) );
		}

		/// <summary>
		/// Names is its own enumerable, so every foreach over it shares the one wrapped enumerator.
		/// </summary>
		private class Names : GenericEnumerator
		{
			public Names( IEnumerable names ) : base( names.GetEnumerator() ) {}
		}

		[Fact]
		public void EnumeratorsShareOnePosition()
		{
			Names names = new Names( new List<string> { "a", "b", "c" } );
			List<object> seen = new List<object>();
			foreach ( object name in names )
			{
				seen.Add( name );
				break;
			}
			// The second loop resumes after a, where the first loop stopped.
			foreach ( object name in names )
				seen.Add( name );
			Assert.Equal( new object[] { "a", "b", "c" }, seen );

			// Counting walks that same position, so it finds 0 until Reset. Null and a
			// non-enumerable value count as 0.
			Assert.Equal( 0, EnumerableHelper.GetEnumerableCount( names ) );
			names.Reset();
			Assert.Equal( 3, EnumerableHelper.GetEnumerableCount( names ) );
			Assert.Equal( 0, EnumerableHelper.GetEnumerableCount( null ) );
			Assert.Equal( 0, EnumerableHelper.GetEnumerableCount( 5 ) );
		}
	}
}
