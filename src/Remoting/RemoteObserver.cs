/*
 * Forwards every update it receives to its own inner subject, exposed through Subject, so other
 * code can attach there; the second constructor also attaches it to a given subject.
 */
using BackupAgent.Interfaces;

using BackupAgent.Diagnostics.Interfaces;

namespace BackupAgent.Utils.Remoting
{
	public class RemoteObserver : RemoteObserverBase
	{
		private readonly INotifier notifier;
			
		public RemoteObserver()
		{
			notifier = new Subject(this.GetType().ToString());
		}
		
		public RemoteObserver( ISubject subject )
		{
			notifier = new Subject(this.GetType().ToString());
			subject.Attach( this );
		}
		
		public ISubject Subject
		{
			get
			{
				return notifier;
			}
		}
		
		protected override void DoUpdate( ISubject subject, string mode, object data )
		{
			notifier.Notify( mode, data );
		}
	}
}
