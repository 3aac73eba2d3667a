/*
 * Picks one of two int or string values by a condition; both candidates are evaluated by the
 * caller before the choice.
 */
using System;

namespace BackupAgent.Utils
{
	#region Conditions
	public sealed class Conditions
	{
		#region Iif
		public static int IIF( bool condition, int trueResult, int falseResult )
		{
			if ( !condition )
				return falseResult;
			return trueResult;
		}

		public static String SIF( bool condition, string trueResult, string falseResult )
		{
			if ( !condition )
				return falseResult;
			return trueResult;
		}
		#endregion

	}
	#endregion
}
