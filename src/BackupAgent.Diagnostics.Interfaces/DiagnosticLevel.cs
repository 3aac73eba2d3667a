namespace BackupAgent.Diagnostics.Interfaces
{
	/// <summary>
	/// How important a diagnostic message is.
	/// </summary>
	public enum DiagnosticLevel
	{
		Error,
		Verbose
	}
}
