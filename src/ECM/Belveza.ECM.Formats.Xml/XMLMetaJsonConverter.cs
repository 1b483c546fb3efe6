/*
 * Turns parsed JSON into XMLMetaDocument objects. A JSON object becomes one document, and a JSON
 * array becomes a list with one document per object element. ConvertFromObject walks the
 * properties recursively, building on one shared document: nested objects flatten into dotted
 * keys, arrays become tables, and scalars become meta keys or row values.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Belveza.ECM.Formats.Xml
{
    public class XMLMetaJsonConverter
    {
        public static object ConvertFromJson(string json)
        {
            object ret = null;
            var token = JToken.Parse(json);

            if (token != null)
            {
                // A top-level JSON scalar matches neither branch, so null is returned.
                if (token is JObject jobj)
                {
                    ret = ConvertFromObject(jobj);
                }
                else if (token is JArray jarrobj)
                {
                    List<XMLMetaDocument> docs = new List<XMLMetaDocument>();
                    for (int i = 0; i < jarrobj.Count; i++)
                    {
                        // Elements that are not objects are skipped, so the list can be shorter
                        // than the array.
                        if (jarrobj[i] is JObject jo)
                        {
                            docs.Add(ConvertFromObject(jo));
                        }
                    }
                    ret = docs;
                }
            }

            return ret;
        }

        /// <summary>
        /// Recursive calls pass the same ret. path is a dot-terminated key prefix, and a non-null
        /// row receives scalars in place of the document.
        /// </summary>
        public static XMLMetaDocument ConvertFromObject(JObject jobj, string path = null, XMLMetaDocument ret= null, XMLMetaTableRow row= null)
        {
            if(ret==null)
                ret = new XMLMetaDocument();
          

            foreach (var x in jobj)
            {
                var val = x.Value;
                if (val is JArray jarr)
                {
                    // An empty array still adds a table, with no rows.
                    var table = new XMLMetaTable() { Name = path + x.Key };

                    if (jarr.Count > 0)
                    {
                        for (int i = 0; i < jarr.Count; i++)
                        {
                            var item = jarr[i];
                            if (item is JObject jo)
                            {
                                var tableRow = new XMLMetaTableRow();
                                // Passing a null path restarts the column keys within each row.
                                // Arrays inside a row object become tables on the shared document.
                                ConvertFromObject(jo, null, ret, tableRow);
                                table.Rows.Add(tableRow);
                            }
                        }
                    }
                    ret.Tables.Add(table);
                }
                else if (val is JObject job)
                {
                    var key = x.Key;
                    if (!string.IsNullOrEmpty(path))
                        key = path + key;
                    // Example: {"a":{"b":1}} recurses with the prefix "a." and stores the key
                    // "a.b".
                    ConvertFromObject(job, key + ".", ret, row);
                }
                else if (val != null)
                {
                    object value = null;
                    if (val is JValue jval)
                    {
                        // JSON null values write no key at all.
                        if (jval.Value == null)
                            continue;
                        value = jval.Value;
                    }
                    else
                    {
                        value = val.Value<object>();
                    }
                    var key = x.Key;
                    if (!string.IsNullOrEmpty(path))
                        key = path + key;
                    if (row != null)
                        row.Values.SetValue(key, value);
                    else
                        ret.SetMetaKey(key, value);
                }
            }

            return ret;
        }
    }
}
