using System.Windows.Forms;

namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Class for browsing folders
	/// </summary>
	public class BrowseForFolderClass : global::System.Windows.Forms.Design.FolderNameEditor
	{
        /// <summary>
        /// Form used for browsing folders
        /// </summary>
		private FolderBrowserDialog folderBrowser;

        /// <summary>
        /// Display the form
        /// </summary>
        /// <param name="title">Title for for display</param>
        /// <param name="startPath">Start path for browsing</param>
        /// <returns>Returns the path selected in the dialog</returns>
        public string BrowseForFolder (string title, string startPath)
		{
			// A new dialog is made on each call; only the latest is kept in the field for the
			// finalizer to dispose.
			folderBrowser=new FolderBrowserDialog ();

			if (!string.IsNullOrEmpty(title))
			{
				folderBrowser.Description = title;
			}

            if (!string.IsNullOrEmpty(startPath))
			{
				folderBrowser.SelectedPath = startPath;
			}

			// The dialog result is ignored, so on Cancel the start path, or an empty string if
			// none was given, is returned.
			folderBrowser.ShowDialog ();

            string result = folderBrowser.SelectedPath;

			return result;
		}
		~BrowseForFolderClass ()
		{
			if (folderBrowser != null)
			{
				folderBrowser.Dispose ();
			}
		}

	}
}
