/*
 * Describes one file attached to a document: its main path, an alternative name, an MD5 text, and
 * optional signature and preview paths. In XML the main path is the element text and the others
 * are attributes. GetFileName selects one of these by the FileMembers value and can turn a
 * relative path into one next to the parent document's file.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using Newtonsoft.Json;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaDocumentDocFile
    {
        public enum FileMembers
        {
            AltFile,
            DocFile,
            SigFile,
            PreviewFile
        }

        string m_altFileName = null;
        string m_md5 = null;
        string m_fileName = null;
        XMLMetaDocument m_parentDoc = null;
        string m_previewFile = null;
        string m_sigFile = null;

        /// <summary>
        /// With fullPath, a relative path for any member other than AltFile is combined with the
        /// folder of the parent's FileName, so scan.pdf under a parent loaded from in/a.xml becomes
        /// in/scan.pdf. Rooted paths, AltFile, and cases with no parent or no parent FileName
        /// return the stored value.
        /// </summary>
        public string GetFileName(FileMembers fm, bool fullPath = false)
        {
            string filePath = null;
            if (fm == FileMembers.DocFile)
                filePath = FileName;
            else if (fm == FileMembers.PreviewFile)
                filePath = PreviewFile;
            else if (fm == FileMembers.SigFile)
                filePath = SigFile;
            else if (fm == FileMembers.AltFile)
                filePath = AltFileName;
            if (!string.IsNullOrEmpty(filePath))
            {
                if (fullPath && fm != FileMembers.AltFile && !Path.IsPathRooted(filePath))
                {
                    var doc = m_parentDoc;
                    if (doc != null)
                    {
                        if (!String.IsNullOrEmpty(doc.FileName))
                        {
                            string path = Path.GetDirectoryName(doc.FileName);
                            filePath = Path.Combine(path, filePath);
                        }
                    }
                }
            }
            return filePath;
        }

        [XmlAttribute("filename")]
        public string AltFileName
        {
            get { return m_altFileName; }
            set { m_altFileName = value; }
        }

        [XmlAttribute("md5")]
        public string MD5
        {
            get { return m_md5; }
            set { m_md5 = value; }
        }

        /// <summary>
        /// JsonIgnore keeps the serializer from following the link back to the parent, which would
        /// loop.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public XMLMetaDocument ParentDoc
        {
            get { return m_parentDoc; }
            set { m_parentDoc = value; }
        }

        [XmlText]
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        [XmlAttribute("previewfile")]
        public string PreviewFile
        {
            get { return m_previewFile; }
            set { m_previewFile = value; }
        }

        [XmlAttribute("sigfile")]
        public string SigFile
        {
            get { return m_sigFile; }
            set { m_sigFile = value; }
        }

        /// <summary>
        /// Shows the alternative name when set, otherwise the main path.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(m_altFileName))
                return m_fileName;
            return m_altFileName;
        }
    }
}
