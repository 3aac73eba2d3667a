/*
 * Checks that GenericFactory builds objects named by ObjectTypeSettings, either from an assembly
 * it loads by name or from a file in a given folder. Each kind of failure must come out as a
 * ConfigurationException whose message says which step failed.
 */
using System.Configuration;
using System.IO;
using BackupAgent.Interfaces;
using BackupAgent.Utils.Generic;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class GenericFactoryTests
	{
		private static ObjectTypeSettings Settings( string assembly, string type )
		{
			return new ObjectTypeSettings { Assembly = assembly, Type = type };
		}

		[Fact]
		public void CreatesTheTypeThatSettingsName()
		{
			// The object array goes to the constructor, so the Subject is named jobs.
			object subject = GenericFactory.Create( Settings( "BackupAgent.Utils", "BackupAgent.Interfaces.Subject" ), new object[] { "jobs" } );
			Assert.IsType<Subject>( subject );
			Assert.Equal( "jobs", subject.ToString() );

			using ( TempFolder plugins = new TempFolder() )
			{
				// The assembly is copied into a temporary folder, and its Location shows the
				// object comes from that copy.
				File.Copy( typeof( Subject ).Assembly.Location, plugins["BackupAgent.Utils.dll"] );
				object loaded = GenericFactory.Create( plugins.Path, Settings( "BackupAgent.Utils", "BackupAgent.Utils.IO.BackupAgentStream" ) );
				Assert.Equal( "BackupAgent.Utils.IO.BackupAgentStream", loaded.GetType().FullName );
				Assert.Equal( plugins["BackupAgent.Utils.dll"], loaded.GetType().Assembly.Location );
				// RetrieveType also accepts the assembly name with its .dll ending.
				Assert.Equal( "Subject", GenericFactory.RetrieveType( plugins.Path, Settings( "BackupAgent.Utils.dll", "BackupAgent.Interfaces.Subject" ) ).Name );
			}
		}

		[Fact]
		public void FailuresBecomeConfigurationExceptions()
		{
			Assert.Contains( "Cant Load Assembly", Assert.Throws<ConfigurationException>( () => GenericFactory.Create( Settings( "No.Such.Assembly", "X" ) ) ).Message );
			// Type names must match in case. Subject, whose only constructor takes a name, cannot
			// be built with no arguments.
			Assert.Contains( "Cant Get Type", Assert.Throws<ConfigurationException>( () => GenericFactory.RetrieveType( Settings( "BackupAgent.Utils", "backupagent.interfaces.subject" ) ) ).Message );
			Assert.Contains( "Cant Create Instance", Assert.Throws<ConfigurationException>( () => GenericFactory.Create( Settings( "BackupAgent.Utils", "BackupAgent.Interfaces.Subject" ) ) ).Message );
			using ( TempFolder empty = new TempFolder() )
				Assert.Contains( "Cant Load Assembly", Assert.Throws<ConfigurationException>( () => GenericFactory.Create( empty.Path, Settings( "Plugin", "X" ) ) ).Message );
		}

		[Fact]
		public void ConstructorFailureCarriesTheInnerMessage()
		{
			// The stream's constructor fails on a missing file, and the outer message carries the
			// inner exception's text.
			string message = Assert.Throws<ConfigurationException>( () => GenericFactory.Create( Settings( "BackupAgent.Utils", "BackupAgent.Utils.IO.BackupAgentStream" ), new object[] { "/no/such/file", BackupAgent.Utils.IO.BackupAgentStream.StreamModes.Backup } ) ).Message;
			Assert.Contains( "Inner Exception: Failed to open file", message );
		}
	}
}
