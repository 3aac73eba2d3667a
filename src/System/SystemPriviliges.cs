namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Summary description for SystemPrivileges.
	/// </summary>
	public class SystemPriviliges
	{
		/// <summary>
		/// Windows privilege a process must hold to shut down or restart the machine.
		/// </summary>
		public const string SHUTDOWN_PRIVILEGE = "SeShutdownPrivilege";
	}
}
