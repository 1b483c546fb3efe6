/*
 * Reads a multi-document XML file, a documents root with repeated document elements, into an array
 * with XmlSerializer; each element uses the same mapping as a single XMLMetaDocument.
 */
using System;
using System.IO;
using System.Xml.Serialization;


namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    [XmlRoot("documents")]
    public class XMLMetaDocumentContainer
    {
        XMLMetaDocument[] m_documents = null;

        /// <summary>
        /// Each document element maps straight to an array item with no wrapper element.
        /// </summary>
        [XmlElement("document")]
        public XMLMetaDocument[] Documents
        {
            get { return m_documents; }
            set { m_documents = value; }
        }

        public static XMLMetaDocumentContainer FromFile(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                return FromStream(fs);
            }
        }

        public static XMLMetaDocumentContainer FromStream(Stream stm)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(XMLMetaDocumentContainer));
            return (XMLMetaDocumentContainer)xmlSerializer.Deserialize(stm);
        }
    }
}
