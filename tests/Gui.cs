using System;
using System.Threading;
using System.Windows.Forms;

namespace BackupAgent.Utils.Tests
{
	/// <summary>
	/// A form shown on a user-interface thread of its own, closed on Dispose.
	/// </summary>
	public sealed class Gui : IDisposable
	{
		public readonly Form Form;
		public readonly Thread Thread;

		public Gui( Func<Form> create )
		{
			Form form = null;
			ManualResetEvent shown = new ManualResetEvent( false );
			Thread = new Thread( () =>
			{
				form = create();
				form.Shown += ( sender, e ) => shown.Set();
				Application.Run( form );
			} );
			Thread.SetApartmentState( ApartmentState.STA );
			Thread.Start();
			shown.WaitOne( 10000 );
			Form = form;
		}

		public void Dispose()
		{
			Form.Invoke( (MethodInvoker)Form.Close );
			Thread.Join( 10000 );
		}
	}
}
