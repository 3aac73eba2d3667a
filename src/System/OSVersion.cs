namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Summary description for OSVersion.
	/// </summary>
	public enum OSVersion
	{
		/// <summary>
		/// Windows family. The Unknown values cover NT and Win32 platforms not listed.
		/// </summary>
		Win95,
		Win98,
		WinMe,
		WinNT,
		Win2000,
		WinXP,
		Win2003,
		WinVista,
		Win2008,
        Win7,
        Win8,
		UnknownNT,
		UnknownWin32,
	}
}
