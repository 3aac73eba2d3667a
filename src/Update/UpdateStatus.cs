namespace BackupAgent.Utils.Update
{
	/// <summary>
	/// Summary description for UpdateStatus.
	/// </summary>
	public enum UpdateStatus
	{
		/// <summary>
		/// The stage an update is in, as reported through IDownloadObserver.
		/// </summary>
		None,
		Downloading,
		Decompressing
	}
}
