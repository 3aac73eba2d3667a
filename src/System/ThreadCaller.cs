/*
 * Runs a method on a target, given as a MethodInfo or found by name through reflection. The call
 * runs on a new named thread, is posted asynchronously, or runs blocking through an
 * ISynchronizeInvoke. Every path wraps the call in ThreadMethodCaller, which catches any exception
 * and writes the method name, arguments and stack traces to the event log instead of rethrowing.
 * The SynchronizeGui overloads share a static flag that drops calls made while another GUI update
 * is in progress.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;
using BackupAgent.Resources;
using BackupAgent.Resources.Constants.Language;

namespace BackupAgent.Utils.System
{
	public sealed class ThreadCaller
	{
		#region Nested class: ThreadMethodCaller
		/// <summary>
		/// Bundles target, method and arguments so the call can run as a parameterless ThreadStart
		/// delegate.
		/// </summary>
		private class ThreadMethodCaller
		{
			private readonly object caller;
			private readonly MethodInfo method;
			private readonly object[] args;
			
			internal ThreadMethodCaller( object caller, MethodInfo method, object[] args )
			{
				Trace.Assert( method != null,  "method must be set" );
				// A null caller is allowed only for static methods.
				if( !method.IsStatic )
				{
					Trace.Assert( caller != null, "caller must be set for non-static method" );
				}
				this.args = args;
				this.caller = caller;
				this.method = method;
			}
			
			internal void CallMethod()
			{
				try
				{
					//Invoking method
					method.Invoke( caller, args );
				}
				catch( Exception e )
				{
					// Example: args {5, null} builds "5,NULL,", and the trailing comma is then cut
					// to "5,NULL".
					string argsStr = "";
					if( args != null && args.Length > 0 )
					{
						foreach( object arg in args )
						{
							argsStr += ( arg == null ? "NULL" : arg.ToString() ) + ",";
						}
						argsStr = argsStr.Substring( 0, argsStr.Length - 1 );
					}
					
					string msg = "Error occured when calling threaded method '" + method.Name + "(" + argsStr + ")':\r\n";
					msg += e.Message + "\r\n";
					msg += e.StackTrace;
					
					if ( e.InnerException != null )
					{
						msg += "\r\n\r\nInner exception:\r\n";
						msg += e.InnerException.Message + "\r\n";
						msg += e.InnerException.StackTrace;
					}
					
					// Failures while writing the event log are ignored.
					try
					{
						EventLog.WriteEntry( BAResources.Instance.Title, msg, EventLogEntryType.Error );
					}
					catch
					{
					}
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Shared by the flag-checking SynchronizeGui overloads: set while a call is being
		/// marshalled and reset in finally. It is read and written without locking.
		/// </summary>
		private static bool processingGuiUpdate = false;
		
		private ThreadCaller()
		{
		}

		/// <summary>
		/// Returns the first method with this name and paramCount parameters. If none has that
		/// count, it returns the last name match, and null if no name matches. Parameter types are
		/// not compared, so same-count overloads resolve by GetMethods order.
		/// </summary>
		private static MethodInfo FindMethod( MethodInfo[] methods, string methodName, int paramCount )
		{
			MethodInfo method = null;
			foreach( MethodInfo m in methods )
			{
				if( m.Name == methodName )
				{
					//first found method
					method = m;
					if( m.GetParameters().Length == paramCount )
					{
						//param count is same return first such method found
						break;
					}
				}
			}
			return method;
		}
		
		/// <summary>
		/// The thread is returned unstarted and named after the method plus "Thread".
		/// </summary>
		public static Thread CreateThreadedMethod( object caller, MethodInfo method, object[] args )
		{
			ThreadMethodCaller call = new ThreadMethodCaller( caller, method, args );
			Thread thr = new Thread( new ThreadStart( call.CallMethod ) );
			thr.Name = method.Name + "Thread";
			return thr;
		}
		
		/// <summary>
		/// caller must be non-null because its runtime type is searched. GetMethods() without flags
		/// sees only public methods; the BindingFlags overloads can reach non-public ones.
		/// </summary>
		public static Thread CreateThreadedMethod( object caller, string methodName, params object[] args )
		{
			return CreateThreadedMethod( caller, FindMethod( caller.GetType().GetMethods(), methodName, args.Length ), args );
		}
		
		public static Thread CreateThreadedMethod( object caller, BindingFlags bindings, string methodName, params object[] args )
		{
			return CreateThreadedMethod( caller, FindMethod( caller.GetType().GetMethods( bindings ), 
				methodName, args.Length ), args );
		}
		
		public static void CallThreadedMethod( object caller, MethodInfo method, object[] args )
		{
			CreateThreadedMethod( caller, method, args ).Start();
		}
		
		public static void CallThreadedMethod( object caller, string methodName, params object[] args )
		{
			CreateThreadedMethod( caller, methodName, args ).Start();
		}
		
		public static void CallThreadedMethod( object caller, BindingFlags bindings, string methodName, params object[] args )
		{
			CreateThreadedMethod( caller, bindings, methodName, args ).Start();
		}
		
		public static IAsyncResult PostCall( ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args )
		{
			ThreadMethodCaller call = new ThreadMethodCaller( caller, method, args );
			Delegate del = new ThreadStart( call.CallMethod );
			// BeginInvoke queues the call on the invoker's thread and returns at once.
			return invoker.BeginInvoke( del, null );
		}
		
		public static IAsyncResult PostCall( ISynchronizeInvoke invoker, object caller, string methodName, params object[] args )
		{
			return PostCall( invoker, caller, FindMethod( caller.GetType().GetMethods(), methodName, args.Length ), args );
		}
		
		public static IAsyncResult PostCall( ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args )
		{
			return PostCall( invoker, caller, FindMethod( caller.GetType().GetMethods( bindings ), methodName, args.Length ), args );
		}
		
		public static void Synchronize( ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args )
		{
			ThreadMethodCaller call = new ThreadMethodCaller( caller, method, args );
			ThreadStart del = new ThreadStart( call.CallMethod );
			// Invoke blocks until the method has run on the invoker's thread.
			invoker.Invoke( del, null );
		}
		
		public static void Synchronize( ISynchronizeInvoke invoker, object caller, string methodName, params object[] args )
		{
			Synchronize( invoker, caller, FindMethod( caller.GetType().GetMethods(), methodName, args.Length ), args );
		}
		
		public static void Synchronize( ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args )
		{
			Synchronize( invoker, caller, FindMethod( caller.GetType().GetMethods( bindings ), methodName, args.Length ), args );
		}
		
		/// <summary>
		/// Returns without calling if a flag-checking SynchronizeGui call is already in progress,
		/// for instance when the invoked method triggers another GUI update. The flag is cleared in
		/// finally even if Invoke throws.
		/// </summary>
		public static void SynchronizeGui(ISynchronizeInvoke invoker, object caller, string methodName, params object[] args)
		{
            if (processingGuiUpdate)
            {
                return;
            }
            
            try
            {
                processingGuiUpdate = true;
                // The MethodInfo overload neither checks nor sets the flag.
                SynchronizeGui(invoker, caller, FindMethod(caller.GetType().GetMethods(), methodName, args.Length), args);    
            }
            finally
            {
                processingGuiUpdate = false;
            }
            
		}
		
		public static void SynchronizeGui( ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName, params object[] args )
		{
			SynchronizeGui( invoker, caller, bindings, methodName, false ,args);
		}
		
		/// <summary>
		/// With forceUpdate true the call runs even during another update. Its finally still clears
		/// the flag, so the outer update continues with the flag false.
		/// </summary>
		public static void SynchronizeGui( ISynchronizeInvoke invoker, object caller, BindingFlags bindings, string methodName,bool forceUpdate, params object[] args )
		{
			if ( processingGuiUpdate && !forceUpdate)
			{
				return;
			}
			try
			{
				processingGuiUpdate = true;
				SynchronizeGui( invoker, caller, FindMethod( caller.GetType().GetMethods( bindings ), 
				                                            methodName, args.Length ), args );
			}
			finally
			{
				processingGuiUpdate = false;
			}
		}
		
		/// <summary>
		/// Identical to Synchronize; it never consults processingGuiUpdate.
		/// </summary>
		public static void SynchronizeGui( ISynchronizeInvoke invoker, object caller, MethodInfo method, object[] args )
		{
			ThreadMethodCaller call = new ThreadMethodCaller( caller, method, args );
			ThreadStart del = new ThreadStart( call.CallMethod );
			invoker.Invoke( del, null );
		}
		
		/// <summary>
		/// Flags for the BindingFlags overloads; they include non-public members, which plain
		/// GetMethods() skips.
		/// </summary>
		public static BindingFlags StaticMethodFlags
		{
			get
			{
				return BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
			}
		}
		
		public static BindingFlags InstanceMethodFlags
		{
			get
			{
				return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
			}
		}
	}
}
