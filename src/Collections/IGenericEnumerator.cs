using System.Collections;

namespace BackupAgent.Utils.Collections
{
	/// <summary>
	/// An enumerator that is its own enumerable.
	/// </summary>
	public interface IGenericEnumerator : IEnumerator, IEnumerable
	{
	}
}
