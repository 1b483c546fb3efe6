using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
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
            using (FileStream fs = File.OpenRead(path))
            {
                Assert.Equal("a.pdf", XMLMetaDocument.FromStream(fs, null, false, true).DocFiles[0].FileName);
            }
        }

        [Fact]
        public void SaveAsXmlAndFromFileKeepTheDocument()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            XMLMetaDocument doc = new XMLMetaDocument() { Guid = "g1", Date = new DateTime(2026, 3, 4, 5, 6, 7), FullText = "text", Memo = "memo" };
            object[] values = { "s", 42L, 0.1d, 12.50m, true, new DateTime(2026, 1, 2, 3, 4, 5) };
            for (int i = 0; i < values.Length; i++)
                doc.SetMetaKey("K" + i, values[i]);
            doc.DocFiles.Add(new XMLMetaDocumentDocFile() { FileName = "a.pdf", AltFileName = "orig.pdf", MD5 = "m1" });
            XMLMetaTable table = new XMLMetaTable() { Name = "T" };
            table.Rows.Add(new XMLMetaTableRow());
            table.Rows.Add(new XMLMetaTableRow());
            table.Rows[1].Values.SetValue("Qty", 3);
            doc.Tables.Add(table);

            string path = doc.SaveToDir(dir);
            XMLMetaDocument back = XMLMetaDocument.FromFile(path);

            Assert.Equal(Path.Combine(dir, "g1.xml"), path);
            Assert.Equal(values, back.Metadata.Select((k) => k.NativeValue));
            Assert.Equal(doc.Date, back.Date);
            Assert.Equal("text", back.FullText);
            Assert.Equal("memo", back.Memo);
            XMLMetaDocumentDocFile df = Assert.Single(back.DocFiles);
            Assert.Equal(new[] { "a.pdf", "orig.pdf", "m1" }, new[] { df.FileName, df.AltFileName, df.MD5 });
            Assert.Equal("T", Assert.Single(back.Tables).Name);
            Assert.Equal(2, back.Tables[0].Rows.Count);
            Assert.Equal(3, back.Tables[0].Rows[1].Values.GetValue("Qty", null));

            string legacy = TestFiles.Write("legacy.xml", "<document><altfilename>orig.pdf</altfilename><docfilename>a.pdf</docfilename></document>");
            df = Assert.Single(XMLMetaDocument.FromFile(legacy).DocFiles);
            Assert.Equal(new[] { "a.pdf", "orig.pdf" }, new[] { df.FileName, df.AltFileName });

            doc.Guid = null;
            doc.UniqueId = "u1";
            Assert.Equal(Path.Combine(dir, "u1.xml"), doc.SaveToDir(dir));
            doc.UniqueId = null;
            path = doc.SaveToDir(dir);
            Assert.NotNull(doc.Guid);
            Assert.Equal(Path.Combine(dir, doc.Guid + ".xml"), path);
        }

        [Fact]
        public void SaveAsJsonWritesKeysAndDocFiles()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            XMLMetaDocument doc = new XMLMetaDocument() { Guid = "g1" };
            doc.SetMetaKey("Name", "x");
            doc.DocFiles.Add(new XMLMetaDocumentDocFile() { FileName = "a.pdf" });

            doc.Save(Path.Combine(dir, "doc.json"));
            string path = doc.SaveToDir(dir, null, true);

            foreach (string file in new[] { Path.Combine(dir, "doc.json"), path })
            {
                JObject json = JObject.Parse(File.ReadAllText(file));
                Assert.Equal("x", (string)json["Metadata"][0]["Value"]);
                Assert.Equal("a.pdf", (string)json["DocFiles"][0]["FileName"]);
            }
            Assert.Equal(Path.Combine(dir, "g1.json"), path);
        }

        [Fact]
        public void IsValidFileTellsSingleAndMultipleDocuments()
        {
            bool multiple = true;
            Assert.True(XMLMetaDocument.IsValidFile(TestFiles.Write("one.xml", "<document/>"), ref multiple));
            Assert.False(multiple);
            Assert.True(XMLMetaDocument.IsValidFile(TestFiles.Write("many.xml", "<documents><document/></documents>"), ref multiple));
            Assert.True(multiple);
            Assert.False(XMLMetaDocument.IsValidFile(TestFiles.Write("bad.xml", "not xml"), ref multiple));
        }

        [Fact]
        public void ContainerReadsAllDocuments()
        {
            string path = TestFiles.Write("many.xml", "<documents><document><guid>a</guid></document><document><guid>b</guid></document></documents>");

            XMLMetaDocumentContainer container = XMLMetaDocumentContainer.FromFile(path);

            Assert.Equal(new[] { "a", "b" }, container.Documents.Select((d) => d.Guid));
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
