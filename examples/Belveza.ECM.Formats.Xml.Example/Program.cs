using System;
using System.Collections.Generic;
using System.IO;
using Belveza.ECM.Formats.Xml;

namespace Belveza.ECM.Formats.Xml.Example
{
    // Converts a JSON file to metadata documents, saves each as XML and writes an EasyImp export of them.
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Belveza.ECM.Formats.Xml.Example <input.json> <output folder>");
                return 1;
            }

            object converted = XMLMetaJsonConverter.ConvertFromJson(File.ReadAllText(args[0]));
            XMLMetaDocumentCollection docs = new XMLMetaDocumentCollection();
            if (converted is XMLMetaDocument)
                docs.Add((XMLMetaDocument)converted);
            else if (converted is List<XMLMetaDocument>)
                docs = new XMLMetaDocumentCollection((List<XMLMetaDocument>)converted);

            Directory.CreateDirectory(args[1]);
            foreach (XMLMetaDocument doc in docs)
            {
                Console.WriteLine(doc.SaveToDir(args[1]));
            }

            string exportPath = Path.Combine(args[1], "easyimp.txt");
            EasyImpFileExporter.Export(docs, exportPath);
            Console.WriteLine(exportPath);
            return 0;
        }
    }
}
