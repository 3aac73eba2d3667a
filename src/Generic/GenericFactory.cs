/*
 * Loads the assembly and type named by an ObjectTypeSettings and creates an instance by
 * reflection. The assembly comes either from Assembly.Load by name or from a file found in a given
 * folder; both routes then share DoRetreaveType and DoCreateInstance. Each failure is rethrown as
 * a ConfigurationException carrying the cause's message, so callers deal with one exception type.
 */
using System;
using System.IO;
using System.Configuration;
using System.Reflection;

namespace BackupAgent.Utils.Generic
{
	#region GenericFactory
	public sealed class GenericFactory
	{
		#region Construction
		static GenericFactory()
		{}

		private GenericFactory()
		{}
		#endregion

		#region Private methods
		private static Type DoRetreaveType( ObjectTypeSettings typeSettings, Assembly assembly )
		{
			Type typeInstance = null;
			try
			{
				// throwOnError true makes an unknown type name throw instead of returning null,
				// and ignoreCase false requires an exact match.
				typeInstance = assembly.GetType( typeSettings.Type, true, false );
			}
			catch ( Exception exc )
			{
				throw new ConfigurationException( "Exception: Cant Get Type From Assembly. \r\n " + exc.Message );		
			}
			return typeInstance;
		}

		private static object DoCreateInstance( Type typeInstance, object[] args )
		{
			try
			{
				// Null args selects the parameterless constructor; otherwise a constructor
				// matching the arguments is chosen.
				if ( args != null )
					return Activator.CreateInstance( typeInstance, args );
				else
					return Activator.CreateInstance( typeInstance );
			}
			catch( Exception exc )
			{
				string innerInfo = exc.Message;
				// When the constructor itself threw, reflection wraps that exception, so its
				// message is put first.
				if( exc.InnerException != null )
					innerInfo = "Inner Exception: " + exc.InnerException.Message + "\r\n Exeption:\r\n" + exc.Message;
				throw new ConfigurationException( "Exception: Cant Create Instance Using Activate. \r\n " + innerInfo );		
			}
		}
		#endregion

		#region Methods
		public static Type RetrieveType( ObjectTypeSettings typeSettings )
		{
			Assembly assembly = null;
			try 
			{
				assembly = Assembly.Load( typeSettings.Assembly );
			}
			catch ( Exception exc )
			{
				throw new ConfigurationException( "Exception: Cant Load Assembly. \r\n" + exc.Message );
			}
			return DoRetreaveType( typeSettings, assembly );
		}

		public static object Create( ObjectTypeSettings typeSettings )
		{
			return Create( typeSettings, null );
		}

		public static object Create( ObjectTypeSettings typeSettings, object[] args )
		{
			Type typeInstance = RetrieveType( typeSettings );
			return DoCreateInstance( typeInstance, args );
		}
		#endregion

		#region Methods. Third party creation
		/// <summary>
		/// Looks in startupPath for a file named exactly typeSettings.Assembly, then for that name
		/// with any extension, so 'Plugin' finds 'Plugin.dll'. The first file returned is loaded by
		/// its full path.
		/// </summary>
		public static Type RetrieveType( string startupPath, ObjectTypeSettings typeSettings )
		{
			Assembly assembly = null;
			try 
			{
				DirectoryInfo info = new DirectoryInfo( startupPath );
				FileInfo[] assemblies = info.GetFiles( typeSettings.Assembly );
				if ( assemblies.Length <= 0 )
					assemblies = info.GetFiles( typeSettings.Assembly + @".*" );
				if ( assemblies.Length <= 0 )
					throw new FileNotFoundException();

				assembly = Assembly.LoadFile( assemblies[0].FullName );
			}
			catch ( Exception exc )
			{
				throw new ConfigurationException( "Exception: Cant Load Assembly. \r\n" + exc.Message );
			}
			return DoRetreaveType( typeSettings, assembly );
		}

		public static object Create( string startupPath, ObjectTypeSettings typeSettings )
		{
			return Create( startupPath, typeSettings, null );
		}

		public static object Create( string startupPath, ObjectTypeSettings typeSettings, object[] args )
		{
			Type typeInstance = RetrieveType( startupPath, typeSettings );
			return DoCreateInstance( typeInstance, args );
		}
		#endregion

	}
	#endregion
}
