/*
 * Models one metadata document: named keys, optional tables of rows, attached document files and a
 * few descriptive fields. It moves that document between XML, JSON, DataRow, dictionary and file
 * forms. XmlSerializer attributes on the properties define the XML shape, while the internal path
 * in FromStream parses only a smaller subset by hand. The constructor links the file and key
 * collections back to this document, so each attached file can resolve relative paths against
 * FileName once FromFile has set it. BuildUniqueId and EnsureGuid fill the identifiers that
 * SaveToDir uses to name its output.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using Newtonsoft.Json;


namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    [XmlRoot("document")]
    public class XMLMetaDocument
    {
        XMLMetaDocumentDocFileCollection m_docFiles = new XMLMetaDocumentDocFileCollection();
        XMLMetaKeyCollection m_metadata = new XMLMetaKeyCollection();
        XMLMetaTableCollection m_tables = new XMLMetaTableCollection();
        DateTime? m_date = null;
        DateTime? m_insertDate = null;
        string m_fullText = null;
        string m_guid = null;
        string m_maskId = null;
        string m_memo = null;
        string m_shortName = null;
        /// <summary>
        /// Path the document was loaded from; kept out of XML, and the base for resolving relative
        /// attached file paths.
        /// </summary>
        string m_fileName = null;
        string m_ownerName = null;
        string m_uniqueId = null;

        public XMLMetaDocument()
        {
            // Links both collections to this document so entries added later get it as parent; the
            // Tables collection is not linked here.
            m_docFiles.ParentDoc = this;
            m_metadata.ParentDoc = this;
        }

        public void EnsureGuid()
        {
            // Keeps an existing id; only a null or empty one is replaced by a new random GUID
            // string.
            if (String.IsNullOrEmpty(m_guid))
            {
                m_guid = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Joins the values of the given keys with underscores, in the order given, and stores the
        /// result as UniqueId, which SaveToDir falls back to for naming. For fields A and B holding
        /// 12 and X7 the result is 12_X7; a null value contributes an empty part, giving 12_ when B
        /// is null.
        /// </summary>
        public string BuildUniqueId(string[] fieldNames)
        {
            List<string> arr = new List<string>();
            for (int i = 0; i < fieldNames.Length; i++)
            {
                object v = Metadata.GetValue(fieldNames[i], "");
                if (v == null)
                    arr.Add("");
                else
                    arr.Add(v.ToString());
            }
            m_uniqueId = String.Join("_", arr.ToArray());
            return m_uniqueId;
        }

        /// <summary>
        /// Applies the static cleanup to the string-typed values of the top-level keys and of every
        /// key in every table row; values of other types are left as they are.
        /// </summary>
        public void CleanupLowLevel()
        {
            foreach (XMLMetaKey key in Metadata)
            {
                if (key.NativeValue is string nv)
                {
                    key.NativeValue = CleanupLowLevel(nv);
                }
            }

            foreach (XMLMetaTable table in Tables)
            {
                foreach (XMLMetaTableRow row in table.Rows)
                {
                    foreach (XMLMetaKey key in row.Values)
                    {
                        if (key.NativeValue is string nv)
                        {
                            key.NativeValue = CleanupLowLevel(nv);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the file name in this order: the given name, Guid, UniqueId, then a fresh GUID
        /// that is also stored on the document, so a later call reuses it.
        /// </summary>
        public string SaveToDir(string dirPath, string fileName = null, bool asJson = false)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                if (!String.IsNullOrEmpty(m_guid))
                    fileName = m_guid;
                else if (!String.IsNullOrEmpty(m_uniqueId))
                    fileName = m_uniqueId;
                else
                {
                    m_guid = System.Guid.NewGuid().ToString();
                    fileName = m_guid;
                }
            }
            // An extension is added only when the name has none; a unique id like 12.5_A already
            // counts as having the extension .5_A, so nothing is appended.
            string fileExt = Path.GetExtension(fileName);
            if (String.IsNullOrEmpty(fileExt))
            {
                if (asJson)
                    fileName += ".json";
                else
                    fileName += ".xml";
            }
            // Save decides the format from the final extension, so asJson only matters when it
            // supplies that extension; a given name ending in .xml is written as XML even with
            // asJson true.
            string path = Path.Combine(dirPath, fileName);
            Save(path);
            return path;
        }


        /// <summary>
        /// XmlIgnore keeps this out of the XML output, but the JSON serializer still writes it.
        /// </summary>
        [XmlIgnore]
        public string FileName
        {
            get { return m_fileName; }
            set { m_fileName = value; }
        }

        [XmlIgnore]
        public DateTime? InsertDate
        {
            get { return m_insertDate; }
            set { m_insertDate = value; }
        }

        /// <summary>
        /// Replaces each character below code 32, including tab, carriage return and line feed,
        /// with a space, so the length is unchanged: a, tab, b becomes a b. Null input gives an
        /// empty string.
        /// </summary>
        public static string CleanupLowLevel(string str)
        {
            StringBuilder sb = new StringBuilder();
            if (str != null)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];
                    if (c < 32)
                    {
                        sb.Append(' ');
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only reports whether the content has a single or multi document root; it does not check
        /// the keys.
        /// </summary>
        public static bool IsValidFile(string fileName, ref bool multipleDocuments)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                return IsValidFile(fs, ref multipleDocuments);
            }
        }

        public static bool IsValidFile(Stream stm, ref bool multipleDocuments)
        {
            bool valid = false;
            // Reset first so the flag is false whenever the result is false.
            multipleDocuments = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(stm);
                string singleElement = "document";
                string multipleElements = "documents/document";
                // Accepts a document root, or a documents root with at least one document child;
                // only the second case sets multipleDocuments.
                XmlNode xmlSingleDoc = doc.SelectSingleNode(singleElement);
                if (xmlSingleDoc == null)
                {
                    xmlSingleDoc = doc.SelectSingleNode(multipleElements);
                    multipleDocuments = xmlSingleDoc != null;
                }
                valid = xmlSingleDoc != null;
            }
            catch (Exception)
            {

            }
            // Any load or parse exception is swallowed above and leaves the result false.
            return valid;
        }

        /// <summary>
        /// Goes through SetMetaKey, so keys differing only in case merge into one with the later
        /// pair winning, and single-item arrays are unwrapped.
        /// </summary>
        public static XMLMetaDocument FromDictionary(Dictionary<string, object> dic)
        {
            XMLMetaDocument nd = new XMLMetaDocument();
            foreach(KeyValuePair<string, object> pair in dic)
            {
                nd.SetMetaKey(pair.Key, pair.Value);
            }
            return nd;
        }

        /// <summary>
        /// Uses XmlSerializer, then records the path so relative attached file paths resolve
        /// against the file's folder.
        /// </summary>
        public static XMLMetaDocument FromFile(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                XMLMetaDocument doc = FromStream(fs, fileName, false, false);
                doc.FileName = fileName;
                return doc;
            }
        }

        /// <summary>
        /// Copies every non-null column of the row as a key. When rowIdColumn is given and the row
        /// belongs to a DataSet, each other table with that column becomes a named table holding
        /// the rows whose column equals this row's id.
        /// </summary>
        public static XMLMetaDocument FromDataRow(DataRow row, string rowIdColumn = null)
        {
            XMLMetaDocument doc = new XMLMetaDocument();

            foreach(DataColumn column in row.Table.Columns)
            {
                object o = row[column.ColumnName];
                if (!Convert.IsDBNull(o))
                    doc.Metadata.SetValue(column.ColumnName, o);
            }

            if (!String.IsNullOrEmpty(rowIdColumn))
            {
                DataSet ds = row.Table.DataSet;
                if (ds != null)
                {
                    foreach(DataTable table in ds.Tables)
                    {
                        if (table.Equals(row.Table))
                            continue;

                        XMLMetaTable xmlTable = new XMLMetaTable()
                        {
                            Name = table.TableName
                        };

                        if (table.Columns.Contains(rowIdColumn))
                        {
                            string id = Convert.ToString(row[rowIdColumn]);
                            // The id goes into the filter as a quoted literal with single quotes
                            // doubled, so O'Neil gives Id = 'O''Neil'.
                            DataRow[] rows = table.Select(rowIdColumn + " = '" + id.Replace("'", "''") + "'");
                            foreach(DataRow r in rows)
                            {
                                XMLMetaTableRow xmlRow = new XMLMetaTableRow();
                                foreach(DataColumn column in table.Columns)
                                {
                                    object o = r[column.ColumnName];
                                    if (!Convert.IsDBNull(o))
                                    {
                                        xmlRow.Values.SetValue(column.ColumnName, o);
                                    }
                                }
                                xmlTable.Rows.Add(xmlRow);
                            }
                        }

                        // Tables without matching rows, including ones lacking the id column, are
                        // left out.
                        if (xmlTable.Rows.Count > 0)
                            doc.Tables.Add(xmlTable);
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// By default XmlSerializer reads the full attribute-defined shape and requireMetaElement
        /// is not consulted. The internal path reads only the key attributes, the root id attribute
        /// and the file elements.
        /// </summary>
        public static XMLMetaDocument FromStream(Stream stm, string fileName = null, bool requireMetaElement = false, bool useInternalSerialization = false)
        {

            if (!useInternalSerialization)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(XMLMetaDocument));
                return (XMLMetaDocument)xmlSerializer.Deserialize(stm);
            }

            XMLMetaDocument nd = new XMLMetaDocument();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(stm);

            XmlElement root = doc.DocumentElement;

            XmlElement metaElement = root.SelectSingleNode("metadata") as XmlElement;
            // Only the internal path can fail for a missing metadata element; otherwise the
            // document simply has no keys.
            if (metaElement == null && requireMetaElement)
                throw new Exception("Cannot find metadata element");

            // GetAttribute returns an empty string for a missing attribute, hence the emptiness
            // test below rather than a null test.
            String docGuid = root.GetAttribute("id");

            if (metaElement != null)
            {
                foreach (XmlNode nk in metaElement.SelectNodes("key"))
                {
                    XmlElement ek = nk as XmlElement;
                    if (ek == null)
                        continue;

                    XMLMetaKey k = new XMLMetaKey();
                    k.Name = ek.GetAttribute("name");
                    k.Type = ek.GetAttribute("type");
                    // Each attribute is copied as text; the value goes into Value, not the typed
                    // value.
                    k.Value = ek.GetAttribute("value");

                    nd.Metadata.Add(k);
                }
            }

            if (!String.IsNullOrEmpty(docGuid))
                nd.Guid = docGuid;

            // All three element names fill DocFiles, in this order, so docfile entries come before
            // docfilename and filename ones.
            string[] docFileElements = new[] { "docfile", "docfilename", "filename" };
            foreach (string elementName in docFileElements)
            {
                foreach (XmlNode nf in root.SelectNodes(elementName))
                {
                    XmlElement ef = nf as XmlElement;
                    if (ef == null)
                        continue;
                    XMLMetaDocumentDocFile dfile = new XMLMetaDocumentDocFile()
                    {
                        AltFileName = ef.GetAttribute("filename"),
                        MD5 = ef.GetAttribute("md5"),
                        FileName = ef.InnerText
                    };
                    nd.DocFiles.Add(dfile);
                }
            }

            return nd;
        }

        /// <summary>
        /// Gives access to the first attached file; setting this or DocFile creates that entry when
        /// the list is empty. XmlSerializer reads altfilename and docfilename into it, but because
        /// ShouldSerialize returns false it never writes them, so the output uses docfile elements
        /// only.
        /// </summary>
        [XmlElement("altfilename")]
        public string AltFile
        {
            get
            {
                if (DocFiles.Count > 0)
                    return DocFiles[0].AltFileName;
                return null;
            }
            set
            {
                if (DocFiles.Count == 0)
                    DocFiles.Add(new XMLMetaDocumentDocFile()
                    {
                        AltFileName = value
                    });
                else
                    DocFiles[0].AltFileName = value;
            }
        }

        public bool ShouldSerializeAltFile() => false;

        [XmlElement("date")]
        public string DateString
        {
            get
            {
                // Fourteen-digit timestamp, year first down to seconds; null when no date is set,
                // which omits the element.
                return m_date.HasValue ? m_date.Value.ToString("yyyyMMddHHmmss") : null;
            }
            set
            {
                // ParseExact with a null provider uses the current culture and throws on any text
                // not matching the pattern exactly.
                m_date = DateTime.ParseExact(value, "yyyyMMddHHmmss", null);
            }
        }

        [XmlIgnore]
        public DateTime? Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        [XmlElement("docfilename")]
        public string DocFile
        {
            get
            {
                if (DocFiles.Count > 0)
                    return DocFiles[0].FileName;
                return null;
            }
            set
            {
                if (DocFiles.Count == 0)
                    DocFiles.Add(new XMLMetaDocumentDocFile()
                    {
                        FileName = value
                    });
                else
                    DocFiles[0].FileName = value;
            }
        }

        public bool ShouldSerializeDocFile() => false;

        [XmlElement("docfile")]
        public XMLMetaDocumentDocFileCollection DocFiles
        {
            get { return m_docFiles; }
            set { m_docFiles = value; }
        }

        [XmlElement("fulltext")]
        public string FullText
        {
            get { return m_fullText; }
            set { m_fullText = value; }
        }

        [XmlElement("guid")]
        public string Guid
        {
            get { return m_guid; }
            set { m_guid = value; }
        }

        [XmlElement("maskid")]
        public string MaskId
        {
            get { return m_maskId; }
            set { m_maskId = value; }
        }

        [XmlElement("memo")]
        public string Memo
        {
            get { return m_memo; }
            set { m_memo = value; }
        }

        /// <summary>
        /// Serialized as a metadata element wrapping one key element per entry.
        /// </summary>
        [XmlArray("metadata")]
        [XmlArrayItem("key")]
        public XMLMetaKeyCollection Metadata
        {
            get { return m_metadata; }
            set { m_metadata = value; }
        }

        [XmlElement("ownername")]
        public string OwnerName
        {
            get { return m_ownerName; }
            set { m_ownerName = value; }
        }

        [XmlElement("shortname")]
        public string ShortName
        {
            get { return m_shortName; }
            set { m_shortName = value; }
        }

        [XmlElement("table")]
        public XMLMetaTableCollection Tables
        {
            get { return m_tables; }
            set { m_tables = value; }
        }

        [XmlElement("uniqueid")]
        public string UniqueId
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }

        public bool HasMetaData => Metadata.Count > 0;

        /// <summary>
        /// Create truncates an existing file; a .json extension, compared case-insensitively,
        /// selects JSON, and any other extension selects XML.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                bool asJson = false;
                string fileExt = Path.GetExtension(fileName);
                if (String.Compare(fileExt, ".json", true) == 0)
                    asJson = true;
                Save(fs, asJson);
            }
        }

        public void Save(Stream stm, bool asJson = false)
        {
            if (asJson)
            {
                // Newtonsoft serializes the public properties, including FileName and InsertDate,
                // which XML omits; ParentDoc on the file entries is excluded.
                string json = JsonConvert.SerializeObject(this);
                // Disposing the writer closes the caller's stream in the JSON branch, while the
                // XML branch leaves it open.
                using (StreamWriter tw = new StreamWriter(stm, Encoding.UTF8))
                {
                    tw.Write(json);
                }
            }
            else
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(XMLMetaDocument));
                xmlSerializer.Serialize(stm, this);
            }
        }

        /// <summary>
        /// Finds the key by case-insensitive name, adds it when absent, then sets its typed value.
        /// A one-element array is stored as its single element, so new[] { "x" } stores x; longer
        /// or empty arrays are stored as they are.
        /// </summary>
        public void SetMetaKey(string key, object data)
        {
            if (data is Array arr)
            {
                if (arr.Length == 1)
                {
                    data = arr.GetValue(0);
                }
            }

            // SingleOrDefault throws if two existing keys already match case-insensitively.
            XMLMetaKey mkey = Metadata.SingleOrDefault((i) => String.Compare(key, i.Name, true) == 0);
            if (mkey == null)
            {
                mkey = new XMLMetaKey();
                mkey.Name = key;
                Metadata.Add(mkey);
            }
            mkey.NativeValue = data;
        }
    }
}
