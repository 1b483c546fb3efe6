/*
 * Builds expression variable dictionaries from a document's keys and attached files, and adds file
 * lock and validation helpers.
 */
using System.IO;
using Belveza.Parsers.Expressions;
using System;

namespace Belveza.ECM.Formats.Xml
{
    public static class XMLMetaDocumentExtensions
    {
        /// <summary>
        /// Each key becomes {Name} mapped to its typed value; a later key with the same name
        /// overwrites an earlier one. Passing an existing dictionary adds to it.
        /// </summary>
        public static ExpressionDictionary GetExpressionDictionary(this XMLMetaKeyCollection metadata, ExpressionDictionary dic = null)
        {
            if (dic == null)
                dic = new ExpressionDictionary();

            foreach (XMLMetaKey key in metadata)
            {
                dic["{" + key.Name + "}"] = key.NativeValue;
            }
            return dic;
        }

        /// <summary>
        /// File variables are added first and metadata last, so a key named $MetaFileName would
        /// replace the computed value.
        /// </summary>
        public static ExpressionDictionary GetExpressionDictionary(this XMLMetaDocument md, ExpressionDictionary dic = null)
        {
            if (dic == null)
                dic = new ExpressionDictionary();

            if (!String.IsNullOrEmpty(md.FileName))
            {
                dic["{$MetaFileName}"] = Path.GetFileName(md.FileName);
                dic["{$MetaFileName.FullPath}"] = md.FileName;
            }


            if (md.DocFiles.Count > 0)
            {
                var df = md.DocFiles[0];
                // Only the first attached file is used; each member gives names such as
                // {$DocFileName} and {$DocFileName.FullPath}. Empty values are skipped, and for
                // AltFile both names hold the same text.
                foreach (var fm in (XMLMetaDocumentDocFile.FileMembers[])Enum.GetValues(typeof(XMLMetaDocumentDocFile.FileMembers)))
                {
                    var exprName = "{$" + fm + "Name}";
                    var exprFullPathName = "{$" + fm + "Name.FullPath}";
                    var fileName = df.GetFileName(fm);
                    var filePath = df.GetFileName(fm, true);
                    if (!string.IsNullOrEmpty(fileName)) dic[exprName] = fileName;
                    if (!string.IsNullOrEmpty(filePath)) dic[exprFullPathName] = filePath;
                }
            }

            md.Metadata.GetExpressionDictionary(dic);
            return dic;
        }

        /// <summary>
        /// Returns true when the file cannot be opened exclusively, including when it is missing or
        /// in use. If read-write access is denied, as for a read-only file, it retries read-only
        /// before deciding.
        /// </summary>
        public static bool IsFileLocked(this FileInfo fi)
        {
            FileStream stream = null;

            try
            {
                stream = File.Open(fi.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (UnauthorizedAccessException)
            {
                try
                {
                    stream = File.Open(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.None);
                }
                catch (Exception)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;
            }
            finally
            {
                // The probe stream is closed on every path, so the check itself leaves no lock.
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        public static XMLMetaDocumentValidationResult Validate(this XMLMetaDocument doc)
        {
            return XMLMetaDocumentValidator.ValidateDocument(doc);
        }
    }
}
