/*
 * Calls Target's methods by name through ThreadCaller, either on a new thread or on a form's GUI
 * thread. Each Record call appends the current thread's id, so the tests can tell which thread ran
 * each call. Target.Nested calls back from the GUI thread itself, and the failing call checks what
 * ThreadCaller writes to the event log when a threaded method throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BackupAgent.Resources;
using BackupAgent.Utils.System;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class ThreadCallerTests
	{
		public class Target
		{
			public readonly List<string> Calls = new List<string>();

			public void Record( string text )
			{
				// Calls can arrive from several threads, so each add takes the list's lock.
				lock ( Calls )
					Calls.Add( text + "@" + Thread.CurrentThread.ManagedThreadId );
			}

			public void Record( string first, string second )
			{
				Record( first + "+" + second );
			}

			private void RecordPrivately( string text )
			{
				Record( text );
			}

			public void Fail( string text )
			{
				throw new InvalidOperationException( "could not " + text );
			}

			public void Nested( Form form )
			{
				// This runs on the form's thread already, and the test finds no skipped entry. The
				// overload with true still runs RecordPrivately, which InstanceMethodFlags makes
				// reachable.
				ThreadCaller.SynchronizeGui( form, this, "Record", "skipped" );
				ThreadCaller.SynchronizeGui( form, this, ThreadCaller.InstanceMethodFlags, "RecordPrivately", true, "forced" );
			}
		}

		[Fact]
		public void ThreadedMethodRunsOnANamedThreadWithTheOverloadOfItsArguments()
		{
			Target target = new Target();
			// The overload is picked by argument count, so two strings choose Record(string,
			// string). The thread is returned unstarted and named after the method plus Thread.
			Thread thread = ThreadCaller.CreateThreadedMethod( target, "Record", "a", "b" );
			Assert.Equal( "RecordThread", thread.Name );
			thread.Start();
			thread.Join();
			Assert.Equal( "a+b@" + thread.ManagedThreadId, target.Calls.Single() );

			// CallThreadedMethod starts the thread itself and returns nothing to join, hence the
			// poll.
			ThreadCaller.CallThreadedMethod( target, ThreadCaller.InstanceMethodFlags, "RecordPrivately", "c" );
			Assert.True( Wait.Until( () => target.Calls.Count == 2 ) );
		}

		[Fact]
		public void FailingCallIsWrittenToTheEventLog()
		{
			using ( TempFolder log = new TempFolder() )
			{
				// Points the runtime's event log at the temporary folder so the entry can be read
				// back; it is reset in finally.
				Environment.SetEnvironmentVariable( "MONO_EVENTLOG_TYPE", "local:" + log.Path );
				try
				{
					Thread thread = ThreadCaller.CreateThreadedMethod( new Target(), "Fail", "copy" );
					thread.Start();
					thread.Join();

					// There is exactly one entry: an error whose source is the resource title and
					// whose message names the method, its argument and the exception text.
					EventLogEntry entry = new EventLog( "Application" ).Entries.Cast<EventLogEntry>().Single();
					Assert.Equal( BAResources.Instance.Title, entry.Source );
					Assert.Equal( EventLogEntryType.Error, entry.EntryType );
					Assert.StartsWith( "Error occured when calling threaded method 'Fail(copy)':", entry.Message );
					Assert.Contains( "could not copy", entry.Message );
				}
				finally
				{
					Environment.SetEnvironmentVariable( "MONO_EVENTLOG_TYPE", null );
				}
			}
		}

		[Fact]
		public void CallsOnAControlRunOnItsThread()
		{
			Target target = new Target();
			using ( Gui gui = new Gui( () => new Form() ) )
			{
				string ui = "@" + gui.Thread.ManagedThreadId;
				// EndInvoke waits for the posted call, so the entries arrive in a fixed order.
				gui.Form.EndInvoke( ThreadCaller.PostCall( gui.Form, target, "Record", "posted" ) );
				ThreadCaller.Synchronize( gui.Form, target, "Record", "synchronized" );
				ThreadCaller.SynchronizeGui( gui.Form, target, "Nested", gui.Form );
				// All three entries carry the GUI thread's id, and no skipped entry appears.
				Assert.Equal( new[] { "posted" + ui, "synchronized" + ui, "forced" + ui }, target.Calls );
			}
		}
	}
}
