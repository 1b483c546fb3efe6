using System;
using System.ComponentModel;
using System.Linq;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaKeyCollection : BindingList<XMLMetaKey>
    {
        XMLMetaDocument m_parentDoc = null;

        public XMLMetaDocument ParentDoc
        {
            get { return m_parentDoc; }
            set { m_parentDoc = value; }
        }

        public XMLMetaKey GetByName(string name, bool caseSensitive)
        {
            return this.FirstOrDefault((i) => String.Compare(name, i.Name, !caseSensitive) == 0);
        }

        public object GetValue(string name, object defaultValue)
        {
            XMLMetaKey key = GetByName(name, false);
            if (key == null)
                return defaultValue;
            return key.NativeValue;
        }

        public void SetValue(string name, object value)
        {
            XMLMetaKey key = GetByName(name, false);
            if (key == null)
            {
                key = new XMLMetaKey();
                key.Name = name;
                Add(key);
            }
            key.NativeValue = value;
        }
    }
}
