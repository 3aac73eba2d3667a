/*
 * Formats a byte count as text with one decimal place and the largest of B, KB, MB or GB that the
 * count exceeds.
 */
using System;

namespace BackupAgent.Utils.IO
{
	public class Format
	{
		static public string GetHumanSize(Int64 size)
		{
			Double resultSize = size;
			string res;
			// The limits are strict: 1024 stays 1024.0B, while 1536 gives 1.5KB. The decimal
			// separator follows the current culture.
			if (size > 1024)
			{
				if (size > 1048576)
				{
					if (size > 1073741824)
					{
						resultSize = size/1073741824.0;
                        res = String.Format("{0}GB", resultSize.ToString("f1"));
					}
					else
					{
						resultSize = size/1048576.0;
						res = String.Format("{0}MB", resultSize.ToString("f1"));
					}
				}
				else
				{
					resultSize = size/1024.0;
					res = String.Format("{0}KB", resultSize.ToString("f1"));
				}
			}
			else
			{
				res = String.Format("{0}B", resultSize.ToString("f1"));
			}

			

			return res;
		}
	}
}
