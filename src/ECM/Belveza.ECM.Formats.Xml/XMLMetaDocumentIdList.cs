/*
 * Keeps a set of ids backed by a UTF-8 text file with one id per line. The constructor loads
 * existing lines, collapsing duplicates, and AppendId adds to both the set and the file.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Belveza.ECM.Formats.Xml
{
    public class XMLMetaDocumentIdList
    {
        private Dictionary<string, bool> m_idList = new Dictionary<string, bool>();
        private string m_fileName = null;

        public XMLMetaDocumentIdList(string fileName)
        {
            m_fileName = fileName;
            if (File.Exists(fileName))
            {

                using (StreamReader tr = new StreamReader(fileName, Encoding.UTF8))
                {
                    while (true)
                    {
                        string line = tr.ReadLine();
                        if (line == null)
                            break;
                        m_idList[line] = true;
                    }
                }
            }
        }

        public bool HasId(string id)
        {
            return m_idList.ContainsKey(id);
        }

        /// <summary>
        /// The line is written even when the id is already known, so callers check HasId first to
        /// keep repeats out of the file.
        /// </summary>
        public void AppendId(string id)
        {
            m_idList[id] = true;
            File.AppendAllLines(m_fileName, new[] { id }, Encoding.UTF8);
        }
    }
}
