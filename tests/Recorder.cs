using System.Collections.Generic;
using BackupAgent.Interfaces;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// An observer that keeps every notification it receives.
	/// </summary>
	public class Recorder : IObserver
	{
		public readonly List<KeyValuePair<string, object>> Updates = new List<KeyValuePair<string, object>>();

		public void Update( ISubject subject, string mode, object data )
		{
			lock ( Updates )
				Updates.Add( new KeyValuePair<string, object>( mode, data ) );
		}
	}
}
