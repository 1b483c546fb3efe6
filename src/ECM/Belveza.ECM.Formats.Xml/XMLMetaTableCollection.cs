using System;
using System.ComponentModel;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaTableCollection : BindingList<XMLMetaTable>
    {
    }
}
