namespace BackupAgent.Utils.Generic
{
	/// <summary>
	/// Summary description for ILockingUpdate.
	/// </summary>
	public interface ILockingUpdate
	{
		/// <summary>
		/// Calls are meant to be paired, with EndUpdate after BeginUpdate.
		/// </summary>
		void BeginUpdate();
		void EndUpdate();
	}
}
