/*
 * Counts items by enumerating a container; anything that isn't IEnumerable, null included, counts
 * as 0.
 */
using System.Collections;

namespace BackupAgent.Utils.Generic
{
	public class EnumerableHelper
	{
		public static int GetEnumerableCount(object container)
		{
			int result = 0;
			IEnumerable enumerable = container as IEnumerable;

			if (enumerable != null)
			{
				IEnumerator enumerator = enumerable.GetEnumerator();
				while(enumerator.MoveNext())
					result++;
			}
			return result;
		}
	}
}
