/*
 * File names for the agent's XML settings, logs, reports, schedule, backup profiles, pre- and
 * post-scripts and default filters, shared as compile-time constants.
 */
namespace BackupAgent.Utils.IO
{
	#region FileNamesConstants
	public class FileNamesConstants
	{
		public const string ServiceSettingFileName = "ServiceSettings.xml";
		public const string ClientSettingFileName = "ClientSettings.xml";
		public const string LogsFileName = "Logs.xml";
		public const string ReporterFileName = "Reports.xml";
		public const string ShedulerFileName = "Schedule.xml";
		public const string BackupProfilesFileName = "Profiles.xml";
		public const string RestoreScriptsFilePath = "PrePostScript.xml";
		public const string DefaultFiltersFilePath = "DefaultFilters.xml";
	}
	#endregion
}
