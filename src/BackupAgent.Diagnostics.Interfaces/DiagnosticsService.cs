using System.Diagnostics;

namespace BackupAgent.Diagnostics.Interfaces
{
	/// <summary>
	/// Writes diagnostic messages to System.Diagnostics.Trace, with the level as the category.
	/// </summary>
	public sealed class DiagnosticsService
	{
		private static readonly DiagnosticsService instance = new DiagnosticsService();

		private DiagnosticsService()
		{
		}

		public static DiagnosticsService GetDiagnosticsService()
		{
			return instance;
		}

		/// <summary>
		/// Writes the arguments, separated by commas, before the message.
		/// </summary>
		public void ReportDiaganostigInformation( DiagnosticLevel level, object[] args, string message )
		{
			Log( level, string.Format( "{0}: {1}", string.Join( ", ", args ), message ) );
		}

		public void Log( DiagnosticLevel level, string message )
		{
			Trace.WriteLine( message, level.ToString() );
		}
	}
}
