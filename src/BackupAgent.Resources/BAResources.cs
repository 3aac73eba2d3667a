using BackupAgent.Resources.Constants.Language;

namespace BackupAgent.Resources
{
	/// <summary>
	/// The product's own texts; they come from the same resource as ResourceStrings.
	/// </summary>
	public sealed class BAResources
	{
		private static readonly BAResources instance = new BAResources();

		private BAResources()
		{
		}

		public static BAResources Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The product's title, also the event log source.
		/// </summary>
		public string Title
		{
			get { return ResourceStrings.GetString( "TITLE" ); }
		}
	}
}
