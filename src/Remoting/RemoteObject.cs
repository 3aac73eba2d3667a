/*
 * Relays notifications across remoting: the constructor attaches it as an observer of a local
 * subject, and each update is logged at verbose level and re-broadcast to its own observers.
 */
using System;
using BackupAgent.Interfaces;

using BackupAgent.Diagnostics.Interfaces;

namespace BackupAgent.Utils.Remoting
{
	public class RemoteObject : RemoteSubject, IObserver
	{
		public RemoteObject( ISubject subject, string className ) : base( className )
		{
			subject.Attach( this );
		}
		
		void IObserver.Update( ISubject subject, string mode, object data )
		{
			DiagnosticsService.GetDiagnosticsService().ReportDiaganostigInformation(DiagnosticLevel.Verbose, 
				new object[] { this.GetType().ToString(), mode }, "" );
			Notify( mode, data );
		}
	}
}
