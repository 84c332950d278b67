/*
 * Wraps one returned-object XML element from a test result. It reads the element's id, type, help
 * and mode attributes and collects its direct value and action children. Differs compares two such
 * wrappers by matching value and action children on their name attribute, splitting them into
 * names found on one side only and names found on both. It writes every difference as a Diff
 * element under a new RetObjectNode element. When the ReturnObjectsData built from this object's
 * type and help has UseXpaths set, CompareXpaths compares shared children only at configured
 * xpaths and attributes. Otherwise BuildCommonNode compares their attributes and inner XML
 * generically.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using velridex.VelteLin;

namespace RegressionScript.RegressionScript
{
    /// <summary>
    /// One instance per result node; two instances are compared by calling Differs on one and
    /// passing the other, and the first instance's type and help choose the comparison mode.
    /// </summary>
    internal class RegResultRetObject
    {
        private readonly string _id;
        private readonly string _type;
        private readonly string _help;
        private readonly string _mode;
        /// <summary>
        /// Joins an attribute name to its value inside a single output attribute value, e.g. name
        /// "color" and value "red" become "color{;:RegSep:;}red", so both survive in one string.
        /// </summary>
        private const string ATTRIBUTESEPARATOR = "{;:RegSep:;}";
        public string Id { get { return _id; } }
        public string Type { get { return _type; } }
        public string Help { get { return _help; } }
        public string Mode { get { return _mode; } }
        /// <summary>
        /// Label for the test this object came from; it becomes the id of every Test element
        /// written for this side of a comparison.
        /// </summary>
        private string TestId { get; set; }
        public XmlNode RetObjectNode { get; private set; }
        /// <summary>
        /// Direct value children of the node in document order, filled once in the constructor and
        /// matched against the other object's values by their name attribute.
        /// </summary>
        private Collection<XmlNode> Values { get; set; }
        /// <summary>
        /// Direct action children, filled and matched the same way as Values.
        /// </summary>
        private Collection<XmlNode> Actions { get; set; }

        /// <summary>
        /// retNode must not be null. Attributes that are missing are logged and keep their
        /// placeholder, so construction does not fail on incomplete XML.
        /// </summary>
        public RegResultRetObject(XmlNode retNode, string testId = "_Test_")
        {
            RetObjectNode = retNode;
            TestId = testId;
            // Placeholders stay in place for any attribute not found, so a missing attribute shows
            // up as a recognizable marker in Id, Type, Help or Mode.
            _id = "_ERROR_id_AttributeMissing";
            _type = "_ERROR_type_AttributeMissing";
            _help = "_ERROR_help_AttributeMissing";
            _mode = "_ERROR_mode_AttributeMissing";
            // Attributes is null for nodes that are not elements, in which case all four
            // placeholders remain.
            if (RetObjectNode.Attributes != null)
            {
                XmlAttribute attrAttribute = RetObjectNode.Attributes["id"];
                if (attrAttribute != null)
                {
                    _id = attrAttribute.Value;
                }
                else
                {
                    Logger.Log("Warning! <returnedobject> has no id attribute");
                }
                attrAttribute = RetObjectNode.Attributes["type"];
                if (attrAttribute != null)
                {
                    _type = attrAttribute.Value;
                }
                else
                {
                    Logger.Log("Warning! <returnedobject> has no type attribute");
                }
                attrAttribute = RetObjectNode.Attributes["help"];
                if (attrAttribute != null)
                {
                    _help = attrAttribute.Value;
                }
                else
                {
                    Logger.Log("Warning! <returnedobject> has no help attribute");
                }
                attrAttribute = RetObjectNode.Attributes["mode"];
                if (attrAttribute != null)
                {
                    _mode = attrAttribute.Value;
                }
                else
                {
                    Logger.Log("Warning! <returnedobject> has no mode attribute");
                }
            }
            else
            {
                Logger.Log("Warning! <returnedobject> has no attributes.");
            }
            // The relative path "value" selects only direct children named value, not deeper
            // descendants.
            XmlNodeList valueNodeList = RetObjectNode.SelectNodes("value");
            Values = new Collection<XmlNode>();
            if (valueNodeList != null)
            {
                foreach (XmlNode valueNode in valueNodeList)
                {
                    Values.Add(valueNode);
                }
            }
            XmlNodeList actionNodeList = RetObjectNode.SelectNodes("action");
            Actions = new Collection<XmlNode>();
            // Returning early here is harmless because Values is already filled and Actions is
            // already an empty collection.
            if (actionNodeList == null) return;
            foreach (XmlNode actionNode in actionNodeList)
            {
                Actions.Add(actionNode);
            }
        }

        /// <summary>
        /// Xpath-based comparison for types that have xpath definitions. Children present on one
        /// side only are reported in the same way as the generic path. For each shared name,
        /// DoXpathDiff decides whether the configured xpaths differ, and only then are both sides'
        /// xpath data written out by BuildXpathNodes. Returns true when retObjectNode received any
        /// content.
        /// </summary>
        private bool CompareXpaths(ReturnObjectsData returnObjectsData, RegResultRetObject retObject, XmlDocument xmldoc, IEnumerable<string> uniqueValues1, IEnumerable<string> uniqueValues2, List<string> commonValues, IEnumerable<string> uniqueActions1, IEnumerable<string> uniqueActions2, List<string> commonActions, ref XmlElement retObjectNode)
        {
            // Captured once so the Test elements inside the loop carry each side's label.
            string testId1 = TestId;
            string testId2 = retObject.TestId;
            // Both sides' unique values go into one Diff element; this object's Test entries come
            // first, then the other object's.
            XmlElement valuesDiffNode = xmldoc.CreateElement("Diff");
            valuesDiffNode.SetAttribute("type", "UniqueValues");
            BuildUniqueNode(xmldoc, TestId, uniqueValues1, Values, ref valuesDiffNode);
            BuildUniqueNode(xmldoc, retObject.TestId, uniqueValues2, retObject.Values, ref valuesDiffNode);
            // InnerXml ignores the element's own type attribute, so the Diff is attached only when
            // at least one Test child was written.
            if (!string.IsNullOrWhiteSpace(valuesDiffNode.InnerXml))
            {
                retObjectNode.AppendChild(valuesDiffNode);
            }
            XmlElement actionsDiffNode = xmldoc.CreateElement("Diff");
            actionsDiffNode.SetAttribute("type", "UniqueActions");
            BuildUniqueNode(xmldoc, TestId, uniqueActions1, Actions, ref actionsDiffNode);
            BuildUniqueNode(xmldoc, retObject.TestId, uniqueActions2, retObject.Actions, ref actionsDiffNode);
            if (!string.IsNullOrWhiteSpace(actionsDiffNode.InnerXml))
            {
                retObjectNode.AppendChild(actionsDiffNode);
            }
            // Staging container for the per-name SpecificData diffs; its children are moved to
            // retObjectNode at the end and the container itself is discarded.
            XmlElement commonValuesDiffNode = xmldoc.CreateElement("CommonValuesDiff");
            // Walks every member of XPathTypeEnum. Only Action and Value map to collections; any
            // other member is logged and skipped.
            foreach (RegXpathObject.XPathTypeEnum xpathtypeEnum in Enum.GetValues(typeof(RegXpathObject.XPathTypeEnum)))
            {
                bool validEnum = true;
                IEnumerable<string> commonNames = null;
                Collection<XmlNode> xmlNodeCollection1 = null;
                Collection<XmlNode> xmlNodeCollection2 = null;
                switch (xpathtypeEnum)
                {
                    case RegXpathObject.XPathTypeEnum.Action:
                        {
                            xmlNodeCollection1 = Actions;
                            xmlNodeCollection2 = retObject.Actions;
                            commonNames = commonActions;
                            break;
                        }
                    case RegXpathObject.XPathTypeEnum.Value:
                        {
                            xmlNodeCollection1 = Values;
                            xmlNodeCollection2 = retObject.Values;
                            commonNames = commonValues;
                            break;
                        }
                    default:
                        {
                            Logger.Log("RegResultRetObject::CompareXpaths: Warning! Unsupported enum type in enum RegXpathObject.XPathTypeEnum");
                            validEnum = false;
                            break;
                        }
                }
                // Guards against enum members that left commonNames unset, so the loop below never
                // runs on null collections.
                if (commonNames == null) validEnum = false;
                if (!validEnum) continue;
                foreach (string commonName in commonNames)
                {
                    // The common names come from names present in both collections, so First finds
                    // a match on each side; with duplicate names, only the first element is
                    // compared.
                    XmlNode commonNode1 = xmlNodeCollection1.First(x => x.Attributes != null && x.Attributes["name"].Value.Equals(commonName));
                    XmlNode commonNode2 = xmlNodeCollection2.First(x => x.Attributes != null && x.Attributes["name"].Value.Equals(commonName));
                    XmlElement xpathDiffNode = xmldoc.CreateElement("Diff");
                    xpathDiffNode.SetAttribute("type", "SpecificData");
                    // Identifies the compared child, e.g. "Value:width" for a value named width.
                    xpathDiffNode.SetAttribute("id", xpathtypeEnum + ":" + commonName);
                    List<DiffHint> diffHintList;
                    // When the configured xpaths match on both nodes, nothing is written and
                    // xpathDiffNode stays empty, so it is dropped below.
                    if (returnObjectsData.UseXpaths && DoXpathDiff(returnObjectsData.XpathList, commonNode1, commonNode2, out diffHintList))
                    {
                        // On a difference, both sides are dumped with all configured xpath data,
                        // not just the part that differed, so a reader can compare them side by
                        // side.
                        XmlElement testNode = xmldoc.CreateElement("Test");
                        testNode.SetAttribute("id", testId1);
                        BuildXpathNodes(xmldoc, commonNode1, returnObjectsData.XpathList, ref testNode);

                        XmlElement testNode2 = xmldoc.CreateElement("Test");
                        testNode2.SetAttribute("id", testId2);
                        BuildXpathNodes(xmldoc, commonNode2, returnObjectsData.XpathList, ref testNode2);

                        if (diffHintList.Any())
                        {
                            // Joins the hints with colons and no leading separator, e.g.
                            // [ValueCountDiff, AttributeDiff] gives
                            // "ValueCountDiff:AttributeDiff", because the first step adds to an
                            // empty string.
                            string diffHints =
                                diffHintList.Aggregate("", (current, diffHint) => string.IsNullOrWhiteSpace(current) ? current + diffHint.ToString() : current + ":" + diffHint.ToString());
                            xpathDiffNode.SetAttribute("DiffHints", diffHints);
                        }

                        if (!string.IsNullOrWhiteSpace(testNode.InnerXml))
                        {
                            xpathDiffNode.AppendChild(testNode);
                        }

                        if (!string.IsNullOrWhiteSpace(testNode2.InnerXml))
                        {
                            xpathDiffNode.AppendChild(testNode2);
                        }
                    }
                    // Only child elements count here. A Diff that has a DiffHints attribute but no
                    // Test children with content is not kept.
                    if (!string.IsNullOrWhiteSpace(xpathDiffNode.InnerXml))
                    {
                        commonValuesDiffNode.AppendChild(xpathDiffNode);
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(commonValuesDiffNode.InnerXml))
            {
                // The count is taken before the loop because AppendChild moves each node out of
                // the container, which shrinks ChildNodes. Taking FirstChild each time moves all
                // children in order; for example, 3 children take three moves and leave 0.
                int i, childrenCount = commonValuesDiffNode.ChildNodes.Count;
                for (i = 0; i < childrenCount; i++)
                {
                    XmlNode childNode = commonValuesDiffNode.FirstChild;
                    retObjectNode.AppendChild(childNode);
                }
                // Consistency check that every staged child was actually moved.
                if (commonValuesDiffNode.ChildNodes.Count != 0)
                {
                    Logger.Log("RegResultRetObject::CompareXpaths: ERROR! commonValuesDiffNode has children after iterative move to returnobject node");
                }
            }

            // Returns true if any of the unique or specific-data diffs were attached.
            return !string.IsNullOrWhiteSpace(retObjectNode.InnerXml);
        }

        /// <summary>
        /// Reasons that DoXpathDiff records for a difference; they are reported in the DiffHints
        /// attribute.
        /// </summary>
        private enum DiffHint
        {
            MissingRequiredAttribute,
            UniqueHit,
            AttributeDiff,
            ValueCountDiff
        }

        /// <summary>
        /// For each xpath object, selects matching nodes under both common nodes and compares their
        /// counts. When the counts are equal, it pairs the nodes by index, compares the listed
        /// attributes, and then recurses into child xpath objects relative to each node pair. It
        /// stops at the first difference it finds, so the hints describe that difference plus any
        /// hints already gathered. The out list is always assigned and has no duplicates.
        /// </summary>
        private bool DoXpathDiff(IEnumerable<RegXpathObject> regXpathObjectList, XmlNode commonNode1, XmlNode commonNode2, out List<DiffHint> diffHintsList)
        {
            bool isDiff = false;
            List<DiffHint> localDiffHintsList = new List<DiffHint>();
            List<RegXpathObject> xpathObjectList = regXpathObjectList.ToList();
            foreach (RegXpathObject xpathObject in xpathObjectList)
            {
                XmlNodeList nodeList1 = commonNode1.SelectNodes(xpathObject.Xpath);
                XmlNodeList nodeList2 = commonNode2.SelectNodes(xpathObject.Xpath);
                // A null selection counts as zero matches.
                int size1 = nodeList1 == null ? 0 : nodeList1.Count;
                int size2 = nodeList2 == null ? 0 : nodeList2.Count;
                // Differing counts, e.g. 3 nodes against 2, record ValueCountDiff without looking
                // at any attributes.
                if (size1 != size2)
                {
                    localDiffHintsList.Add(DiffHint.ValueCountDiff);
                    isDiff = true;
                }
                else
                {
                    for (int index = 0; index < size1; index++)
                    {
                        XmlNode node1 = nodeList1.Item(index);
                        XmlNode node2 = nodeList2.Item(index);
                        // Item returns null for an index out of range; this is treated as a hit
                        // present on one side only.
                        if (node1 == null || node2 == null)
                        {
                            localDiffHintsList.Add(DiffHint.UniqueHit);
                            isDiff = true;
                            break;
                        }
                        // Any stops at the first attribute that differs or is missing, so each
                        // node pair adds at most one hint here. Attribute names that are empty or
                        // whitespace are skipped.
                        isDiff = xpathObject.AttributeList.Any(attribute =>
                        {
                            if (string.IsNullOrWhiteSpace(attribute)) return false;
                            if (node1.Attributes == null || node1.Attributes[attribute] == null)
                            {
                                localDiffHintsList.Add(DiffHint.MissingRequiredAttribute);
                                return true;
                            }
                            if (node2.Attributes == null || node2.Attributes[attribute] == null)
                            {
                                localDiffHintsList.Add(DiffHint.MissingRequiredAttribute);
                                return true;
                            }
                            // All whitespace is removed before comparing, so "a b" equals "ab";
                            // the comparison stays case-sensitive.
                            string node1Value = Regex.Replace(node1.Attributes[attribute].Value, @"\s", "");
                            string node2Value = Regex.Replace(node2.Attributes[attribute].Value, @"\s", "");
                            bool isAttributeEqual = node1Value.Equals(node2Value);
                            if (!isAttributeEqual)
                            {
                                localDiffHintsList.Add(DiffHint.AttributeDiff);
                            }
                            return !isAttributeEqual;
                        });
                        if (isDiff) break;
                        if (xpathObject.Children.Any())
                        {
                            // The recursion compares child xpaths under the paired nodes. Its
                            // hints are merged in with Union, which also drops duplicates.
                            isDiff = DoXpathDiff(xpathObject.Children, node1, node2, out diffHintsList);
                            localDiffHintsList = localDiffHintsList.Union(diffHintsList).ToList();
                        }
                        if (isDiff) break;
                    }
                }
                if (isDiff) break;
            }
            // Distinct removes duplicate hints recorded across several xpath objects.
            diffHintsList = localDiffHintsList.Distinct().ToList();
            return isDiff;
        }

        /// <summary>
        /// For each xpath object, writes a Compare element holding the xpath and its attribute
        /// list. Each node the xpath selects becomes an Attributes element. Each listed attribute
        /// the node has is written as AttributeN with name, separator and value, where N is the
        /// attribute's position in AttributeList; missing attributes therefore leave gaps such as
        /// Attribute0 and Attribute2. Child xpath objects nest further Compare elements inside that
        /// Attributes element.
        /// </summary>
        private void BuildXpathNodes(XmlDocument xmldoc, XmlNode nodeToCompare, IEnumerable<RegXpathObject> regXpathObjects, ref XmlElement attachToNode)
        {
            foreach (RegXpathObject regXpathObject in regXpathObjects)
            {
                XmlElement compareCommonNode = xmldoc.CreateElement("Compare");
                compareCommonNode.SetAttribute("xpath", regXpathObject.Xpath);
                compareCommonNode.SetAttribute("attributes", regXpathObject.AttributeListAsAttribute);
                XmlNodeList regXpathNodeList = nodeToCompare.SelectNodes(regXpathObject.Xpath);
                if (regXpathNodeList != null)
                {
                    foreach (XmlNode node in regXpathNodeList)
                    {
                        XmlElement attributeNode = xmldoc.CreateElement("Attributes");
                        // The index i is used for naming, so attribute numbers stay tied to the
                        // configured attribute order.
                        for (int i = 0; i < regXpathObject.AttributeList.Count; i++)
                        {
                            string attribute = regXpathObject.AttributeList[i];
                            XmlAttribute xmlAttribute = node.Attributes != null ? node.Attributes[attribute] : null;
                            if (xmlAttribute != null)
                            {
                                attributeNode.SetAttribute("Attribute" + i, attribute + ATTRIBUTESEPARATOR + xmlAttribute.Value);
                            }
                        }
                        if (regXpathObject.Children.Any())
                        {
                            // Recursion runs relative to the matched node and attaches its Compare
                            // elements inside this node's Attributes element.
                            BuildXpathNodes(xmldoc, node, regXpathObject.Children, ref attributeNode);
                        }

                        // An Attributes element is kept if it has at least one attribute or nested
                        // content.
                        if (attributeNode.Attributes.Count > 0 || !string.IsNullOrWhiteSpace(attributeNode.InnerXml))
                        {
                            compareCommonNode.AppendChild(attributeNode);
                        }
                    }
                    // A Compare element with no matched content is omitted, so xpaths that match
                    // nothing leave no trace.
                    if (!string.IsNullOrWhiteSpace(compareCommonNode.InnerXml))
                    {
                        attachToNode.AppendChild(compareCommonNode);
                    }
                }
            }
        }

        /// <summary>
        /// Public entry point. It creates a fresh XmlDocument for each call and always assigns
        /// retObjectNode from it, so a caller must import the node before adding it to another
        /// document. Returns true when any difference was recorded.
        /// </summary>
        public bool Differs(RegResultRetObject retObject, out XmlElement retObjectNode)
        {
            XmlDocument xmldoc = new XmlDocument();
            retObjectNode = xmldoc.CreateElement("RetObjectNode");

            // Names of this object's values that have no same-named value in retObject. For
            // example, if this side has a and b and the other has b and c, then uniqueValues1 is
            // {a}, uniqueValues2 is {c} and commonValues is {b}. These queries are lazy and are
            // re-evaluated each time they are enumerated.
            IEnumerable<string> uniqueValues1 =
                Values.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                    .Where(a => !retObject.Values.Any(x => x.Attributes != null && x.Attributes["name"].Value.Equals(a.Attributes["name"].Value)))
                    .Select(a => a.Attributes["name"].Value);
            IEnumerable<string> uniqueValues2 =
                retObject.Values.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                    .Where(a => !Values.Any(x => x.Attributes != null && x.Attributes["name"].Value.Equals(a.Attributes["name"].Value)))
                    .Select(a => a.Attributes["name"].Value);
            // Common names are taken from this object's order and made into a list once; a name
            // repeated in Values appears here once for each occurrence.
            List<string> commonValues =
                Values.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                        .Where(a => !uniqueValues1.Any(x => x.Equals(a.Attributes["name"].Value)))
                        .Select(a => a.Attributes["name"].Value)
                        .ToList();
            // Same split as for values, applied to action children.
            IEnumerable<string> uniqueActions1 =
                Actions.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                    .Where(a => !retObject.Actions.Any(x => x.Attributes != null && x.Attributes["name"].Value.Equals(a.Attributes["name"].Value)))
                    .Select(a => a.Attributes["name"].Value);
            IEnumerable<string> uniqueActions2 =
                retObject.Actions.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                    .Where(a => !Actions.Any(x => x.Attributes != null && x.Attributes["name"].Value.Equals(a.Attributes["name"].Value)))
                    .Select(a => a.Attributes["name"].Value);
            List<string> commonActions =
                Actions.Select(node => new { node, node.Attributes }).Where(a => a.Attributes != null)
                    .Where(a => !uniqueActions1.Any(x => x.Equals(a.Attributes["name"].Value)))
                    .Select(a => a.Attributes["name"].Value).ToList();
            // The mode is chosen from this object's type and help only; retObject's type is not
            // consulted.
            ReturnObjectsData returnObjectsData = new ReturnObjectsData(_type, _help);
            if (returnObjectsData.UseXpaths)
            {
                return CompareXpaths(returnObjectsData, retObject, xmldoc, uniqueValues1, uniqueValues2, commonValues,
                    uniqueActions1, uniqueActions2, commonActions, ref retObjectNode);
            }
            else
            {
                // Generic path: report unique children, then compare each shared child's
                // attributes and inner content.
                Logger.Log("Using generic compare for type<" + _type + "> help<" + _help +">");
                XmlElement uniqueValuesDiffNode = xmldoc.CreateElement("Diff");
                uniqueValuesDiffNode.SetAttribute("type", "UniqueValues");
                // This object's unique entries are written first, then retObject's, into the same
                // Diff element.
                BuildUniqueNode(xmldoc, TestId, uniqueValues1, Values, ref uniqueValuesDiffNode);
                BuildUniqueNode(xmldoc, retObject.TestId, uniqueValues2, retObject.Values, ref uniqueValuesDiffNode);
                if (!string.IsNullOrWhiteSpace(uniqueValuesDiffNode.InnerXml))
                {
                    retObjectNode.AppendChild(uniqueValuesDiffNode);
                }
                XmlElement uniqueActionsDiffNode = xmldoc.CreateElement("Diff");
                uniqueActionsDiffNode.SetAttribute("type", "UniqueActions");
                BuildUniqueNode(xmldoc, TestId, uniqueActions1, Actions, ref uniqueActionsDiffNode);
                BuildUniqueNode(xmldoc, retObject.TestId, uniqueActions2, retObject.Actions, ref uniqueActionsDiffNode);
                if (!string.IsNullOrWhiteSpace(uniqueActionsDiffNode.InnerXml))
                {
                    retObjectNode.AppendChild(uniqueActionsDiffNode);
                }
                // common values
                BuildCommonNode(xmldoc, TestId, retObject.TestId, "Value", commonValues, Values, retObject.Values, ref retObjectNode);
                // common actions
                BuildCommonNode(xmldoc, TestId, retObject.TestId, "Action", commonActions, Actions, retObject.Actions, ref retObjectNode);
                // True when any Diff was attached by the unique or common builders.
                return !string.IsNullOrWhiteSpace(retObjectNode.InnerXml);
            }
        }

        /// <summary>
        /// For each unique name, adds a Test element labeled testNodeId. It holds a deep copy of
        /// the first child with that name, pretty-printed when XmlFunctions succeeds and otherwise
        /// the raw OuterXml. Does nothing when uniqueNode is null.
        /// </summary>
        private static void BuildUniqueNode(XmlDocument xmldoc, string testNodeId, IEnumerable<string> uniqueNames, Collection<XmlNode> xmlNodeCollection, ref XmlElement uniqueNode)
        {
            if (uniqueNode == null) return;
            foreach (string uniqueName in uniqueNames)
            {
                XmlElement testNode = xmldoc.CreateElement("Test");
                testNode.SetAttribute("id", testNodeId);
                // ImportNode makes a copy owned by xmldoc, since the source node belongs to a
                // different document.
                XmlNode xmlNode = xmldoc.ImportNode(xmlNodeCollection.First(x => x.Attributes != null && x.Attributes["name"].Value.Equals(uniqueName)), true);
                string innerXml;
                // HtmlEncode turns markup such as "<value>" into "&lt;value&gt;". Assigning that
                // to InnerXml stores the XML as escaped text, not as child elements.
                testNode.InnerXml = System.Net.WebUtility.HtmlEncode(XmlFunctions.PrettyPrintAndConvertToString(xmlNode.OuterXml, out innerXml) ? innerXml : xmlNode.OuterXml);
                uniqueNode.AppendChild(testNode);
            }
        }

        /// <summary>
        /// For each shared name, writes up to three Diff blocks. UniqueAttributes lists attributes
        /// found on only one node. CommonAttributes lists attributes on both nodes whose values
        /// differ. GenericData dumps both nodes when their inner content differs, ignoring
        /// attribute order and excluded attributes. Each block is attached only when it has
        /// content.
        /// </summary>
        private void BuildCommonNode(XmlDocument xmldoc, string testId1, string testId2, string type, IEnumerable<string> commonNames, Collection<XmlNode> collection1,
            Collection<XmlNode> collection2, ref XmlElement commonNode)
        {
            if (commonNode == null) return;
            // Excluded attribute names come from the comparer's xpath definitions when they are
            // loaded; otherwise nothing is excluded.
            List<string> excludeAttributes = RegressionXmlComparer.RegressionXpathDefinitions != null ? RegressionXmlComparer.RegressionXpathDefinitions.ExcludeAttributes : new List<string>();

            foreach (string commonName in commonNames)
            {
                XmlNode commonNode1 = collection1.First(x => x.Attributes != null && x.Attributes["name"].Value.Equals(commonName));
                XmlNode commonNode2 = collection2.First(x => x.Attributes != null && x.Attributes["name"].Value.Equals(commonName));
                // Attributes of the first node with no same-named attribute on the second, minus
                // excluded names. The name attribute exists on both and so is never listed.
                List<XmlAttribute> uniqueAttributes1 = (commonNode1.Attributes.Cast<XmlAttribute>()
                            .Where(attribute => commonNode2.Attributes != null && commonNode2.Attributes[attribute.Name] == null)
                            .Where(attribute => !excludeAttributes.Any(x => x.Equals(attribute.Name)))).ToList();
                List<XmlAttribute> uniqueAttributes2 = (commonNode2.Attributes.Cast<XmlAttribute>()
                            .Where(attribute => commonNode1.Attributes != null && commonNode1.Attributes[attribute.Name] == null)
                            .Where(attribute => !excludeAttributes.Any(x => x.Equals(attribute.Name)))).ToList();
                // The first node's attributes that are neither unique nor excluded, so each one
                // also exists on the second node and the indexer below finds it.
                IEnumerable<XmlAttribute> commonAttributes = commonNode1.Attributes.Cast<XmlAttribute>().Where(attribute => !uniqueAttributes1.Any(x => x.Equals(attribute)))
                        .Where(attribute => !excludeAttributes.Any(x => x.Equals(attribute.Name)));

                XmlElement uniqueAttributesDiffNode = xmldoc.CreateElement("Diff");
                uniqueAttributesDiffNode.SetAttribute("type", "UniqueAttributes");
                uniqueAttributesDiffNode.SetAttribute("id", type + ":" + commonName);
                XmlElement testNode = xmldoc.CreateElement("Test");
                testNode.SetAttribute("id", testId1);
                // Each unique attribute gets its own Attribute element, numbered by position: two
                // attributes give Attribute0 and then Attribute1.
                for (int i = 0; i < uniqueAttributes1.Count; i++)
                {
                    XmlElement attributeNode = xmldoc.CreateElement("Attribute");
                    attributeNode.SetAttribute("Attribute" + i, uniqueAttributes1[i].Name + ATTRIBUTESEPARATOR + uniqueAttributes1[i].Value);
                    testNode.AppendChild(attributeNode);
                }
                // A side with no unique attributes adds no Test element.
                if (!string.IsNullOrWhiteSpace(testNode.InnerXml))
                {
                    uniqueAttributesDiffNode.AppendChild(testNode);
                }
                testNode = xmldoc.CreateElement("Test");
                testNode.SetAttribute("id", testId2);
                for (int i = 0; i < uniqueAttributes2.Count; i++)
                {
                    XmlElement attributeNode = xmldoc.CreateElement("Attribute");
                    attributeNode.SetAttribute("Attribute" + i, uniqueAttributes2[i].Name + ATTRIBUTESEPARATOR + uniqueAttributes2[i].Value);
                    testNode.AppendChild(attributeNode);
                }
                if (!string.IsNullOrWhiteSpace(testNode.InnerXml))
                {
                    uniqueAttributesDiffNode.AppendChild(testNode);
                }
                if (!string.IsNullOrWhiteSpace(uniqueAttributesDiffNode.InnerXml))
                {
                    commonNode.AppendChild(uniqueAttributesDiffNode);
                }

                XmlElement commonAttributesDiffNode = xmldoc.CreateElement("Diff");
                commonAttributesDiffNode.SetAttribute("type", "CommonAttributes");
                commonAttributesDiffNode.SetAttribute("id", type + ":" + commonName);
                // Each attribute present on both nodes is passed to CompareAttributes, which
                // writes a pair of Test entries only when the values differ.
                foreach (XmlAttribute firstNodeAttribute in commonAttributes)
                {
                    if (commonNode2.Attributes == null)
                    {
                        Logger.Log("RegResultRetObject::Equals: Error getting attributes from " + testId2 + " node " + commonNode2.Name);
                    }
                    else
                    {
                        CompareAttributes(firstNodeAttribute.Name, firstNodeAttribute.Value, commonNode2.Attributes[firstNodeAttribute.Name].Value, xmldoc, testId1, testId2, ref commonAttributesDiffNode);
                    }
                }
                if (!string.IsNullOrWhiteSpace(commonAttributesDiffNode.InnerXml))
                {
                    commonNode.AppendChild(commonAttributesDiffNode);
                }

                XmlElement commonGenericData = xmldoc.CreateElement("Diff");
                commonGenericData.SetAttribute("type", "GenericData");
                commonGenericData.SetAttribute("id", type + ":" + commonName);
                // compareNode is reused as a wrapper so that inner content with several elements
                // or text parses as one XElement. It is filled once for each side before parsing.
                XmlElement compareNode = xmldoc.CreateElement("CompareNode");
                compareNode.InnerXml = commonNode1.InnerXml;
                var sortedNode1 = SortElementAttributes(System.Xml.Linq.XElement.Parse(compareNode.OuterXml), excludeAttributes);
                compareNode.InnerXml = commonNode2.InnerXml;
                var sortedNode2 = SortElementAttributes(System.Xml.Linq.XElement.Parse(compareNode.OuterXml), excludeAttributes);

                // When both nodes have empty or whitespace-only inner content, no generic
                // comparison is made.
                if (!(string.IsNullOrWhiteSpace(commonNode1.InnerXml) && string.IsNullOrWhiteSpace(commonNode2.InnerXml)))
                {
                    // DeepEquals compares names, attribute order and values, and content. Because
                    // both trees were sorted first, a difference in attribute order alone does not
                    // count.
                    if (!System.Xml.Linq.XNode.DeepEquals(sortedNode1, sortedNode2))
                    {
                        testNode = xmldoc.CreateElement("Test");
                        testNode.SetAttribute("id", testId1);
                        // When contents differ, both complete nodes are dumped as encoded text,
                        // including their own attributes.
                        XmlNode genericNode = xmldoc.ImportNode(commonNode1, true);
                        string innerXml;
                        testNode.InnerXml = System.Net.WebUtility.HtmlEncode(XmlFunctions.PrettyPrintAndConvertToString(genericNode.OuterXml, out innerXml) ? innerXml : genericNode.OuterXml);
                        commonGenericData.AppendChild(testNode);
                        testNode = xmldoc.CreateElement("Test");
                        testNode.SetAttribute("id", testId2);
                        genericNode = xmldoc.ImportNode(commonNode2, true);
                        testNode.InnerXml = System.Net.WebUtility.HtmlEncode(XmlFunctions.PrettyPrintAndConvertToString(genericNode.OuterXml, out innerXml) ? innerXml : genericNode.OuterXml);
                        commonGenericData.AppendChild(testNode);
                    }
                }
                if (!string.IsNullOrWhiteSpace(commonGenericData.InnerXml))
                {
                    commonNode.AppendChild(commonGenericData);
                }
            }
        }

        /// <summary>
        /// Returns the element with its excluded attributes removed and the remaining ones in
        /// descending local-name order. For example, b, a and c become c, b and a. An element
        /// without child elements is changed in place and keeps its text. An element with child
        /// elements is rebuilt with the same name and sorted attributes, and only its child
        /// elements are carried over, each sorted recursively.
        /// </summary>
        private static System.Xml.Linq.XElement SortElementAttributes(System.Xml.Linq.XElement xElement, List<string> excludeAttributes)
        {
            if (xElement.HasAttributes)
            {
                // OrderByDescending buffers the attributes when first enumerated, so removing
                // excluded attributes during this loop does not disturb it.
                IEnumerable<System.Xml.Linq.XAttribute> sortedAttributes = xElement.Attributes().OrderByDescending(a => a.Name.LocalName);
                foreach (System.Xml.Linq.XAttribute xAttribute in sortedAttributes.Where(xAttribute => excludeAttributes.Any(x => x.Equals(xAttribute.Name.LocalName))))
                {
                    xAttribute.Remove();
                }
                xElement.ReplaceAttributes(sortedAttributes);
            }
            if (!xElement.HasElements) return xElement;
            // The copy keeps only attributes and child elements, so text mixed between child
            // elements does not take part in the comparison.
            System.Xml.Linq.XElement result = new System.Xml.Linq.XElement(xElement.Name);
            result.ReplaceAttributes(xElement.Attributes());
            foreach (System.Xml.Linq.XElement childElement in xElement.Elements())
            {
                result.Add(SortElementAttributes(childElement, excludeAttributes));
            }
            return result;
        }

        /// <summary>
        /// Compares two attribute values after turning newlines into spaces and removing all
        /// whitespace, ignoring case with invariant culture, so "Red Car" equals "redcar". On a
        /// mismatch, it appends one Test element per side. Each holds an Attribute element whose
        /// Attribute0 carries the name, separator and original unnormalized value.
        /// </summary>
        private void CompareAttributes(string attributeName, string compareValue1, string compareValue2, XmlDocument xmldoc, string testId1, string testId2, ref XmlElement commonAttributesDiffNode)
        {
            string foundValue = Regex.Replace(compareValue1.Replace('\n', ' '), @"\s", "");
            string currentValue = Regex.Replace(compareValue2.Replace('\n', ' '), @"\s", "");
            if (foundValue.Equals(currentValue, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }
            XmlElement testNode = xmldoc.CreateElement("Test");
            testNode.SetAttribute("id", testId1);
            XmlElement attrNode = xmldoc.CreateElement("Attribute");
            attrNode.SetAttribute("Attribute0", attributeName + ATTRIBUTESEPARATOR + compareValue1);
            testNode.AppendChild(attrNode);
            commonAttributesDiffNode.AppendChild(testNode);
            testNode = xmldoc.CreateElement("Test");
            testNode.SetAttribute("id", testId2);
            attrNode = xmldoc.CreateElement("Attribute");
            attrNode.SetAttribute("Attribute0", attributeName + ATTRIBUTESEPARATOR + compareValue2);
            testNode.AppendChild(attrNode);
            commonAttributesDiffNode.AppendChild(testNode);
        }
    }
}
