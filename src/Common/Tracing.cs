/*
 * Writes timestamped trace text to files in a Tracing subfolder of the client application data
 * folder, through one shared instance. Nothing is written unless the static useTracing flag is
 * true and Start has been called with a mode other than Disabled. Start records the mode, creates
 * the folder and writes a start banner to the main trace file. In OneFile mode every message goes
 * to that main file. In FilePerObject mode each caller must first be registered with StartTrace,
 * which maps the caller's hash code to its own file. Each write reopens its file, drops the oldest
 * lines once the file would grow past the size cap, and appends; errors are caught and ignored.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

using BackupAgent.Utils.System;

namespace BackupAgent.Utils.Common
{
	public sealed class Tracing
	{
        /// <summary>
        /// Created together with the type; the private constructor leaves Instance as the only way
        /// to reach the tracer.
        /// </summary>
        private static Tracing m_Instance = new Tracing();
        public static Tracing Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Process-wide switch. While it is false, Start, StartTrace and the private write paths
        /// return without touching the mode or any file.
        /// </summary>
        public static   bool            useTracing      = false;
        
        /// <summary>
        /// 4194304 is 4 × 1024 × 1024. WriteLine compares the current file length plus the
        /// message's character count (not encoded bytes) against it.
        /// </summary>
        private const   int             MAX_LOGSIZE_BYTES = 4194304; //size in bytes
        /// <summary>
        /// Built in Start and written after each STOP line.
        /// </summary>
        private         string          m_DividerLine;
        private         TraceModes      m_TraceMode;
        /// <summary>
        /// Maps an int hash code to a trace file path. Start adds the main file under the tracer's
        /// own hash code, and StartTrace adds one entry per registered caller.
        /// </summary>
        private         Hashtable       m_TraceFiles    = new Hashtable();
        private         string          m_SubDir                = @"Tracing\";
        private         string          m_MainTraceFile         = @"Tracing";
        private         string          m_TraceFilePrefix       = @"Trace_";
        private         string          m_TraceFileExtension    = @".txt";	
        private         char            m_DividerChar           = '*';
        private         int             m_DividerCharCount      = 100;	
		
		private Tracing()
		{			
		}
	
		/// <summary>
		/// Start Tracing
		/// </summary>
		public void Start(TraceModes traceMode)
		{
            if (!useTracing)
            {
                return;
            }
            try
			{
				// The mode is stored before the Disabled check, so calling Start(Disabled) also
				// turns off later writes.
				m_TraceMode = traceMode;
				
				if(m_TraceMode == TraceModes.Disabled)
				{
					return;
				}
				
				// With a count of 100 and '*', this gives a line of 100 asterisks.
				m_DividerLine = string.Empty.PadLeft(m_DividerCharCount, m_DividerChar);

				// The folder is created first because WriteLine only creates the file, and
				// File.Create fails when its directory is missing.
				if(! Directory.Exists(Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir)))
				{					
					Directory.CreateDirectory(Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir));
				}

				string sPath = Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir + m_MainTraceFile + m_TraceFileExtension);
				WriteLine(sPath, "START " + DateTime.Now.ToString() + " START");
				WriteLine(sPath, "");
				WriteLine(sPath, "");				
				// Registered after the banner. A second Start call writes another banner, but Add
				// then throws on the existing key and the catch below hides it.
				m_TraceFiles.Add(GetHashCode(), sPath);
			}
			catch
			{
			
			}
		}
				
		#region Write methods
		/// <summary>
		/// Appends one line, creating the file if needed. The file length is read first. If length
		/// plus message characters would pass MAX_LOGSIZE_BYTES, the oldest lines are removed
		/// before appending. For example, a 4194300-byte file and a 10-character message give an
		/// excess of 6. Any failure is ignored and the line is lost.
		/// </summary>
		private void WriteLine(string fileName, string message)
		{
            try
            {
                if(! File.Exists(fileName))
				{
					File.Create(fileName).Close();
				}

                FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                long currentFileSize = file.Length;
                file.Close();

                long bytesExcedant = currentFileSize + message.Length - MAX_LOGSIZE_BYTES;
                if (bytesExcedant > 0)
                {                    
                    DeleteFirstBytesFromFile(fileName, bytesExcedant);
                }

				// A new listener is opened for this one line and closed right after, so no handle
				// stays open between writes.
				TextWriterTraceListener twtl = new TextWriterTraceListener(fileName);
                twtl.WriteLine(message);
				twtl.Flush();
				twtl.Close();
			}
			catch(Exception)
			{
			}
		}

        /// <summary>
        /// Rewrites the file without its first lines, using a temporary file with a Guid name in
        /// the same folder. Lines are skipped while the remaining count is positive, and each
        /// skipped line subtracts its character count, so more than asked can go. For example, with
        /// 6 to remove and a 100-character first line, the whole line is dropped. Line-end
        /// characters are not counted.
        /// </summary>
        private void DeleteFirstBytesFromFile(string fileName, long bytesExcedant)
        {
            string fileNameTemp =  Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir + Guid.NewGuid().ToString() + ".txt");
            long bytesToDlete = bytesExcedant;
            TextWriter writer = null;

            try
            {
                writer = File.CreateText(fileNameTemp);
                using (TextReader reader = File.OpenText(fileName))
                {
                    string inputLine;
                    while ((inputLine = reader.ReadLine()) != null)
                    {
                        if (bytesToDlete <= 0)
                        {
                            writer.WriteLine(inputLine);
                        }
                        else
                        {
                            bytesToDlete -= inputLine.Length;
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                // Runs in finally, so the temporary copy is written over the original and then
                // deleted whether or not the read loop finished.
                writer.Close();
                File.Copy(fileNameTemp, fileName, true);
                File.Delete(fileNameTemp);
            }
        }
		#endregion

		#region Stop()
		/// <summary>
		/// Stop Tracing
		/// </summary>
		public void Stop()
		{
			// Writes the STOP footer and divider to every registered file, including the main
			// file, then clears the map so hash codes can be registered again.
			try
			{
				foreach(int hashCode in m_TraceFiles.Keys)
				{
					StopTrace(hashCode);
				}
				m_TraceFiles.Clear();
			}
			catch
			{
			
			}		
		}
		#endregion

		#region StartTrace()
		/// <summary>
		/// Start New Trace File
		/// </summary>
		public void StartTrace(object caller)
		{
            if (!useTracing)
            {
                return;
            }
            try
			{
				// Per-object files are only made in FilePerObject mode; in OneFile mode writes
				// already go to the main file.
				if(m_TraceMode == TraceModes.Disabled || m_TraceMode == TraceModes.OneFile)
				{
					return;
				}
				
				// For a caller that does not override ToString this is its full type name. The
				// part after the last dot is used, so type A.B.Worker with hash 42 gives
				// Trace_Worker_42.txt.
				string classLongName = caller.ToString();
				string className = classLongName.Substring(classLongName.LastIndexOf(@".") + 1);
				int hashCode = caller.GetHashCode();
				
				string path = Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir + m_TraceFilePrefix + className + @"_" + hashCode.ToString() + m_TraceFileExtension);
				// Added before the banner, so registering an already-registered hash code throws
				// here, is caught, and writes nothing.
				m_TraceFiles.Add(hashCode, path);
				
				WriteLine(path, "START " + DateTime.Now.ToString() + " START");
				WriteLine(path, "");
				WriteLine(path, "");
			}
			catch
			{
			
			}
		}
		#endregion

		#region StopTrace()
		/// <summary>
		/// Stop Trace File belonging to Object passed
		/// </summary>
		private void StopTrace(int hashCode)
		{
			try
			{
				// Hash codes that were never registered are ignored.
				if(! m_TraceFiles.ContainsKey(hashCode))
				{
					return;
				}
				
				string path = (string) m_TraceFiles[hashCode];				
				WriteLine(path, "");					
				WriteLine(path, "STOP " + DateTime.Now.ToString() + " STOP");
				WriteLine(path, m_DividerLine);
			}
			catch
			{
			
			}		
		}
		#endregion

		#region TraceStack()
		/// <summary>
		/// Trace Stack
		/// </summary>
		public void TraceStack()
		{
			if(m_TraceMode == TraceModes.Disabled)
			{
				return;
			}

			// Passing this means that in FilePerObject mode the entry used is the main file, which
			// Start registered under the tracer's own hash code.
			TraceStack(this, string.Empty, true);
		}
		public void TraceStack(string message)
		{
			if(m_TraceMode == TraceModes.Disabled)
			{
				return;
			}

			TraceStack(this, message, true);
		}

		/// <summary>
		/// Trace Stack - Called By User
		/// </summary>
		public void TraceStack(object caller)
		{
			if(m_TraceMode == TraceModes.Disabled)
			{
				return;
			}

			TraceStack(caller, string.Empty, true);
		}
		public void TraceStack(object caller, string message)
		{
			TraceStack(caller, message, true);
		}
		#endregion
		
		#region Private TraceStack
		/// <summary>
		/// Used Internally By TraceService
		/// (internalcall:bool is simply used to 
		/// provide a unique signature for the procedure overload.)
		/// </summary>
		private void TraceStack(object caller, string message, bool internalcall)
		{			
            if (!useTracing)
            {
                return;
            }
            
            try
			{
				if(m_TraceMode == TraceModes.Disabled)
				{
					return;
				}

				string path = string.Empty;
				
				if(m_TraceMode == TraceModes.OneFile)
				{
					 path = Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir + m_MainTraceFile + m_TraceFileExtension);
				}

				if(m_TraceMode == TraceModes.FilePerObject)
				{
					// In FilePerObject mode, callers never registered through StartTrace are
					// skipped silently.
					if(! m_TraceFiles.ContainsKey(caller.GetHashCode()))
					{
						return;
					}
					path = (string) m_TraceFiles[caller.GetHashCode()];
				}
	
				// Skipping 2 frames drops this method and the public overload that called it, so
				// frame 0 is the code that called TraceStack. True asks for file and line details
				// where available.
				StackTrace stackTrace = new StackTrace(2, true);
				
				// An empty message is logged as None.
				if(message == string.Empty)
				{
					message = "None";
				}
																
				WriteLine(path, DateTime.Now.ToString() + ", TraceMessage: " + message);

				WriteLine(path, "Stack Frame: ");
				WriteLine(path, stackTrace.GetFrame(0).ToString());		

				WriteLine(path, "Stack Trace: ");
				WriteLine(path, stackTrace.ToString());
			}
			catch
			{
			
			}
		}
		#endregion

		#region TraceMessage()
		/// <summary>
		/// TraceMessage
		/// </summary>
		public void TraceMessage(string message)
		{
			if(m_TraceMode == TraceModes.Disabled)
			{
				return;
			}

           // Routes through the caller overload with this, so in FilePerObject mode the text lands
           // in the main file.
           TraceMessage(this, message);
		}

		/// <summary>
		/// Called By User
		/// </summary>
		public void TraceMessage(object caller, string message)
		{
            if (!useTracing)
            {
                return;
            }
            try
			{		
				if(m_TraceMode == TraceModes.Disabled)
				{
					return;
				}

				string path = string.Empty;
				if(m_TraceMode == TraceModes.OneFile)
				{
					 path = Win32.MapPath(Win32.GetClientApplicationData(), m_SubDir + m_MainTraceFile + m_TraceFileExtension);
				}

				if(m_TraceMode == TraceModes.FilePerObject)
				{

					if(! m_TraceFiles.ContainsKey(caller.GetHashCode()))
					{
						return;
					}
					path = (string) m_TraceFiles[caller.GetHashCode()];
				}
				
				if(message == string.Empty)
				{
					message = "None";
				}
									
				WriteLine(path, DateTime.Now.ToString() + ", TraceMessage: " + message);					
				// A blank line follows each message to separate entries.
				WriteLine(path, "");
			}
			catch
			{
			}
		}
		#endregion
	}
}
