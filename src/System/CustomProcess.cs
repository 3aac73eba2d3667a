/*
 * Runs an executable with arguments, optionally with no window, stores all its standard output in
 * Output, waits for it to exit and returns the exit code cast to ResultCode.
 */
using System.Diagnostics;
using System.IO;


namespace BackupAgent.Utils.System
{
	public class CustomProcess
	{
		public string Output;
		
		string path;
		string arguments;
		bool visible;
		
		public CustomProcess( string path, string arguments, bool visible )
		{
			this.path = path;
			this.arguments = arguments;
			this.visible = visible;
		}
		
		public ResultCode Execute()
		{
			Process proc = new Process();
			ProcessStartInfo info = new ProcessStartInfo( path ) { Arguments = arguments, UseShellExecute = false, RedirectStandardOutput = true };
			
			if ( !visible )
			{
				info.WindowStyle = ProcessWindowStyle.Hidden;
				info.CreateNoWindow = true;
			}
			proc.StartInfo = info;
			
			proc.Start();

			StreamReader sr = proc.StandardOutput;
			// Reading all output before WaitForExit stops the child from blocking on a full output
			// pipe while this thread waits.
			Output = sr.ReadToEnd();

			proc.WaitForExit();
			int result = proc.ExitCode;

			proc.Close();
			
			return (ResultCode) result;
		}
	}
}
