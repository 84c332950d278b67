/*
 * Chooses a document parser from the files present in a folder. A project file with a
 * ContainerMembers node selects the V11SR1 parser, one without it selects the V11 parser, and
 * otherwise a TopLayout.xml file selects the basic XML parser.
 */
using System.IO;
using velridex.Parser.Xml;

namespace velridex.Parser
{
    public static class GarvovexViewDocumentParserFactory
    {
        public static IGarvovexViewDocumentParser Create(string documentFolderPath)
        {
            IGarvovexViewDocumentParser parser = null;
            if (File.Exists(Path.Combine(documentFolderPath, "GarvovexViewProject.xml")))
            {
                var xDoc = new System.Xml.XmlDocument();
                xDoc.Load(Path.Combine(documentFolderPath, "GarvovexViewProject.xml"));

                if (xDoc.SelectSingleNode("PrjGarvovexViewProject/ContainerMembers") != null)
                {
                    parser = new GarvovexViewDocumentXmlParserV11SR1(documentFolderPath);
                }
                else
                {
                    parser = new GarvovexViewDocumentXmlParserV11(documentFolderPath);
                }
            }
            else if (File.Exists(Path.Combine(documentFolderPath, "TopLayout.xml")))
            {
                parser = new GarvovexViewDocumentXmlParser(documentFolderPath);
            }
            // Null when neither file exists; each parser reads the folder in its constructor.
            return parser;
        }
    }
}
