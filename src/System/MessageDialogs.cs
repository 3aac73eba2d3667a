using System.Windows.Forms;
using BackupAgent.Resources;
using BackupAgent.Resources.Constants.Language;

namespace BackupAgent.Utils.System
{
	public sealed class MessageDialogs
	{
        /// <summary>
        /// Public and static, so replacing it changes the caption of every logo and warning dialog;
        /// it starts as the product name.
        /// </summary>
        public static string CustomLogo = Application.ProductName;


        /// <summary>Private constructor to prevent initializing.</summary>
		private MessageDialogs()
		{
		}
		
		public static bool QueryMessage( string message )
		{
			// The caption is a fixed English text, while the information caption comes from
			// resources.
			return QueryMessage( message, "Confirmation" );
		}
		
		/// <summary>Use this method if want to display dialog box with logo in header</summary>
		/// <param name="message">to be displayed</param>
		/// <param name="useLogo">if true displays the product name in the header</param>
		/// <returns>true if the user answered Yes</returns>
		public static bool QueryMessage( string message, bool useLogo ) 
		{
			if ( useLogo)
				return QueryMessage(message, CustomLogo );
			else
				return QueryMessage(message );
		}
		
		public static bool QueryMessage( string message, string caption )
		{
			// Yes is the default button, so Enter confirms; any result other than Yes counts as
			// No.
			DialogResult dr = MessageBox.Show( message, caption, 
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
				MessageBoxDefaultButton.Button1 );
			return dr == DialogResult.Yes;
		}
		
		public static void ShowErrorMessage( string message )
		{
			// Fixed English caption, as for QueryMessage.
			ShowErrorMessage( message, "Error" );
		}
		
		/// <summary>Use this method if want to display dialog box with logo in header</summary>
		/// <param name="message">to be displayed</param>
		/// <param name="useLogo">if true displays the product name in the header</param>
		public static void ShowErrorMessage( string message, bool useLogo ) 
		{
			if ( useLogo )
				ShowErrorMessage ( message, CustomLogo );
			else
				ShowErrorMessage ( message );
		}
		
		public static void ShowErrorMessage( string message, string caption )
		{
			MessageBox.Show( message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
		}
		
		public static void ShowInformationMessage( string message )
		{
            // The caption is read from resources under the key INFORMATION.
            ShowInformationMessage(message, ResourceStrings.GetString("INFORMATION"));
		}

        /// <summary>
        /// Show Warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void ShowWarningMessage(string message)
        {
            // Warnings take no caption argument; CustomLogo is always used.
            MessageBox.Show(message, CustomLogo, MessageBoxButtons.OK, MessageBoxIcon.Warning);  
        }

        /// <summary>
        /// Show Warning message FOR OWNER.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">The message.</param>
        public static void ShowWarningMessageForOwner(IWin32Window owner, string message)
        {
            // Passing an owner keeps the box in front of that window and modal to it.
            MessageBox.Show(owner, message, CustomLogo, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Use this method if want to display dialog box with logo in header</summary>
        /// <param name="message">to be displayed</param>
        /// <param name="useLogo">if true displays the product name in the header</param>
        public static void ShowInformationMessage(string message, bool useLogo)
        {
            if (useLogo)
                ShowInformationMessage(message, CustomLogo);
            else
                ShowInformationMessage(message);
        }
		
		public static void ShowInformationMessage( string message, string caption )
		{
			MessageBox.Show( message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information );
		}
	}
}
