namespace BackupAgent.Utils.System
{
	/// <summary>
	/// Summary description for ResultCode.
	/// </summary>
	public enum ResultCode
	{
		/// <summary>
		/// Process result codes, with 0 for success.
		/// </summary>
		Success = 0,
		ParametersMiss = 1,
		RuntimeError = 2,
	}
}
