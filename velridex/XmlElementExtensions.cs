/*
 * Fluent helpers that add an attribute to an element and return the same element for chaining;
 * ints are written using the invariant culture, other objects through ToString.
 */
using System.Globalization;
using System.Xml;

namespace velridex
{
  public static class XmlElementExtensions
  {
    public static XmlElement AddAttributeWithValue(this XmlElement element, string name, object value) { return AddAttributeWithValue(element, name, value.ToString()); }
    public static XmlElement AddAttributeWithValue(this XmlElement element, string name, int value) { return AddAttributeWithValue(element, name, value.ToString(CultureInfo.InvariantCulture)); }
    public static XmlElement AddAttributeWithValue(this XmlElement element, string name, string value)
    { 
      // An element with no owner document cannot create an attribute, so it is returned unchanged.
      if(element.OwnerDocument != null)
      {
        XmlAttribute attr = element.OwnerDocument.CreateAttribute(name);
        attr.Value = value;
        element.Attributes.Append(attr);
      }
      return element;
    }
  }
}
