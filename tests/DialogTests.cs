/*
 * Drives MessageDialogs and the two Win32 pickers through Answer. Answer presses a button on the
 * modal box from a second thread and keeps the box's caption and text, so each test can check the
 * caption, the text and the value that comes back.
 */
using System.Windows.Forms;
using BackupAgent.Utils.System;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class DialogTests
	{
		[Fact]
		public void MessageBoxesShowTheirTextUnderTheirCaption()
		{
			Answer info = Answer.With( DialogResult.OK, () => MessageDialogs.ShowInformationMessage( "Backup finished" ) );
			Assert.Equal( "Information", info.Caption );
			Assert.Equal( "Backup finished", info.Message );

			bool yes;
			// With true, the query box takes CustomLogo as its caption, and a Yes answer makes
			// QueryMessage return true.
			Answer query = Answer.With( DialogResult.Yes, () => MessageDialogs.QueryMessage( "Delete the profile?", true ), out yes );
			Assert.True( yes );
			Assert.Equal( MessageDialogs.CustomLogo, query.Caption );
			Assert.Equal( "Delete the profile?", query.Message );
		}

		[Fact]
		public void CaptionsOfTheOtherBoxes()
		{
			bool yes;
			// Without the flag, the query shows Confirmation and a No answer gives false.
			Assert.Equal( "Confirmation", Answer.With( DialogResult.No, () => MessageDialogs.QueryMessage( "Stop?", false ), out yes ).Caption );
			Assert.False( yes );
			Assert.Equal( "Error", Answer.With( DialogResult.OK, () => MessageDialogs.ShowErrorMessage( "Failed" ) ).Caption );
			// A second string given to ShowErrorMessage becomes the caption, and true puts
			// CustomLogo in its place.
			Assert.Equal( "Disk", Answer.With( DialogResult.OK, () => MessageDialogs.ShowErrorMessage( "Failed", "Disk" ) ).Caption );
			Assert.Equal( MessageDialogs.CustomLogo, Answer.With( DialogResult.OK, () => MessageDialogs.ShowErrorMessage( "Failed", true ) ).Caption );
			Assert.Equal( "Information", Answer.With( DialogResult.OK, () => MessageDialogs.ShowInformationMessage( "Done", false ) ).Caption );
			Assert.Equal( MessageDialogs.CustomLogo, Answer.With( DialogResult.OK, () => MessageDialogs.ShowWarningMessage( "Low space" ) ).Caption );
		}

		[Fact]
		public void PickersGiveTheStartFolderOrNothingWhenCancelled()
		{
			string folder;
			// A cancelled folder picker returns the folder it started in, and its box comes from
			// the assembly that holds FolderBrowserDialog.
			Answer answer = Answer.With( DialogResult.Cancel, () => Win32.BrowseForFolder( "Choose the backup folder", "/tmp" ), out folder );
			Assert.Equal( "/tmp", folder );
			Assert.Equal( typeof( FolderBrowserDialog ).Assembly, answer.BoxType.Assembly );

			string file;
			// A non-null BoxType shows that a modal box really opened, and cancelling the file
			// picker gives null.
			Assert.NotNull( Answer.With( DialogResult.Cancel, () => Win32.BrowseForFile( "/tmp", "Text files|*.txt", "notes.txt" ), out file ).BoxType );
			Assert.Null( file );
		}
	}
}
