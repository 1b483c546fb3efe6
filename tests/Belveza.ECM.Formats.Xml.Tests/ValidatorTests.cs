using System.IO;
using System.Linq;
using Xunit;

namespace Belveza.ECM.Formats.Xml.Tests
{
    // The only tests that set XMLMetaDocumentValidatorSettings, which are static: one class, so they never run side by side.
    public class ValidatorTests
    {
        [Fact]
        public void ValidateReportsEachFaultOfTheDocFilesAndKeys()
        {
            string path = TestFiles.Write("meta.xml", "<document><metadata><key name=\"Ok\" value=\"ab\"/><key name=\"Long\" value=\"abcd\"/></metadata>"
                + "<docfile>there.pdf</docfile><docfile>missing.pdf</docfile><docfile>empty.pdf</docfile>"
                + "<docfile>big.pdf</docfile><docfile>locked.pdf</docfile></document>");
            string dir = Path.GetDirectoryName(path);
            File.WriteAllText(Path.Combine(dir, "there.pdf"), "12345");
            File.WriteAllText(Path.Combine(dir, "empty.pdf"), "");
            File.WriteAllText(Path.Combine(dir, "big.pdf"), "123456");
            File.WriteAllText(Path.Combine(dir, "locked.pdf"), "1");
            XMLMetaDocument doc = XMLMetaDocument.FromFile(path);
            try
            {
                XMLMetaDocumentValidatorSettings.MaxDocFileSize = 5;
                XMLMetaDocumentValidatorSettings.MaxMetaKeyValueLength = 3;
                using (File.Open(Path.Combine(dir, "locked.pdf"), FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    var errors = doc.Validate().Errors.Select((e) => e.Reason + " " + (e.Tag ?? Path.GetFileName(e.FileName)));
                    Assert.Equal(new[] { "MissingFile missing.pdf", "EmptyFile empty.pdf", "FileTooBig big.pdf", "FileLocked locked.pdf", "MetaKeyTooLong Long" }, errors);
                }

                XMLMetaDocumentValidatorSettings.AllowEmptyFiles = true;
                Assert.DoesNotContain(doc.Validate().Errors, (e) => e.Reason == XMLMetaDocumentValidationError.ErrorReason.EmptyFile);
            }
            finally
            {
                XMLMetaDocumentValidatorSettings.MaxDocFileSize = null;
                XMLMetaDocumentValidatorSettings.MaxMetaKeyValueLength = null;
                XMLMetaDocumentValidatorSettings.AllowEmptyFiles = false;
            }
        }
    }
}
