using System;
using System.IO;
using BackupAgent.Utils;
using BackupAgent.Utils.IO;

namespace FilterWalk
{
	/// <summary>
	/// Lists the files of a folder that a backup keeps: every file but those that match an item of
	/// the filter file.
	///
	///     mono FilterWalk.exe Filters.xml /path/to/folder
	/// </summary>
	public static class Program
	{
		public static int Main( string[] args )
		{
			if ( args.Length != 2 )
			{
				Console.Error.WriteLine( "usage: FilterWalk.exe <filter file> <folder>" );
				return 2;
			}

			FilterItems filters = IOHelper.LoadSerialized<FilterItems>( args[0] );
			if ( filters == null )
			{
				Console.Error.WriteLine( "no filter file: " + args[0] );
				return 1;
			}

			foreach ( string file in Directory.GetFiles( args[1], "*", SearchOption.AllDirectories ) )
			{
				if ( Filtering.MatchFilter( DataFilterType.ExceptFiles, filters, file ) )
					Console.WriteLine( "{0,10}  {1}", Format.GetHumanSize( new FileInfo( file ).Length ), file );
			}
			return 0;
		}
	}
}
