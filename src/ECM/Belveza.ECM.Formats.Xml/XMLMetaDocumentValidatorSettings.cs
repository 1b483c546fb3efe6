/*
 * Process-wide limits read by the validator; a null limit disables its check, and empty files are
 * rejected unless AllowEmptyFiles is set.
 */
using System.Security.Cryptography;

namespace Belveza.ECM.Formats.Xml
{
    public static class XMLMetaDocumentValidatorSettings
    {
        public static long? MaxDocFileSize { get; set; }
        public static int? MaxMetaKeyValueLength { get; set; }
        public static bool AllowEmptyFiles { get; set; }
    }
}
