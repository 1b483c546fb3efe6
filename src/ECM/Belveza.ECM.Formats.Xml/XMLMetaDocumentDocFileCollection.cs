/*
 * Keeps every added or replaced file entry pointing at the owning document.
 */
using System.ComponentModel;
using System;

using System.Xml.Serialization;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaDocumentDocFileCollection : BindingList<XMLMetaDocumentDocFile>
    {
        /// <summary>
        /// Setting it does not update entries already in the list, so it must be set before items
        /// are added, as the document constructor does.
        /// </summary>
        XMLMetaDocument m_parentDoc = null;

        public XMLMetaDocument ParentDoc
        {
            get { return m_parentDoc; }
            set
            {
                m_parentDoc = value;
            }
        }

        /// <summary>
        /// Add also passes through here, so every insertion route sets the parent.
        /// </summary>
        protected override void InsertItem(int index, XMLMetaDocumentDocFile item)
        {
            base.InsertItem(index, item);
            item.ParentDoc = m_parentDoc;

        }

        protected override object AddNewCore()
        {
            XMLMetaDocumentDocFile df = base.AddNewCore() as XMLMetaDocumentDocFile;

            if (df != null)
                df.ParentDoc = m_parentDoc;
            return df;

        }

        protected override void SetItem(int index, XMLMetaDocumentDocFile item)
        {
            base.SetItem(index, item);
            item.ParentDoc = m_parentDoc;
        }
    }
}
