namespace BackupAgent.Interfaces
{
	/// <summary>
	/// Receives the notifications of every subject it is attached to.
	/// </summary>
	public interface IObserver
	{
		void Update( ISubject subject, string mode, object data );
	}
}
