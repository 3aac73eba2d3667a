/*
 * Round-trips filter lists through IOHelper's XML save and load. FilePathProvider.Init sets the
 * folder that the settings file paths are combined with. Each test works inside its own
 * TempFolder, which is deleted with its content at the end.
 */
using System;
using System.IO;
using BackupAgent.Utils.Exceptions;
using BackupAgent.Utils.IO;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class SettingsFileTests
	{
		[Fact]
		public void FiltersSavedToTheSettingsFolderLoadBack()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				// Init stores a root, and each path property is that root combined with the
				// matching FileNamesConstants name, as the two asserts check.
				FilePathProvider.Init( temp["settings"] );
				Assert.Equal( Path.Combine( temp["settings"], FileNamesConstants.DefaultFiltersFilePath ), FilePathProvider.DefaultFiltersFilePath );
				Assert.Equal( Path.Combine( temp["settings"], FileNamesConstants.BackupProfilesFileName ), FilePathProvider.BackupProfilesFilePath );

				FilterItems filters = new FilterItems { new FilterItem { Type = FilterItemType.PathPattern, Content = @"C:\Temp\*" } };
				IOHelper.SaveSerialized( filters, FilePathProvider.DefaultFiltersFilePath );

				string xml = File.ReadAllText( FilePathProvider.DefaultFiltersFilePath );
				// The saved XML carries no namespace declarations and writes Type as an attribute
				// holding the enum member's name.
				Assert.DoesNotContain( "xmlns", xml );
				Assert.Contains( "<FilterItem Type=\"PathPattern\">", xml );

				FilterItems loaded = IOHelper.LoadSerialized<FilterItems>( FilePathProvider.DefaultFiltersFilePath );
				Assert.Equal( FilterItemType.PathPattern, loaded[0].Type );
				Assert.Equal( @"C:\Temp\*", loaded[0].Content );
			}
		}

		[Fact]
		public void MissingFileGivesNullAndBrokenFileGivesExchangeVersionException()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				// A missing file gives null rather than an exception, so callers have to check for
				// null.
				Assert.Null( IOHelper.LoadSerialized<FilterItems>( temp["missing.xml"] ) );

				File.WriteAllText( temp["broken.xml"], "<FilterItems><FilterItem Type=\"Nothing\">" );
				// Unfinished XML with an unknown enum name surfaces as ExchangeVersionException
				// rather than as an exception of the serializer.
				Assert.Throws<ExchangeVersionException>( () => IOHelper.LoadSerialized<FilterItems>( temp["broken.xml"] ) );
			}
		}

		[Fact]
		public void SaveErrorsArePassedOnAndBareNamesAndFilesInUseWork()
		{
			using ( TempFolder temp = new TempFolder() )
			{
				FilterItems filters = new FilterItems { new FilterItem { Type = FilterItemType.FilenamePattern, Content = "*.tmp" } };
				File.WriteAllText( temp["file"], "" );
				// The target's parent is an ordinary file, so the save cannot succeed; the failure
				// reaches the caller as some kind of IOException.
				Assert.ThrowsAny<IOException>( () => IOHelper.SaveSerialized( filters, Path.Combine( temp["file"], "filters.xml" ) ) );

				string current = Environment.CurrentDirectory;
				// A bare file name resolves against the current directory. That setting is
				// process-wide, so finally puts it back even if the save throws.
				Environment.CurrentDirectory = temp.Path;
				try
				{
					IOHelper.SaveSerialized( filters, "filters.xml" );
				}
				finally
				{
					Environment.CurrentDirectory = current;
				}
				// Holding the file open with read sharing checks that loading needs only read
				// access, not exclusive access.
				using ( new FileStream( temp["filters.xml"], FileMode.Open, FileAccess.Read, FileShare.Read ) )
					Assert.Equal( "*.tmp", IOHelper.LoadSerialized<FilterItems>( temp["filters.xml"] )[0].Content );
			}
		}
	}
}
