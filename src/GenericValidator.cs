/*
 * Compares two byte arrays and returns true only for equal lengths and equal bytes at each index,
 * stopping at the first difference.
 */
namespace BackupAgent.Utils
{
	#region GenericValidator
	public sealed class GenericValidator
	{
		#region Methods
		#region IsBytesEqual
		public static bool IsBytesEqual(byte[] bytes1, byte[] bytes2)
		{
			bool result = bytes1.Length == bytes2.Length;
			if(result)
			{
				for(int i=0;i<bytes1.Length;i++)
				{
					result = bytes1[i] == bytes2[i];
					if(!result)
						break;
				}
			}
			return result; 
		}
		#endregion
		#endregion
	}
	#endregion
}
