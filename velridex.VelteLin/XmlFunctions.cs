using System.IO;
using System.Text;
using System.Xml;

namespace velridex.VelteLin
{
    public static class XmlFunctions
    {
        /// <summary>
        /// Returns true with the input unchanged when it is null or whitespace. Returns false with
        /// the input unchanged when it is not well-formed XML.
        /// </summary>
        public static bool PrettyPrintAndConvertToString(this string xmlString, out string resultAsString)

        {
            resultAsString = xmlString;

            if (!string.IsNullOrWhiteSpace(xmlString))
            {

                MemoryStream ms = new MemoryStream();

                // The writer uses UTF-16; StreamReader picks this up from the byte-order mark when
                // reading it back.
                XmlTextWriter writer = new XmlTextWriter(ms, Encoding.Unicode)
                {
                    Formatting = Formatting.Indented,
                    IndentChar = '\t'
                };

                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.LoadXml(xmlString);
                    doc.WriteContentTo(writer);
                    writer.Flush();
                    ms.Flush();
                    ms.Position = 0;
                    resultAsString = new StreamReader(ms).ReadToEnd();

                }
                catch (XmlException ex)
                {
                    // XmlException is thrown if document is invalid XML and can therefore not get pretty printed 
                    // In this case, we are forced to just print the XML as-is. 

                    Logger.Log(ex, "RegResultReqObject::PrettyPrintAndConvertToXmlEncodedString");
                    return false;

                }
            }

            return true;
        }
    }
}
