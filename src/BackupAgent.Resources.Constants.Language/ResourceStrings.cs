using System.Resources;

namespace BackupAgent.Resources.Constants.Language
{
	/// <summary>
	/// The library's texts, read from ResourceStrings.resx beside this file.
	/// </summary>
	public sealed class ResourceStrings
	{
		private static readonly ResourceManager resources = new ResourceManager( typeof( ResourceStrings ) );

		private ResourceStrings()
		{
		}

		/// <summary>
		/// Returns null for a key the resource does not hold.
		/// </summary>
		public static string GetString( string key )
		{
			return resources.GetString( key );
		}
	}
}
