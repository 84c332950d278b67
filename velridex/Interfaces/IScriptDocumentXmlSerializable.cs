/*
 * Internal contract for types that write themselves to XML and load back, returning a bool.
 */
using System.Xml;

namespace velridex.Interfaces
{
    interface IScriptDocumentXmlSerializable
    {
        XmlNode ToXML(XmlDocument xmlDoc);

        bool LoadFromXML(XmlNode parent);
    }
}
