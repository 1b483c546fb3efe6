/*
 * One validation problem: file errors carry FileName and a reason, while metadata errors carry the
 * key name in Tag.
 */
using System;
using System.Security.Cryptography;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaDocumentValidationError
    {
        public string FileName { get; set; }
        public string Tag { get; set; }
        public ErrorReason Reason { get; set; } = ErrorReason.None;
        

        /// <summary>
        /// Without a Tag, as for file errors, this falls back to the type name.
        /// </summary>
        public override string ToString()
        {
            if (Tag != null)
                return Tag;
            return base.ToString();
        }

        public enum ErrorReason
        {
            None,
            MissingFile,
            FileLocked,
            FileTooBig,
            MetaKeyTooLong,
            EmptyFile
        }
    }
}
