using System.Collections.Generic;
using System.Linq;

namespace RegressionScript.RegressionScript
{
    /// <summary>
    /// One xpath definition of an object type: the nodes it selects are compared on the listed
    /// attributes, and its children are evaluated relative to each selected node.
    /// </summary>
    public class RegXpathObject
    {
        public enum XPathTypeEnum
        {
            Action,
            Value
        }

        public RegXpathObject(string type, string help, string xpath, string attributes)
        {
            Type = type;
            Help = help;
            Xpath = xpath;
            AttributeList = (attributes ?? "").Split(',').Select(a => a.Trim()).ToList();
            Children = new List<RegXpathObject>();
        }

        public string Type { get; private set; }
        public string Help { get; private set; }
        public string Xpath { get; private set; }
        public List<RegXpathObject> Children { get; set; }

        /// <summary>
        /// The attribute names from the comma separated "attributes" string of the definition.
        /// </summary>
        public List<string> AttributeList { get; private set; }

        /// <summary>
        /// The attribute names joined again as in the definition file.
        /// </summary>
        public string AttributeListAsAttribute
        {
            get { return string.Join(",", AttributeList); }
        }
    }
}
