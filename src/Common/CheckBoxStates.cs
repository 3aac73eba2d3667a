namespace BackupAgent.Utils.Common
{
	/// <summary>
	/// Summary description for CheckBoxStates.
	/// </summary>
	public enum CheckBoxStates
	{
        /// <summary>
        /// The values are not consecutive, so compare against named values rather than ranges.
        /// </summary>
        Unknown = 0,

        /// <summary>
		/// Unchecked checkbox
		/// </summary>
		Unchecked = 1,

		/// <summary>
		/// Checked
		/// </summary>
		Checked = 2,

		/// <summary>
		/// Underterminated unchecked state
		/// </summary>
		Unproc_Unchecked = 4,

		/// <summary>
		/// Underterminated checked state
		/// </summary>
		Unproc_Checked = 5,

		/// <summary>
		/// Underterminated checked state
		/// </summary>
		Indeterminate = 6,

		/// <summary>
		/// Implicitly checked state
		/// </summary>
		Implicit_Checked = 7
	}
}
