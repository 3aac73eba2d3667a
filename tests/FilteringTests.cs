/*
 * Checks Filtering's wildcard matching: how a FilterItems list keeps or drops a file under each
 * DataFilterType, which part of a path each item type looks at, and how the two pattern methods
 * anchor their patterns.
 */
using BackupAgent.Utils.IO;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class FilteringTests
	{
		private static FilterItem Item( FilterItemType type, string content )
		{
			return new FilterItem { Type = type, Content = content };
		}

		[Fact]
		public void MatchFilterKeepsOrDropsFilesThatMatchAnItem()
		{
			// One item holds two patterns split by a bar, and matching ignores case, so old.BAK
			// falls under *.bak.
			FilterItems filters = new FilterItems { Item( FilterItemType.FilenamePattern, "*.tmp|*.bak" ), Item( FilterItemType.PathPattern, @"C:\Cache\*" ) };

			// ExceptFiles gives false for a file that any item matches and true otherwise, and
			// OnlyFiles gives the reverse. AllFiles gives true even for a match.
			Assert.False( Filtering.MatchFilter( DataFilterType.ExceptFiles, filters, @"C:\Data\old.BAK" ) );
			Assert.False( Filtering.MatchFilter( DataFilterType.ExceptFiles, filters, @"C:\Cache\page.html" ) );
			Assert.True( Filtering.MatchFilter( DataFilterType.ExceptFiles, filters, @"C:\Data\report.doc" ) );
			Assert.True( Filtering.MatchFilter( DataFilterType.OnlyFiles, filters, @"C:\Data\x.tmp" ) );
			Assert.False( Filtering.MatchFilter( DataFilterType.OnlyFiles, filters, @"C:\Data\report.doc" ) );
			Assert.True( Filtering.MatchFilter( DataFilterType.AllFiles, filters, @"C:\Data\x.tmp" ) );
		}

		[Fact]
		public void FilenamePatternsSeeOnlyTheNameAfterEitherSeparator()
		{
			FilterItems filters = new FilterItems { Item( FilterItemType.FilenamePattern, "c.*" ) };

			// Only the text after the last slash or backslash is matched, so c.dir\file.txt is
			// tested as file.txt.
			Assert.True( Filtering.MatchAnyPattern( filters, @"a/b\c.txt" ) );
			Assert.True( Filtering.MatchAnyPattern( filters, @"a\b/c.txt" ) );
			Assert.False( Filtering.MatchAnyPattern( filters, @"c.dir\file.txt" ) );
			Assert.False( Filtering.MatchAnyPattern( new FilterItems(), "c.txt" ) );
		}

		[Fact]
		public void FolderItemsNeverMatchFiles()
		{
			Assert.False( Filtering.MatchPattern( "*", FilterItemType.Folder, "a.txt" ) );
			Assert.True( Filtering.MatchPattern( "*", FilterItemType.PathPattern, "a.txt" ) );
		}

		[Fact]
		public void MatchPatternFullyIsAnchoredAndMatchPatternIsNot()
		{
			// MatchPatternFully must match the whole name, case aside. A ? stands for one
			// character, and + and parentheses count literally. MatchPattern instead finds the
			// pattern anywhere, with its parts in order.
			Assert.True( Filtering.MatchPatternFully( "*.txt", "A.TXT" ) );
			Assert.False( Filtering.MatchPatternFully( "*.txt", "a.txt.bak" ) );
			Assert.True( Filtering.MatchPatternFully( "file?.log", "file7.log" ) );
			Assert.False( Filtering.MatchPatternFully( "file?.log", "file10.log" ) );
			Assert.True( Filtering.MatchPatternFully( "a+b(1).txt", "a+b(1).txt" ) );
			Assert.True( Filtering.MatchPattern( "a*b", "xxaZZbyy" ) );
			Assert.False( Filtering.MatchPattern( "a*b", "xxbyya" ) );
		}

		[Fact]
		public void MatchFolderPattern()
		{
			FilterItems folders = new FilterItems { Item( FilterItemType.Folder, "/Data/Logs" ) };
			// A Folder item matches the same folder in any case and with a trailing separator, but
			// not a folder below it.
			Assert.True( Filtering.MatchFolderPattern( folders, "/data/logs/" ) );
			Assert.False( Filtering.MatchFolderPattern( folders, "/data/logs/old" ) );

			FilterItems paths = new FilterItems { Item( FilterItemType.PathPattern, @"\temp\" ) };
			// A PathPattern framed by backslashes matches a folder of that name inside a path or
			// at its end, but not a longer name that starts with it.
			Assert.True( Filtering.MatchFolderPattern( paths, @"C:\Users\TEMP" ) );
			Assert.True( Filtering.MatchFolderPattern( paths, @"C:\temp\sub" ) );
			Assert.False( Filtering.MatchFolderPattern( paths, @"C:\temporary" ) );
		}
	}
}
