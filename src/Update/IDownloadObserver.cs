namespace BackupAgent.Utils.Update
{
	/// <summary>
	/// Summary description for IDownloadObserver.
	/// </summary>
	public interface IDownloadObserver
	{
		void OnStartDownload();
		void OnFinishDownload();
		/// <summary>
		/// downloadBytes is the amount done so far out of length, reported for the current status.
		/// </summary>
		void OnUpdateProgress(UpdateStatus status, long downloadBytes, long length);
	}
}
