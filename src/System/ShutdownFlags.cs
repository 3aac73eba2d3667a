using System;

namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Summary description for ShutdownFlags.
	/// </summary>
	[Flags]
	public enum ShutdownFlags : short
	{
		/// <summary>
		/// LOGOFF is 0, so it cannot be tested with HasFlag. Combine FORCE with the other values
		/// using bitwise OR.
		/// </summary>
		LOGOFF	= 0x00,
		SHUTDOWN	= 0x01,
		REBOOT	= 0x02,
		FORCE	= 0x04,
		POWEROFF	= 0x08
	} ;
}
