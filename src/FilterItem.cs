/*
 * A filter entry with a type and text content, plus a list of them that serializes to XML under a
 * FilterItems root.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BackupAgent.Utils
{
	#region FilterItem
	[Serializable]
	public struct FilterItem
	{
		[XmlIgnore]
		FilterItemType type;

		[XmlIgnore]
		string content;

		[XmlAttribute]
		public FilterItemType Type
		{
			get { return type; }
			set { type = value; }
		}

		public string Content
		{
			get { return content; }
			set { content = value; }
		}

		public override string ToString()
		{
			return content;
		}

	} 
	#endregion

	#region FilterItems
	[Serializable]
	[XmlRoot("FilterItems")]
	public class FilterItems : List<FilterItem>
	{
		/// <summary>
		/// Hides the List indexer with a get-only one, though a List&lt;FilterItem&gt; reference
		/// can still set items.
		/// </summary>
		public new FilterItem this[int index]
		{
			get { return base[index]; }
		}
	} 
	#endregion

}
