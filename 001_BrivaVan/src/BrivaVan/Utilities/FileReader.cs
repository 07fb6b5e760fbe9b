/*
 * Reads a resource embedded in this assembly into a string; fileName must be the full manifest
 * resource name.
 */
using System.IO;
using System.Reflection;

namespace BrivaVan.Utilities
{
    internal class FileReader
    {
        public static string LoadFileToString(string fileName)
        {
            string result;
            using (StreamReader streamReader = new StreamReader(typeof(FileReader).GetTypeInfo().Assembly.GetManifestResourceStream(fileName)))
            {
                result = streamReader.ReadToEnd();
            }
            return result;
        }
    }
}
