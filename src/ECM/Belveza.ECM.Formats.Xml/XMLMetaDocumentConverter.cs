/*
 * Turns each row of a DataTable into a new document with a fresh random Guid and one key per
 * non-null column, with the typed value set directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Data;


namespace Belveza.ECM.Formats.Xml
{
    public static class XMLMetaDocumentConverter
    {
        public static XMLMetaDocument[] FromDataTable(DataTable table)
        {
            List<XMLMetaDocument> docs = new List<XMLMetaDocument>();
            foreach(DataRow row in table.Rows)
            {
                XMLMetaDocument doc = new XMLMetaDocument();
                doc.Guid = Guid.NewGuid().ToString();
                foreach(DataColumn column in table.Columns)
                {
                    object val = row[column.ColumnName];
                    if(val != null && !Convert.IsDBNull(val))
                    {
                        XMLMetaKey mk = new XMLMetaKey();
                        mk.Name = column.ColumnName;
                        mk.NativeValue = val;
                        doc.Metadata.Add(mk);
                    }
                }
                // Rows whose columns are all null or DBNull yield no document, so the result can
                // be shorter than the row count and its indexes need not match rows.
                if (doc.Metadata.Count > 0)
                    docs.Add(doc);
            }
            return docs.ToArray();
        }
    }
}
