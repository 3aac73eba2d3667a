using System;
using System.Globalization;
using System.IO;
using System.Xml;
using BackupAgent.Utils.Text;

namespace BackupAgent.Utils.XML
{
	/// <summary>
	/// Summary description for XMLInterpretter.
	/// </summary>
	public sealed class XMLInterpretter
	{
		/// <summary>
		/// Returns null when the attribute is absent.
		/// </summary>
		public static string GetStringAttribute(XmlNode node, string attribute)
		{
			string value = null;
			XmlAttribute attr = node.Attributes[attribute];
			if (attr != null)
			{
				value = attr.Value;
			}
			return value;
		}
		public static bool GetBooleanAttribute(XmlNode node, string attribute, bool @default)
		{
			bool result = @default;
			XmlAttribute attr = node.Attributes[attribute];
			if (attr != null)
			{
                result = Convert.ToBoolean( attr.Value, CultureInfo.InvariantCulture);
			}
			return result;
		}
		public static int GetIntegerAttribute(XmlNode node, string attribute, int @default)
		{
			int result = @default;
			XmlAttribute attr = node.Attributes[attribute];
			if (attr != null)
			{
                result = Convert.ToInt32( attr.Value, CultureInfo.InvariantCulture );
			}
			return result;
		}
		public static void ClearChildNodes(XmlNode node)
		{
			if (node != null)
			while(node.FirstChild != null)
				node.RemoveChild(node.FirstChild);
		}

        /// <summary>
        /// Passes no parent, so the created chain is not attached to the document.
        /// </summary>
        public static XmlElement CreateElement( XmlDocument document, string path)
        {
            return CreateElement( document, path, null, true);
        }


		/// <summary>
		/// Create a xml element and recursively create all elements in the path of type Node1/Node2/Node3(...)
		/// if certain element already exists just refer to it and skip creation
		/// </summary>
        /// <param name="document">input parameter, an xml document member</param>
		/// <param name="path">path to the element of type Node1/Node2/Node3(...)</param>
        /// <param name="parent">parent of element to be created</param>
		/// <param name="useExisting">use existing element (true) or just disgread it (false)</param>
		/// <returns>an element</returns>
        public static XmlElement CreateElement( XmlDocument document, string path, XmlNode parent, bool useExisting)
        {
            XmlElement tmp = null;
            return CreateElement( document, path, parent, useExisting, true, ref tmp );
        }

        /// <summary>
        /// Create full xml tree for the path
        /// </summary>
        /// <param name="document">input parameter, an xml document member</param>
        /// <param name="path">path to the element of type Node1/Node2/Node3(...)</param>
        /// <param name="parent">input parameter, a parent for the entire path ( can be null )</param>
        /// <param name="useExisting">input parameter, should CreateElement check for the existing nodes or not</param>
        /// <param name="addRoot">input parameter, do we need to add root or not, used to avoid multiple AppendChild calls during recursion</param>
        /// <param name="root">input-output parameter, store the root node of the created tree</param>
        /// <returns>an element, newly created one ( the last one in the path tree )</returns>
        public static XmlElement CreateElement( XmlDocument document, string path, XmlNode parent, bool useExisting, bool addRoot, ref XmlElement root)
        {
            // Builds the path from its last segment upward. Each recursion step creates the parent
            // segment and appends the child to it.
            XmlElement elem = null;
            if (!string.IsNullOrEmpty(path))
            {
                // Existing nodes are looked up only under a given parent. Without a parent, every
                // segment is created new.
                if (useExisting && parent != null)
                    elem = parent.SelectSingleNode(path) as XmlElement;
                if (elem == null)
                {
                    // Path helpers split off the last segment, so "A/B/C" yields name "C" and the
                    // remaining path "A/B" (on Windows "A\B", so the '/' is put back for XPath).
                    string name = Path.GetFileName(path);
                    path = Path.GetDirectoryName(path).Replace('\\', '/');
                    elem = document.CreateElement(name);
                    if (root == null)
                        root = elem;

                    XmlElement realroot = CreateElement( document, path, parent, useExisting, false, ref root );
                    if (realroot != null)
                    {
                        // root moves up to the topmost newly created element; an existing one
                        // already has a parent.
                        if (realroot.ParentNode == null)
                            root = realroot;
                        realroot.AppendChild(elem);
                    }

                    // add root to parent node, we should do it only once, and only when the chain
                    // does not already hang under an existing element
                    if (addRoot && root != null && parent != null && root.ParentNode == null)
                    {
                        // A document may hold only one root element, so its content is cleared
                        // before the new root is appended.
                        if ( parent == document )
                            parent.RemoveAll();
                        parent.AppendChild( root );
                    }
                }
            }
            return elem;
        }
	}
}
