/*
 * Checks XMLInterpretter, covering CreateElement building slash-separated paths under an element,
 * under the document or unattached. It also covers the attribute getters with defaults and
 * ClearChildNodes. Finally it checks that PlainXmlDocument keeps its XML through BinaryFormatter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using BackupAgent.Utils.XML;
using Xunit;

namespace BackupAgent.Utils.Tests
{
	public class XmlTests
	{
		/// <summary>
		/// Parses the given text into a new document for one test.
		/// </summary>
		private static XmlDocument Load( string xml )
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( xml );
			return doc;
		}

		[Fact]
		public void CreateElementBuildsAPathAndReusesWhatExists()
		{
			XmlDocument doc = Load( "<root/>" );

			// With reuse on, missing steps are created and the deepest element is returned.
			XmlElement c = XMLInterpretter.CreateElement( doc, "A/B/C", doc.DocumentElement, true );
			Assert.Equal( "C", c.Name );
			Assert.Equal( "<root><A><B><C /></B></A></root>", doc.OuterXml );

			// A and B already exist, so only D is added beside C.
			XMLInterpretter.CreateElement( doc, "A/B/D", doc.DocumentElement, true );
			Assert.Equal( "<root><A><B><C /><D /></B></A></root>", doc.OuterXml );

			XMLInterpretter.CreateElement( doc, "A/E", doc.DocumentElement, true );
			Assert.Equal( "<root><A><B><C /><D /></B><E /></A></root>", doc.OuterXml );
		}

		[Fact]
		public void CreateElementWithoutReuseOrParent()
		{
			XmlDocument doc = Load( "<root><A/></root>" );
			// With reuse off, the whole path is built again, giving a second A beside the first.
			XMLInterpretter.CreateElement( doc, "A/B", doc.DocumentElement, false );
			Assert.Equal( "<root><A /><A><B /></A></root>", doc.OuterXml );

			// With no parent the chain is made by the document but not attached, so its XML is
			// unchanged and the returned element's parent is X.
			XmlElement loose = XMLInterpretter.CreateElement( doc, "X/Y" );
			Assert.Equal( "X", loose.ParentNode.Name );
			Assert.Equal( "<root><A /><A><B /></A></root>", doc.OuterXml );
		}

		[Fact]
		public void CreateElementUnderTheDocumentReplacesItsRoot()
		{
			XmlDocument doc = Load( "<old/>" );
			// Passing the document as parent makes the first step the new root in place of the old
			// one.
			XMLInterpretter.CreateElement( doc, "new/child", doc, true );
			Assert.Equal( "<new><child /></new>", doc.OuterXml );
		}

		[Fact]
		public void AttributesWithDefaultsAndClearChildNodes()
		{
			XmlDocument doc = Load( "<job enabled=\"True\" retries=\"3\" name=\"daily\"><a/><b/></job>" );
			XmlNode job = doc.DocumentElement;

			Assert.True( XMLInterpretter.GetBooleanAttribute( job, "enabled", false ) );
			// Missing attributes return the given default, while a missing string attribute gives
			// null.
			Assert.True( XMLInterpretter.GetBooleanAttribute( job, "missing", true ) );
			Assert.Equal( 3, XMLInterpretter.GetIntegerAttribute( job, "retries", 1 ) );
			Assert.Equal( 1, XMLInterpretter.GetIntegerAttribute( job, "missing", 1 ) );
			Assert.Equal( "daily", XMLInterpretter.GetStringAttribute( job, "name" ) );
			Assert.Null( XMLInterpretter.GetStringAttribute( job, "missing" ) );

			XMLInterpretter.ClearChildNodes( job );
			Assert.False( job.HasChildNodes );
			// A null node is accepted without throwing.
			XMLInterpretter.ClearChildNodes( null );
		}

		[Fact]
		public void PlainXmlDocumentSurvivesBinarySerialization()
		{
			PlainXmlDocument plain = new PlainXmlDocument();
			plain.Document.LoadXml( "<profile name=\"home\"><folder>C:\\Data</folder></profile>" );
			PlainXmlDocument empty = new PlainXmlDocument();

			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			// Two objects go into one stream and are read back in the same order.
			formatter.Serialize( stream, plain );
			formatter.Serialize( stream, empty );
			stream.Position = 0;

			Assert.Equal( plain.Document.OuterXml, ( (PlainXmlDocument)formatter.Deserialize( stream ) ).Document.OuterXml );
			// An empty document comes back with no child nodes.
			Assert.False( ( (PlainXmlDocument)formatter.Deserialize( stream ) ).Document.HasChildNodes );
		}
	}
}
