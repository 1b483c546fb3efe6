using System.IO;

namespace Belveza.ECM.Formats.Xml.Tests
{
    static class TestFiles
    {
        // Writes text to a file of that name in a new temporary folder and gives its path.
        public static string Write(string name, string text)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
