using System.Xml;
using System.Xml.Linq;

namespace velridex.VelteLin.Extensions.XmlLinqExtension
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Returns an XmlElement copy of the element, owned by a new XmlDocument.
        /// </summary>
        public static XmlNode GetXmlNode(this XElement element)
        {
            var doc = new XmlDocument();
            using (var reader = element.CreateReader())
            {
                doc.Load(reader);
            }
            return doc.DocumentElement;
        }
    }
}
