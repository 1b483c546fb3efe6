using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaTable
    {
        string m_name = null;
        BindingList<XMLMetaTableRow> m_rows = new BindingList<XMLMetaTableRow>();

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlElement("row")]
        public BindingList<XMLMetaTableRow> Rows
        {
            get { return m_rows; }
            set { m_rows = value; }
        }
    }
}
