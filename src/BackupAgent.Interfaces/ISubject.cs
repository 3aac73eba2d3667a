namespace BackupAgent.Interfaces
{
	/// <summary>
	/// Something observers can be attached to and detached from.
	/// </summary>
	public interface ISubject
	{
		void Attach( IObserver observer );
		void Detach( IObserver observer );
	}
}
