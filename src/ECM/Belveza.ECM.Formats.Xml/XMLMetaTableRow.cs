using System;
using System.Xml.Serialization;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaTableRow
    {
        XMLMetaKeyCollection m_values = new XMLMetaKeyCollection();

        [XmlElement("key")]
        public XMLMetaKeyCollection Values
        {
            get { return m_values; }
            set { m_values = value; }
        }
    }
}
