namespace BackupAgent.Utils
{
	/// <summary>
	/// Summary description for IValidator.
	/// </summary>
	public interface IValidator
	{
		/// <summary>
		/// Returns whether data passes the implementer's check.
		/// </summary>
		bool Validate(object data);
	}
}
