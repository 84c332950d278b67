using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using velridex.VelteLin;

namespace RegressionScript.RegressionScript
{
    class RegressionLoadDefinitionException : Exception
    {
        public RegressionLoadDefinitionException() { }
        public RegressionLoadDefinitionException(string message) : base(message) { }
        public RegressionLoadDefinitionException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// Holds the attribute names to ignore and the xpath definitions used to locate objects, both
    /// loaded from a settings file. After construction succeeds, both lists are non-null.
    /// </summary>
    public class RegressionXpathDefinitions
    {
        private readonly string _xmlFilePath;
        private List<RegXpathObject> _regXpathObjects;
        private List<string> _excludeAttributes;

        public IEnumerable<RegXpathObject> RegXpathObjects
        {
            get { return _regXpathObjects; }
        }

        public List<string> ExcludeAttributes
        {
            get { return _excludeAttributes; }
        }

        public RegressionXpathDefinitions(string xmlpath)
        {
            _xmlFilePath = xmlpath;

            // An empty path gives empty lists instead of an error. A non-empty path that cannot be
            // loaded throws RegressionLoadDefinitionException from the constructor.
            if (!string.IsNullOrWhiteSpace(_xmlFilePath)) // le ok 4 load
                Load();
            else // no file found
            {
                Logger.Log("Error: Xpath Definition file not found! file<" + _xmlFilePath + ">");
                _regXpathObjects = new List<RegXpathObject>();
                _excludeAttributes = new List<string>();
            }
        }

        /// <summary>
        /// Loads the ObjectDefinitions Xml file 
        /// </summary>
        private void Load()
        {
            // This is set before the file is loaded, so the list exists even when no object
            // definitions are found.
            _regXpathObjects = new List<RegXpathObject>();

            var doc = new XmlDocument();
            try
            {
                doc.Load(_xmlFilePath);
            }
            catch (Exception exc)
            {
                // The original load failure is kept as the inner exception.
                throw new RegressionLoadDefinitionException("Xmlfile " + _xmlFilePath + " could not be loaded", exc);
            }


            // If found get all "exclude attributes" 
            _excludeAttributes = new List<string>();
            
            // Only exclude elements that carry an attribute named "attribute" are selected. Their
            // values come from the query below, and blank values are dropped.
            var excludeAttributeNodes = doc.SelectNodes("/RegressionScriptSettings/GenericSettings/exclude[@attribute]");
            // Extract the attribute content, where <exclude attribute="<someattributename>">
            if (excludeAttributeNodes != null)
            {
                foreach (var attributeString in from XmlNode attributesNode in excludeAttributeNodes select attributesNode.Attributes != null ? attributesNode.Attributes["attribute"] : null into ea select ea == null ? "" : ea.Value into attributeString where !string.IsNullOrWhiteSpace(attributeString) select attributeString)
                {
                    _excludeAttributes.Add(attributeString);
                }
            }

            // If found get all xpaths defined , /RegressionScriptSettings/XpathSettings/object[@type and @help]
            var xmlNodeList = doc.SelectNodes("/RegressionScriptSettings/XpathSettings/object[@type and @help]");
            // Having no object definitions is only a warning. The exclude list read above stays in
            // effect.
            if (xmlNodeList == null || xmlNodeList.Count < 1)
            {
                Logger.Log("Warning: No xpath definitions in definitions file <" + _xmlFilePath + ">");
                return;
            }

            // Iterate thru the qlikview object definitions one by one
            // Each definition contains of 
            // - one type attribute corresponding to the qlikview objecttype
            // - one help attribute with explain the qlikview objecttype
            // - xpath element describing different ways to loacte the qlikview object eg xml node containg the object
            // there could be mulitple ways to locate the qlikview object eg differnet xpaths for the same qv object
            foreach (XmlNode objectTypeNode in xmlNodeList)
            {
                // Get the type attribute
                var typeAttribute = objectTypeNode.Attributes != null ? objectTypeNode.Attributes["type"] : null;
                var type = typeAttribute == null ? "" : typeAttribute.Value;

                // Get the help attribute
                var helpAttribute = objectTypeNode.Attributes != null ? objectTypeNode.Attributes["help"] : null;
                var helpString = helpAttribute == null ? "" : helpAttribute.Value;

                // Get the xpath nodes
                var xNodeList = objectTypeNode.SelectNodes(@"./xpath[@xpath and @attributes]");

                // An object entry without any xpath child that has both xpath and attributes is
                // logged and skipped.
                if (xNodeList == null || xNodeList.Count < 1)
                {
                    Logger.Log("RegressionXpathDefinitions::Load: Warning! No xpath definitions found for object type=\"" + type + "\" help=\"" + helpString + "\"");
                    continue;
                }
                // Definitions are appended to the shared list in document order, one entry per
                // top-level xpath element.
                CreateXpathObjects(type, helpString, xNodeList, ref _regXpathObjects);

            }
        }
        /// <summary>
        /// Help method for loading xml
        /// </summary>
        private void CreateXpathObjects(string type, string help, XmlNodeList xPathNodeList, ref List<RegXpathObject> regXpathObjects)
        {
            // Each xpath element becomes one RegXpathObject that carries the type and help text of
            // its object entry.
            foreach (XmlNode xPathNode in xPathNodeList)
            {
                var xPathAttribute = xPathNode.Attributes == null ? null : xPathNode.Attributes["xpath"];
                var xpath = xPathAttribute == null ? "" : xPathAttribute.Value;

                if (xpath == null)
                {
                    Logger.Log("RegressionXpathDefinitions::Load: Warning! Couldn't get xpath attribute from node in type=\"" + type + "\" help=\"" + help + "\"");
                    continue;
                }

                // Get the attributes attribute
                var attributesAttribute = xPathNode.Attributes == null ? null : xPathNode.Attributes["attributes"];
                var attributes = attributesAttribute == null ? "" : attributesAttribute.Value;

                if (attributes == null)
                {
                    Logger.Log("RegressionXpathDefinitions::Load: Warning! Couldn't get attributes attribute from node in type=\"" + type + "\" help=\"" + help + "\"");
                    continue;
                }


                var regXpathObject = new RegXpathObject(type, help, xpath, attributes);

                // Nested xpath elements become Children by recursion, with the same type and help.
                // The depth follows the nesting in the file.
                var xPathNodeSubNodeList = xPathNode.SelectNodes(@"./xpath[@xpath and @attributes]");
                if (xPathNodeSubNodeList != null && xPathNodeSubNodeList.Count > 0)
                {
                    List<RegXpathObject> children = new List<RegXpathObject>();
                    CreateXpathObjects(type, help, xPathNodeSubNodeList, ref children);
                    regXpathObject.Children = children;
                }

                // A parent is added only after all of its children have been built.
                regXpathObjects.Add(regXpathObject);
            }
        }
    }
}
