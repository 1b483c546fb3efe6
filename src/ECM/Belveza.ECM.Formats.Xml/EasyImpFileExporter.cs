/*
 * Writes a collection of metadata documents as delimited text, one line per document. The stream
 * overload first scans every document to build one shared, ordered list of field names. It then
 * passes each document and those settings to the per-document overload. That overload looks up
 * each field, formats its value by type, wraps it in the quote string and joins the fields with
 * the delimiter. Because the field list is complete before any line is written, every line has the
 * same columns in the same order.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Belveza.ECM.Formats.Xml
{
    public class EasyImpFileExporter
    {
        public static void Export(XMLMetaDocumentCollection coll, string fileName, Encoding enc = null)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Export(coll, fs, enc);
            }
        }

        public static void Export(XMLMetaDocumentCollection coll, Stream stm, Encoding enc = null)
        {
            if(enc == null)
            {
                enc = Encoding.UTF8;
            }
            // Disposing the writer also closes the stream passed in.
            using (StreamWriter tw = new StreamWriter(stm, enc))
            {
                // A fresh settings object is used, so the defaults apply: caret quotes, comma
                // delimiter, day-first dotted dates and two decimals.
                EasyImpFileSettings settings = new EasyImpFileSettings();
                foreach (XMLMetaDocument md in coll)
                {
                    foreach (XMLMetaKey k in md.Metadata)
                    {
                        // Names are compared case-insensitively, so Amount and AMOUNT become one
                        // column, spelled as first seen; column order follows first appearance
                        // across the documents.
                        if (!settings.FieldNames.Contains(k.Name, StringComparer.CurrentCultureIgnoreCase))
                        {
                            settings.FieldNames.Add(k.Name);
                        }
                    }
                }
                foreach (XMLMetaDocument md in coll)
                {
                    Export(md, tw, settings);
                }
            }
        }

        public static void Export(XMLMetaDocument doc, TextWriter tw, EasyImpFileSettings settings)
        {
            // One slot per column; a field the document lacks yields an empty quoted value so
            // positions stay aligned.
            string[] arr = new string[settings.FieldNames.Count];
            for (int i = 0; i < arr.Length; i++)
            {
                string name = settings.FieldNames[i];
                XMLMetaKey key = doc.Metadata.GetByName(name, false);
                if (key != null)
                {
                    // The typed value is preferred and the text value is the fallback.
                    object val = key.NativeValue;
                    if (val == null)
                        val = key.Value;
                    if (val != null)
                    {
                        if(val is DateTime)
                        {
                            arr[i] = ((DateTime)val).ToString(settings.DateFormat);
                        }
                        else if((val is double) || (val is float) || (val is Decimal))
                        {
                            // Floating and decimal values pass through decimal so they share one
                            // format; with 0.00, 3.14159 becomes 3.14 in the current culture's
                            // separator. A double NaN or infinity makes Convert.ToDecimal throw.
                            arr[i] = Convert.ToDecimal(val).ToString(settings.DecimalFormat);
                        }
                        else
                        {
                            arr[i] = val.ToString();
                        }
                    }
                    else
                    {
                        arr[i] = String.Empty;
                    }
                }
                else
                {
                    arr[i] = String.Empty;
                }
                // Every field, empty ones too, is wrapped, so a missing value is written as ^^
                // with the defaults.
                arr[i] = settings.Quotes + arr[i] + settings.Quotes;
            }
            tw.WriteLine(String.Join(settings.Delimiter, arr));
        }
    }

    public class EasyImpFileSettings
    {
        public string DateFormat { get; set; } = "dd.MM.yyyy";
        public string DecimalFormat { get; set; } = "0.00";
        public string Quotes { get; set; } = "^";
        public string Delimiter { get; set; } = ",";
        public List<string> FieldNames { get; set; } = new List<string>();

        public static EasyImpFileSettings Default { get; set; } = new EasyImpFileSettings();
    }
}
