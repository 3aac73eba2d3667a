/*
 * Base for observers that are passed by reference over remoting: the explicit IObserver.Update
 * logs the runtime type and mode at verbose level, then hands the call to DoUpdate, which
 * subclasses implement.
 */
using System;
using BackupAgent.Interfaces;
using BackupAgent.Diagnostics.Interfaces;

namespace BackupAgent.Utils.Remoting
{
	public abstract class RemoteObserverBase : MarshalByRefObject, IObserver
	{
		public RemoteObserverBase()
		{
		}

		void IObserver.Update( ISubject subject, string mode, object data )
		{
			DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Verbose, 
				new object[] { this.GetType().ToString(), mode }, "" );
				
			DoUpdate( subject, mode, data );
		}

		protected abstract void DoUpdate( ISubject subject, string mode, object data );
	}
}
