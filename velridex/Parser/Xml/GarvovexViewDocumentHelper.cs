/*
 * Finds the XML file that defines an object in a document folder, first by the direct name
 * objectId.xml and then by scanning every .xml file whose URL-unescaped name equals the id.
 * Failures are logged with the caller's label and give null.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using velridex.VelteLin;

namespace velridex.Parser.Xml
{
    public static class GarvovexViewDocumentHelper
    {
        public static FileInfo SearchForObjectDefinition(string path, string objectId, string logString)
        {
            try
            {
                FileInfo resultFile = null;

                try
                {
                    // The FileInfo constructor can throw on an id with characters not allowed in a
                    // path; that is logged with a "(Plain)" suffix and the folder scan still runs.
                    resultFile = new FileInfo(string.Format("{0}/{1}.xml", path, objectId));
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, string.Format("{0} (Plain)", logString));
                }
                if (resultFile != null && resultFile.Exists) return resultFile;

                Logger.Log(
                    string.Format(
                        "{0}: Searching through all files in folder for objectId<{1}>",
                        logString,
                        objectId));

                var searchDirInfo = new DirectoryInfo(path);
                // Example: a file named CH%2001.xml decodes to "CH 01" and matches that id.
                foreach (var checkFile in
                    from checkFile in searchDirInfo.GetFiles("*.xml")
                    let fileName = Path.GetFileNameWithoutExtension(checkFile.Name)
                    let decodedFileName = Uri.UnescapeDataString(fileName)
                    where objectId.Equals(decodedFileName)
                    select checkFile)
                {
                    resultFile = checkFile;
                    break;
                }
                if (resultFile != null && resultFile.Exists) return resultFile;

                return null;
            }
            catch (Exception exc)
            {
                Logger.Log(exc, string.Format("{0} (Unknown)", logString));
                return null;
            }
        }
    }
}
