/*
 * Collects validation errors together with the local time the result was created; HasErrors is
 * true once any error is added.
 */
using System;
using System.Collections.Generic;

namespace Belveza.ECM.Formats.Xml
{
    [Serializable]
    public class XMLMetaDocumentValidationResult
    {
        public bool HasErrors => Errors.Count > 0;
        public DateTime Timestamp { get; set; } = DateTime.Now;
        public List<XMLMetaDocumentValidationError> Errors { get; set; } = new List<XMLMetaDocumentValidationError>();
    }
}
