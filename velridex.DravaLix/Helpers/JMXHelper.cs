/*
 * Returns the inner text of the stringProp node named TestPlan.comments, or null when absent.
 */
using System.Xml;

namespace velridex.DravaLix.Helpers
{
    public static class JMXHelper
    {
        public static string GetQvVersion(XmlDocument doc)
        {
            XmlNode node = doc.SelectSingleNode("//stringProp[@name='TestPlan.comments']");
            return node?.InnerText;
        }
    }
}
