using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace BackupAgent.Utils.XML
{
    /// <summary>
    /// XmlDocument itself is not serializable, so its markup travels in docTxt and the document is
    /// rebuilt afterwards.
    /// </summary>
    [Serializable]
    public class PlainXmlDocument
    {
        [NonSerialized, XmlIgnore]
        private XmlDocument doc;
        private string docTxt;

        /// <summary>
        /// Initializes a new instance of the PlainXmlDocument class. Notice that this constructor returns empty PlainXmlDocument.
        /// Use Document property to get to XmlDocument
        /// </summary>
        public PlainXmlDocument()
        {
            doc = new XmlDocument();
        }

        /// <summary>
        ///  Initializes a new instance of the PlainXmlDocument class with the specified name table.
        /// </summary>
        /// <param name="nt"></param>
        public PlainXmlDocument( XmlNameTable nt )
        {
            doc = new XmlDocument( nt );
        }

        /// <summary>
        /// All work that we need to perform prior to serialization
        /// </summary>
        /// <param name="context"></param>
        [OnSerializing()]
        internal void OnSerializingMethod( StreamingContext context )
        {
            // Captures the current markup just before the fields are written.
            docTxt = doc.InnerXml;
        }

        /// <summary>
        /// All work that we need to perform after desirialization ahs been done
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        internal void OnDeserializedMethod( StreamingContext context )
        {
            // A fresh document is created even when no text was stored, so Document is never null
            // after deserialization.
            doc = new XmlDocument();
            if (!string.IsNullOrEmpty(docTxt))
            {
                // Stops LoadXml from resolving external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(docTxt);
            }
        }

        public XmlDocument Document 
        {
            get { return doc; }
            set { doc = value; }
        }
    }
}
