namespace BackupAgent.Interfaces
{
	/// <summary>
	/// A subject that also sends notifications to its observers.
	/// </summary>
	public interface INotifier : ISubject
	{
		void Notify( string mode, object data );
	}
}
