using System.Windows.Forms;
using System.Threading;
using System.Drawing;

using BackupAgent.Utils.Update;
using BackupAgent.Resources.Constants.Language;

namespace BackupAgent.Utils.Forms
{
	/// <summary>
	/// Surprise, surprise - UpdateProgressionDlg dialog.
	/// </summary>
	public class UpdateProgressionDlg : Form, IDownloadObserver
	{
		#region Fields
		private readonly IWin32Window ownerForm;

		private Label lblMessage;
		private ProgressBar pbSoftwareUpdate;

		private string downloadSoftwareUpdateFormat;
		private string unpackSoftwareUpdateMessage;
		#endregion

		#region Private methods
		private void ShowDialogInThread()
		{
			this.ShowDialog(ownerForm);
		}
		#endregion

		#region Construction
		/// <summary>
		/// Class UpdateProgressionDlg constructor
		/// </summary>
		public UpdateProgressionDlg(Form owner)
		{
			this.ownerForm = this.Owner = owner;
			// Closing the owner also closes this dialog, so it cannot outlive its owner.
			this.Owner.Closing += new global::System.ComponentModel.CancelEventHandler(OwnerClosing);
			InitializeComponent();
			// Must follow InitializeComponent, because it sets text on lblMessage, which is
			// created there.
			Localize();
		}

		private void OwnerClosing(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
			this.Close();
		}
		#endregion

		private void Localize()
		{
			this.Text = ResourceStrings.GetString( "UPDATEPROGRESS_TITLE" );
			this.lblMessage.Text = ResourceStrings.GetString( "UPDATEPROGRESS_INIT" );

			downloadSoftwareUpdateFormat = ResourceStrings.GetString( "UPDATEPROGRESS_DOWNLOAD_FORMAT" );
			unpackSoftwareUpdateMessage = ResourceStrings.GetString( "UPDATEPROGRESS_UNPACK" );
		}

		#region IDownloadObserver Members
		public void OnStartDownload()
		{
			if ( !this.Visible )
			{
				// Shows the dialog modally on a new thread so the caller's download keeps running,
				// and waits until that thread has made the window that progress and the close are
				// sent to. Nothing happens while the dialog is already visible.
				Thread thread = new Thread(new ThreadStart(this.ShowDialogInThread) );
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				while ( !this.IsHandleCreated && thread.IsAlive )
					Thread.Sleep(10);
			}
		}

		public void OnFinishDownload()
		{
			if ( this.InvokeRequired )
				this.Invoke( new MethodInvoker( this.Close ) );
			else
				this.Close();
		}

		public void OnUpdateProgress(UpdateStatus status, long downloadBytes, long length)
		{
			// Progress comes on the download's thread; the controls are set on the dialog's own.
			if ( this.InvokeRequired )
			{
				this.Invoke( new global::System.Action<UpdateStatus, long, long>( this.OnUpdateProgress ), status, downloadBytes, length );
				return;
			}

			// A length of zero or less (-1 when the server sends none) hides the bar and skips the
			// percentage, which would otherwise divide by zero or go negative.
			this.pbSoftwareUpdate.Visible = length > 0;
			if ( this.pbSoftwareUpdate.Visible )
			{
				// For example, 512 of 2048 bytes gives 25. Overshoot is capped at 100.
				int percents = (int)((double)downloadBytes / length * 100);
				if(percents > 100)
					percents = 100;

				pbSoftwareUpdate.Value = percents;
			}

			switch (status)
			{
				case UpdateStatus.Downloading:
					// Shown in whole kilobytes by integer division, so 1536 bytes prints as 1.
					lblMessage.Text = string.Format( downloadSoftwareUpdateFormat, downloadBytes / 1024, length / 1024 );
					break;

				case UpdateStatus.Decompressing:
					lblMessage.Text = unpackSoftwareUpdateMessage; 
					break;
				default:
					lblMessage.Text = string.Empty;
					break;
			}
		}

		#endregion

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams par = base.CreateParams;
				par.ClassStyle |= 0x0200;
				return par;
			}
		}

		#region Designer code
		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.pbSoftwareUpdate = new ProgressBar();

			this.SuspendLayout();

			this.lblMessage.Location = new Point(8, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(320, 32);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "Initializing update...";

			this.pbSoftwareUpdate.Location = new Point(8, 56);
			this.pbSoftwareUpdate.Name = "pbSoftwareUpdate";
			this.pbSoftwareUpdate.Size = new Size(320, 23);
			this.pbSoftwareUpdate.Step = 1;
			this.pbSoftwareUpdate.TabIndex = 1;

			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(336, 94);
			this.Controls.Add(this.pbSoftwareUpdate);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowIcon = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateProgressionDlg";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Software update";
			this.ResumeLayout(false);
		} 
		#endregion
	}
}
