using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Belveza.ECM.Formats.Xml.Tests
{
    public class XMLMetaDocumentTests
    {
        [Fact]
        public void FromStreamOwnReaderReadsIdKeysAndDocFiles()
        {
            string path = TestFiles.Write("meta.xml", "<document id=\"g1\"><metadata>"
                + "<key name=\"Count\" type=\"System.Int64\" value=\"42\"/><key name=\"Title\" value=\"abc\"/></metadata>"
                + "<docfile filename=\"orig.pdf\" md5=\"m1\">a.pdf</docfile><docfilename>b.pdf</docfilename><filename>c.pdf</filename></document>");

            XMLMetaDocument doc;
            using (FileStream fs = File.OpenRead(path))
            {
                doc = XMLMetaDocument.FromStream(fs, path, true, true);
            }

            Assert.Equal("g1", doc.Guid);
            Assert.Equal(42L, doc.Metadata.GetValue("Count", null));
            Assert.Equal("abc", doc.Metadata.GetValue("Title", null));
            Assert.Equal(new[] { "a.pdf", "b.pdf", "c.pdf" }, doc.DocFiles.Select((f) => f.FileName));
            Assert.Equal("orig.pdf", doc.DocFiles[0].AltFileName);
            Assert.Equal("m1", doc.DocFiles[0].MD5);

            string noMetadata = TestFiles.Write("meta.xml", "<document id=\"g2\"/>");
            using (FileStream fs = File.OpenRead(noMetadata))
            {
                Assert.Throws<Exception>(() => XMLMetaDocument.FromStream(fs, noMetadata, true, true));
            }
        }

        [Fact]
        public void HelpersKeepGuidBuildUniqueIdCleanupAndSetKeys()
        {
            XMLMetaDocument doc = new XMLMetaDocument() { Guid = "g1" };
            doc.EnsureGuid();
            Assert.Equal("g1", doc.Guid);

            doc.SetMetaKey("Name", "old");
            doc.SetMetaKey("NAME", new[] { "a\tb" });
            doc.SetMetaKey("No", 7L);
            Assert.Equal(2, doc.Metadata.Count);
            Assert.Equal("a\tb", doc.Metadata.GetValue("Name", null));
            Assert.Equal("7__a\tb", doc.BuildUniqueId(new[] { "No", "Missing", "Name" }));

            XMLMetaTableRow row = new XMLMetaTableRow();
            row.Values.SetValue("Line", "c\nd");
            XMLMetaTable table = new XMLMetaTable() { Name = "T" };
            table.Rows.Add(row);
            doc.Tables.Add(table);
            doc.CleanupLowLevel();
            Assert.Equal("a b", doc.Metadata.GetValue("Name", null));
            Assert.Equal("c d", row.Values.GetValue("Line", null));
            Assert.Equal(7L, doc.Metadata.GetValue("No", null));
        }

        [Fact]
        public void IdListKeepsAppendedIdsInItsFile()
        {
            string path = TestFiles.Write("ids.txt", "");
            new XMLMetaDocumentIdList(path).AppendId("id-1");

            XMLMetaDocumentIdList list = new XMLMetaDocumentIdList(path);
            Assert.True(list.HasId("id-1"));
            Assert.False(list.HasId("id-2"));
        }

        [Fact]
        public void ExpressionDictionaryHoldsFileNamesAndKeys()
        {
            string path = TestFiles.Write("meta.xml", "<document><docfile filename=\"orig.pdf\">a.pdf</docfile>"
                + "<metadata><key name=\"Name\" type=\"System.String\" value=\"x\"/></metadata></document>");

            var dic = XMLMetaDocument.FromFile(path).GetExpressionDictionary();

            Assert.Equal("meta.xml", dic["{$MetaFileName}"]);
            Assert.Equal(path, dic["{$MetaFileName.FullPath}"]);
            Assert.Equal("a.pdf", dic["{$DocFileName}"]);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "a.pdf"), dic["{$DocFileName.FullPath}"]);
            Assert.Equal("orig.pdf", dic["{$AltFileName}"]);
            Assert.Equal("x", dic["{Name}"]);
        }
    }
}
