/*
 * Checks a document's attached files and key values against the static limits in
 * XMLMetaDocumentValidatorSettings and returns every problem found. Each file yields at most one
 * error, and keys are checked only when a length limit is set.
 */
using System.Security.Cryptography;
using System.IO;

namespace Belveza.ECM.Formats.Xml
{
    public class XMLMetaDocumentValidator
    {
        public static XMLMetaDocumentValidationResult ValidateDocument(XMLMetaDocument doc)
        {
            XMLMetaDocumentValidationResult result = new XMLMetaDocumentValidationResult();

            foreach(XMLMetaDocumentDocFile df in doc.DocFiles)
            {
                var reason = XMLMetaDocumentValidationError.ErrorReason.None;
                // Relative paths resolve next to the document's FileName; without one they stay
                // relative and FileInfo resolves them against the current directory.
                var filePath = df.GetFileName(XMLMetaDocumentDocFile.FileMembers.DocFile, true);


                FileInfo fi = new FileInfo(filePath);
                if (!fi.Exists)
                {
                    reason = XMLMetaDocumentValidationError.ErrorReason.MissingFile;
                }
                else
                {
                    // Checks run in the order missing, too big, empty, locked, and the first that
                    // applies is reported; a file that is both oversized and locked reports
                    // FileTooBig.
                    if (XMLMetaDocumentValidatorSettings.MaxDocFileSize.HasValue
                        && fi.Length > XMLMetaDocumentValidatorSettings.MaxDocFileSize.Value)
                    {
                        reason = XMLMetaDocumentValidationError.ErrorReason.FileTooBig;
                    }
                    else if (fi.Length == 0 && !XMLMetaDocumentValidatorSettings.AllowEmptyFiles)
                    {
                        reason = XMLMetaDocumentValidationError.ErrorReason.EmptyFile;
                    }
                    else if (fi.IsFileLocked())
                    {
                        reason = XMLMetaDocumentValidationError.ErrorReason.FileLocked;
                    }
                }

                if (reason != XMLMetaDocumentValidationError.ErrorReason.None)
                {
                    result.Errors.Add(new XMLMetaDocumentValidationError()
                    {
                        FileName = filePath,
                        Reason = reason
                    });
                }
            }

            if (XMLMetaDocumentValidatorSettings.MaxMetaKeyValueLength.HasValue)
            {
                foreach (XMLMetaKey key in doc.Metadata)
                {
                    // Measures the text Value, not the typed value; with a limit of 10, an
                    // 11-character value adds an error tagged with the key name.
                    if (key.Value != null && key.Value.Length > XMLMetaDocumentValidatorSettings.MaxMetaKeyValueLength.Value)
                    {
                        result.Errors.Add(new XMLMetaDocumentValidationError()
                        {
                            Tag = key.Name,
                            Reason = XMLMetaDocumentValidationError.ErrorReason.MetaKeyTooLong
                        });
                    }
                }
            }
            return result;
        }
    }
}
