using System.Diagnostics;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// Starts this test assembly under mono as a second process (see Program).
	/// </summary>
	public static class ChildProcess
	{
		public static Process Start( string arguments, string osVersion = null, string locale = null )
		{
			ProcessStartInfo info = new ProcessStartInfo( "mono", "\"" + typeof( Program ).Assembly.Location + "\" " + arguments )
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			if ( osVersion == null )
				info.EnvironmentVariables.Remove( "WIN32STUB_OSVERSION" );
			else
				info.EnvironmentVariables["WIN32STUB_OSVERSION"] = osVersion;
			if ( locale != null )
				info.EnvironmentVariables["LC_ALL"] = locale;
			return Process.Start( info );
		}

		/// <summary>Runs to the end and gives standard output and standard error.</summary>
		public static string[] Run( string arguments, string osVersion = null, string locale = null )
		{
			using ( Process process = Start( arguments, osVersion, locale ) )
			{
				process.StandardInput.Close();
				string error = process.StandardError.ReadToEnd();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return new[] { output.Trim(), error.Trim() };
			}
		}
	}
}
