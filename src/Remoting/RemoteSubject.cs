/*
 * Subject passed by reference over remoting that wraps a local Subject. Attach and Detach first
 * log the owner's class name, the observer's type and the current thread's name, then delegate;
 * Notify delegates without logging.
 */
using System;
using BackupAgent.Interfaces;

using BackupAgent.Diagnostics.Interfaces;

using System.Threading;

namespace BackupAgent.Utils.Remoting
{
	public class RemoteSubject : MarshalByRefObject, INotifier
	{
		private readonly Subject subject;
		/// <summary>
		/// Only used in the diagnostic lines; the constructor always overwrites the empty default.
		/// </summary>
		private string parentClassName="";
		
		public RemoteSubject( string parentClass )
		{
			// Named after the runtime type, so for RemoteObject the inner subject carries the
			// subclass name.
			this.subject = new Subject( this.GetType().ToString() );
			this.parentClassName = parentClass;
		}
		
		#region INotifier metohods
		
		public void Attach( IObserver observer )
		{
			DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Verbose, 
				new string[] { "Subject: " + parentClassName, "Observer: " + observer.GetType() }
				, "Thread name: " + Thread.CurrentThread.Name);
			
			
			subject.Attach( observer );
		}
		
		public void Detach( IObserver observer )
		{
			DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Verbose, 
				new string[] { "Subject: " + parentClassName, "Observer: " + observer.GetType() }
				, "Thread name: " + Thread.CurrentThread.Name);
			
			subject.Detach( observer );
		}
		
		public void Notify( string mode, object data )
		{
			subject.Notify( mode, data );
		}
		#endregion;
	}
}
