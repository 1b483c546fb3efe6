/*
 * Bindable list of metadata documents; the list constructor wraps the given list rather than
 * copying it, so changes show in both.
 */
using System.Collections.Generic;
using System.ComponentModel;


namespace Belveza.ECM.Formats.Xml
{
    public class XMLMetaDocumentCollection : BindingList<XMLMetaDocument>
    {
        public XMLMetaDocumentCollection()
        {

        }

        public XMLMetaDocumentCollection(IList<XMLMetaDocument> list) : base(list)
        {

        }
    }
}
