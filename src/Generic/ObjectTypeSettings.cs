using System;

namespace BackupAgent.Utils.Generic
{
	/// <summary>
	/// Names a type and the assembly that holds it, as settings store them for GenericFactory.
	/// </summary>
	[Serializable]
	public class ObjectTypeSettings
	{
		public string Assembly { get; set; }
		public string Type { get; set; }
	}
}
