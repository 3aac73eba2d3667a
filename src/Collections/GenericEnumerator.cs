/*
 * Wraps an IEnumerator and forwards Reset, Current and MoveNext to it through virtual members, so
 * a subclass can change any of these steps.
 */
using System.Collections;

namespace BackupAgent.Utils.Collections
{
	public abstract class GenericEnumerator : IGenericEnumerator, IEnumerator, IEnumerable 
	{
		#region Construction
		public GenericEnumerator(IEnumerator enumerator)
		{
			this.Enumerator = enumerator;
		}
		#endregion

		protected readonly IEnumerator Enumerator;

		#region IEnumerator Members
		public virtual void Reset()
		{
			Enumerator.Reset();
		}

		public virtual object Current
		{
			get{return Enumerator.Current;}
		}

		public virtual bool MoveNext()
		{
			return Enumerator.MoveNext();
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns the wrapper itself, not a fresh enumerator, so a foreach over it shares and
		/// continues the inner enumerator's position.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this;
		}
		#endregion

	}
}
