using System;
using System.Collections;

namespace BackupAgent.Interfaces
{
	/// <summary>
	/// Hands every notification to each attached observer, passing itself as the subject. It is a
	/// MarshalByRefObject, so observers in another process receive a proxy to it.
	/// </summary>
	public class Subject : MarshalByRefObject, INotifier
	{
		private readonly string name;
		private readonly ArrayList observers = new ArrayList();

		public Subject( string name )
		{
			this.name = name;
		}

		public void Attach( IObserver observer )
		{
			lock ( observers )
				observers.Add( observer );
		}

		public void Detach( IObserver observer )
		{
			lock ( observers )
				observers.Remove( observer );
		}

		/// <summary>
		/// Works on a copy of the list, so an observer may detach while it is being notified.
		/// </summary>
		public void Notify( string mode, object data )
		{
			object[] current;
			lock ( observers )
				current = observers.ToArray();

			foreach ( IObserver observer in current )
				observer.Update( this, mode, data );
		}

		public override string ToString()
		{
			return name;
		}
	}
}
