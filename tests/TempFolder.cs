using System;
using System.IO;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// A new folder under the temporary path, deleted with its content on Dispose.
	/// </summary>
	public sealed class TempFolder : IDisposable
	{
		public readonly string Path = global::System.IO.Path.Combine( global::System.IO.Path.GetTempPath(), "ba-" + Guid.NewGuid().ToString( "N" ) );

		public TempFolder()
		{
			Directory.CreateDirectory( Path );
		}

		public string this[string name]
		{
			get { return global::System.IO.Path.Combine( Path, name ); }
		}

		public void Dispose()
		{
			if ( Directory.Exists( Path ) )
				Directory.Delete( Path, true );
		}
	}
}
