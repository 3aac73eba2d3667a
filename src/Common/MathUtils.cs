/*
 * Integer powers by repeated squaring: each call squares the result for power/2 and multiplies
 * once more by basis when power is odd.
 */
namespace BackupAgent.Utils.Common
{
	#region MathUtils
	public sealed class MathUtils
	{
		#region Construction
		private MathUtils()
		{
		} 
		#endregion

		#region Methods
		#region Power
		/// <summary>
		/// A zero basis returns 0 for every power, including 0; a power of 0 or less gives 1.
		/// Example: Power(3,5) squares Power(3,2)=9 to 81, then multiplies by 3 to give 243.
		/// </summary>
		public static int	Power(int basis, int power)
		{
			if(basis == 0)
				return 0;

			int result = 1;
			if(power > 0)
			{
				result = basis;
				if(power > 1)
				{
					int n = power/2;
					result = Power(basis, n);
					result *= result;
					if((power&1) == 1)
						result *= basis;
				}
			}

			return result;
		}

		/// <summary>
		/// Same steps for a double basis.
		/// </summary>
		public static double	Power(double basis, int power)
		{
			if(basis == 0)
				return 0;

			double result = 1;
			if(power > 0)
			{
				result = basis;
				if(power > 1)
				{
					int n = power/2;
					result = Power(basis, n);
					result *= result;
					if((power&1) == 1)
						result *= basis;
				}
            }

			return result;
		} 
		#endregion
		#endregion
	} 
	#endregion
}
