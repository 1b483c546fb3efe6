using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace Belveza.ECM.Formats.Xml.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ConvertFromJsonGivesDottedKeysAndTables()
        {
            string json = "{\"Name\":\"A\",\"Skip\":null,\"Addr\":{\"City\":\"Rome\",\"Phones\":[{\"No\":\"1\"}]},"
                + "\"Items\":[{\"Qty\":2,\"Part\":{\"No\":\"X1\"}}]}";

            XMLMetaDocument doc = Assert.IsType<XMLMetaDocument>(XMLMetaJsonConverter.ConvertFromJson(json));

            Assert.Equal(2, doc.Metadata.Count);
            Assert.Equal("A", doc.Metadata.GetValue("Name", null));
            Assert.Equal("Rome", doc.Metadata.GetValue("Addr.City", null));
            Assert.Null(doc.Metadata.GetByName("Skip", true));
            Assert.Equal(2, doc.Tables.Count);
            Assert.Equal("Addr.Phones", doc.Tables[0].Name);
            Assert.Equal("1", Assert.Single(doc.Tables[0].Rows).Values.GetValue("No", null));
            XMLMetaTable table = doc.Tables[1];
            Assert.Equal("Items", table.Name);
            XMLMetaTableRow row = Assert.Single(table.Rows);
            Assert.Equal(2L, row.Values.GetValue("Qty", null));
            Assert.Equal("X1", row.Values.GetValue("Part.No", null));

            var docs = Assert.IsType<List<XMLMetaDocument>>(XMLMetaJsonConverter.ConvertFromJson("[{\"a\":1},{\"a\":2}]"));
            Assert.Equal(2L, docs[1].Metadata.GetValue("a", null));
        }

        [Fact]
        public void DocumentsFromDictionaryDataRowAndDataTable()
        {
            XMLMetaDocument fromDic = XMLMetaDocument.FromDictionary(new Dictionary<string, object>() { { "A", 1.5m } });
            Assert.Equal(1.5m, fromDic.Metadata.GetValue("A", null));

            DataSet ds = new DataSet();
            DataTable docs = ds.Tables.Add("Docs");
            docs.Columns.Add("Id", typeof(int));
            docs.Columns.Add("Name", typeof(string));
            docs.Rows.Add(1, DBNull.Value);
            docs.Rows.Add(DBNull.Value, DBNull.Value);
            DataTable lines = ds.Tables.Add("Lines");
            lines.Columns.Add("Id", typeof(int));
            lines.Columns.Add("Qty", typeof(int));
            lines.Rows.Add(1, 5);
            lines.Rows.Add(2, 7);

            XMLMetaDocument doc = XMLMetaDocument.FromDataRow(docs.Rows[0], "Id");
            Assert.Equal(1, doc.Metadata.GetValue("Id", null));
            Assert.Null(doc.Metadata.GetByName("Name", true));
            XMLMetaTable table = Assert.Single(doc.Tables);
            Assert.Equal("Lines", table.Name);
            Assert.Equal(5, Assert.Single(table.Rows).Values.GetValue("Qty", null));

            XMLMetaDocument fromTable = Assert.Single(XMLMetaDocumentConverter.FromDataTable(docs));
            Assert.Equal(1, fromTable.Metadata.GetValue("Id", null));
        }

        [Fact]
        public void EasyImpExportWritesOneLineADocument()
        {
            XMLMetaDocument a = new XMLMetaDocument();
            a.SetMetaKey("Name", "x");
            a.SetMetaKey("Date", new DateTime(2026, 1, 2));
            a.SetMetaKey("Amount", 3.5m);
            XMLMetaDocument b = new XMLMetaDocument();
            b.SetMetaKey("NAME", "y");
            b.SetMetaKey("Rate", 0.25d);
            MemoryStream ms = new MemoryStream();

            EasyImpFileExporter.Export(new XMLMetaDocumentCollection(new[] { a, b }), ms);

            string text = new StreamReader(new MemoryStream(ms.ToArray()), Encoding.UTF8).ReadToEnd();
            Assert.Equal("^x^,^02.01.2026^,^3.50^,^^" + Environment.NewLine + "^y^,^^,^^,^0.25^" + Environment.NewLine, text);
        }
    }
}
