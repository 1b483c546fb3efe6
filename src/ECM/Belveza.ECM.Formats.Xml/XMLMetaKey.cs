using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaKey
    {
        string m_name = null;
        string m_type = null;
        string m_value = null;
        object m_nativeValue = null;

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get { return m_type; }
            set
            {
                m_type = value;
                m_nativeValue = null;
            }
        }

        [XmlAttribute("value")]
        public string Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_nativeValue = null;
            }
        }

        [XmlIgnore]
        public object NativeValue
        {
            get
            {
                if (m_nativeValue != null)
                    return m_nativeValue;
                System.Type type = String.IsNullOrEmpty(m_type) ? null : System.Type.GetType(m_type, false);
                if (type == null || !typeof(IConvertible).IsAssignableFrom(type))
                    return m_value;
                return Convert.ChangeType(m_value, type, CultureInfo.InvariantCulture);
            }
            set
            {
                m_type = value == null ? null : value.GetType().FullName;
                m_value = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                m_nativeValue = value;
            }
        }
    }
}
