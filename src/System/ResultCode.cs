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
		Failed = -1,
		Success = 0,
		Exception = 1,
		ParametersMiss = 1,
		RuntimeError = 2,
		Initializing = 100,
		CancelClicked,
	}
}
