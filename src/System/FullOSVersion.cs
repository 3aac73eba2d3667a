/*
 * Names specific Windows editions; values are implicit, counting from Unknown = 0 in declaration
 * order, so inserting a member renumbers later ones.
 */
namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Summary description for FullOSVersion.
	/// </summary>
	public enum FullOSVersion
	{
		Unknown,
		Win2000Professional,
		Win2000Server,
		Win2000AdvancedServer,
		Win2000Datacenter,
		XpHome,
		XpProfessional,
		XpProfessional64,
		Server2003,
		StorageServer2003,
		Server2003R2,
		HomeServer,
        Vista,
        Server2008,
        Seven,
        Server2008R2,
        Eight
    }
}
