/*
 * Builds a document model from the project file of the newer folder layout. Load reads sheet ids
 * from GarvovexViewProject.xml, fills each sheet's name from its own file, marks the sheet flagged
 * IsActive as default, and adds the sheet's frame objects plus, for containers, the members listed
 * in PrjContainerMembers. GetNodeProperties reads one object's file to set its type, graph mode
 * and name, and may add FastChange or cyclic pseudo items. Unlike the TopLayout parser it does not
 * recurse, so nesting is resolved only one container level deep from the project file.
 */
using System.IO;
using velridex.Document;
using velridex.Document.impl;
using velridex.VelteLin;
using System.Linq;
using System.Xml;

namespace velridex.Parser.Xml
{
    public class GarvovexViewDocumentXmlParserV11SR1 : IGarvovexViewDocumentParser
    {
        private string _path = string.Empty;
        private readonly IQvDocument _qvDocument = new QvDocument();

        public IQvDocument QvDocument
        {
            get { return _qvDocument; }
        }

        /// <summary>
        /// Parsing happens in the constructor, so a broken folder throws from new.
        /// </summary>
        public GarvovexViewDocumentXmlParserV11SR1(string folderPath)
        {
            Load(folderPath);
        }

        public void Load(string directoryPathToTopLayout)
        {
            var xDoc = new System.Xml.XmlDocument();
            _path = directoryPathToTopLayout;
            // A missing or unreadable project file throws here, outside the catch below.
            xDoc.Load(Path.Combine(_path, "GarvovexViewProject.xml"));
            XmlNodeList sheetIdNodes;
            try
            {
                sheetIdNodes = xDoc.SelectNodes("PrjGarvovexViewProject/SHEETS/PrjSheetProperties//SheetId");
            }
            catch
            {
                throw new GarvovexViewDocumentXmlParseException("An error occured when loading sheets from GarvovexViewProject");
            }
            if (sheetIdNodes == null) return;
            
            foreach (var sheetIdNode in sheetIdNodes.Cast<XmlNode>())
            {
                // Sheet ids are stored without their "Document\" prefix, but the XPath lookups
                // below match the raw text with the prefix.
                var sheet = new QvSheet(sheetIdNode.InnerText.Replace("Document\\", ""));
                // GetSheetNodeProperties returns the same sheet it is given, after setting its
                // type to Sheet and its name. A missing sheet file throws out of Load, since this
                // call is outside the try.
                _qvDocument.Sheets.Add(GetSheetNodeProperties(sheet) as QvSheet);

                // The query starts with //, so it searches the whole project document rather than
                // the current node. IsActive is compared case-insensitively, so True or TRUE also
                // select the default sheet.
                var activeSheetIdNode = sheetIdNode.SelectSingleNode(string.Format("//PrjSheetProperties[SheetId='{0}']/IsActive", sheetIdNode.InnerText));
                if (activeSheetIdNode != null && activeSheetIdNode.InnerText.ToLower().Equals("true"))
                {
                    _qvDocument.DefaultSheet = sheet;
                }
                try
                {
                    var nodes = sheetIdNode.SelectNodes(
                        string.Format(
                            "//PrjSheetProperties[SheetId='{0}']/ChildObjects/PrjFrameParentDef//ObjectId",
                            sheetIdNode.InnerText));
                    if (nodes == null) continue;
                    foreach (var objectNode in nodes.Cast<XmlNode>())
                    {
                        // Items whose definition file cannot be found are skipped. Each one found
                        // is added to the sheet with ParentSheet set, after any pseudo items
                        // GetNodeProperties added for it.
                        var node = GetNodeProperties(new QvSheetItem(objectNode.InnerText.Replace("Document\\", "")), sheet) as IQvSheetItem;
                        if (node == null) continue;
                        node.ParentSheet = sheet;
                        sheet.Children.Add(node);
                        //If node is a container, parse its children
                        if(!node.Type.ToLower().Equals("container")) continue;
                        // Members are looked up by the raw ObjectId text, including any prefix,
                        // and each is parsed without recursion, so a container inside a container
                        // is added but its own members are not.
                        var cNodes = xDoc.SelectNodes("//PrjContainerMembers[ParentObjectId='" + objectNode.InnerText + "']/ObjectIds//String");
                        if (cNodes == null)
                        {
                            continue;
                        }
                        foreach (var contObj in cNodes.Cast<XmlNode>()
                            .Select(containerObjectNode => GetNodeProperties(new QvSheetItem(containerObjectNode.InnerText.Replace("Document\\", "")), sheet) as QvSheetItem)
                            .Where(contObj => contObj != null))
                        {
                            contObj.ParentSheet = sheet;
                            sheet.Children.Add(contObj);
                        }
                    }
                }
                catch (System.Exception exc)
                {
                    Logger.Log(exc, "An error occured when loading sheets from GarvovexViewProject");
                    // Any failure while reading a sheet's objects is logged and rethrown, so Load
                    // stops at that sheet and later sheets are not read, unlike the TopLayout
                    // parser, which moves on to the next sheet.
                    throw new GarvovexViewDocumentXmlParseException("An error occured when loading sheets from GarvovexViewProject");
                }
            }
        }

        private IQvObject GetNodeProperties(IQvObject node, IQvSheet sheet)
        {
            var objXDoc = new System.Xml.XmlDocument();
            // Returns null when no file matches the id, which the caller treats as a skipped item.
            var objFileInfo = GarvovexViewDocumentHelper.SearchForObjectDefinition(this._path, node.ObjectId, "GarvovexViewDocumentXmlParser_v11sr1::SearchForObjectDefintion");
            if (objFileInfo == null) return null;
            try
            {
                using (var stream = objFileInfo.OpenRead()) objXDoc.Load(stream);
            }
            catch
            {
                throw new FileNotFoundException("Error reading file: " + objFileInfo.FullName);
            }

            // Example: a first node named MultiBoxProperties gives type MultiBox, which matches
            // the multibox check below in lower case.
            var type = objXDoc.FirstChild.LocalName.Replace("Properties", "");
            node.Type = type;
            // A straight-table graph is retyped StraightTable and keeps that type for the
            // FastChange, cyclic and multibox checks below.
            if (!string.IsNullOrEmpty(node.Type) && node.Type.ToLower().Equals("graph"))
            {
                var sheetItem = node as IQvSheetItem;
                if (sheetItem != null) sheetItem.GraphMode = Document.impl.GraphMode.Normal;
                var graphModeNode = objXDoc.SelectSingleNode("//GraphMode");
                if (graphModeNode != null)
                {
                    if (graphModeNode.InnerText.Equals("GRAPH_MODE_PIVOTTABLE"))
                    {
                        if (sheetItem != null) sheetItem.GraphMode = Document.impl.GraphMode.Pivottable;
                    }
                    else if (graphModeNode.InnerText.Equals("GRAPH_MODE_STRAIGHTTABLE"))
                    {
                        if (sheetItem != null)
                        {
                            sheetItem.Type = "StraightTable";
                            sheetItem.GraphMode = Document.impl.GraphMode.Straighttable;
                        }
                    }
                }
            }

            try
            {
                // Sheet names are not looked for here, since sheets go through
                // GetSheetNodeProperties. When neither a frame name nor a button text exists, the
                // name falls back to the object id.
                var nameNode = objXDoc.SelectSingleNode("//Frame/Name/v");
                if (nameNode != null)
                {
                    node.Name = FixTranslation(nameNode.InnerText);
                }
                else
                {
                    nameNode = objXDoc.SelectSingleNode("ButtonProperties/Text/v");
                    node.Name = FixTranslation(nameNode != null ? nameNode.InnerText : node.ObjectId);
                }
            }
            catch (System.Exception exc)
            {
                Logger.Log(exc, "");
            }

            if (node.Type.ToLower().Equals("graph") || node.Type.ToLower().Equals("straighttable"))
            {
                // Requires a FastChange child element whose text is 'true', not just the element's
                // presence.
                var layoutTypeNode = objXDoc.SelectSingleNode("/GraphProperties/GraphLayout/FastChange[* = 'true']");
                if (layoutTypeNode != null)
                {
                    var obj = new QvSheetItem(node.ObjectId) { Type = "FastChange", Name = node.Name, ParentSheet = sheet };
                    sheet.Children.Add(obj);
                }
            }

            var lowerType = node.Type.ToLower();
            if (lowerType.Equals("graph") || lowerType.Equals("straighttable"))
            {
                //Check for
                //	<!ELEMENT ExpressionData (Enabled?, ExpressionId, ExpressionColor?, ExpressionColorMode?,
                //	  ValueExpressionElements?, TextExpressionElements?, DimensionValueLimit?, CollapsedTextColor?,
                //	  CollapsedTextIcon?, CollapsedLabelColorType?, CollapsedLabelCustomColor?, CycleGroup?, LinkDef?,
                //	  ExpressionPopup?, ExpressionPopupShowOnLoad?, DescriptionPopup?, DescriptionPopupLocked?)>

                var cyclicNode = objXDoc.SelectSingleNode("/GraphProperties/_ExpressionDatas/ExpressionData[CycleGroup!='-1']/CycleGroup");
                //Or check for:
                //	<!ELEMENT PseudoDef (PseudoType, CycleGroupDimension?, FirstVisibleDimension?)>
                //	<!ELEMENT PseudoType (#PCDATA)>
                //  
                //		<!ELEMENT ChartDimensionDataDef (DimensionId, DimensionLabel, DimensionTag?, DimensionExpressions,
                //	  DimensionColor?, DimensionColorMode?, DimensionExpressionLimit?, DimensionExpressionColors?,
                //	  DimensionTotal?, DimensionShowOtherValue?, DimensionOtherValueBinning?, DimensionOtherLabel?,
                //	  DimensionReverseSortOrder?, DimensionSortingMode?, DimensionView?, DimensionCollapsedIcon?,
                //	  DimensionCollapsedLabelColorType?, DimensionCollapsedLabelCustomColor?, DimensionCollapsedLabel?,
                //	  DimensionCollapsedLabelCloakType?, DimensionCollapsedBookmarkId?, DimensionCollapsedIndependentSelection?,
                //	  DimensionFrozen?, PseudoDef?)>

                //Here we decide that object is a cyclic graph/chart if there exist <CycleGroup> <PseudoType> with text IS_CYCLIC_GROUP in the object
                var cyclicPseudoTypeNode = objXDoc.SelectSingleNode("/GraphProperties/Dimensions/ChartDimensionDataDef/PseudoDef[PseudoType='IS_CYCLIC_GROUP']");
                // Expressions whose CycleGroup is -1 are ignored, so only a real cycle group or an
                // IS_CYCLIC_GROUP dimension adds the extra item, whose type is the lower-case type
                // plus CyclicObject, e.g. graphCyclicObject.
                if ((cyclicNode != null) || (cyclicPseudoTypeNode != null))
                {
                    var obj = new QvSheetItem(node.ObjectId) { Type = lowerType + "CyclicObject", Name = node.Name, ParentSheet = sheet };
                    sheet.Children.Add(obj);
                }
            }

            // The multibox row count is read last. int.Parse throws on non-numeric text, which the
            // catch in Load turns into a parse exception.
            if (!node.Type.ToLower().Equals("multibox")) return node;
            
            var rowsNode = objXDoc.SelectSingleNode("//Layout//NoOfRows");
            if (rowsNode != null) (node as IQvSheetItem).MBRows = int.Parse(rowsNode.InnerText);
            return node;
        }

        private IQvObject GetSheetNodeProperties(IQvSheet sheet)
        {
            sheet.Type = "Sheet";
            var xDoc = new System.Xml.XmlDocument();
            // The sheet file is opened by its direct name only, without the URL-decoded folder
            // search used for objects.
            var fileName = string.Format("{0}/{1}.xml", _path, sheet.ObjectId);
            try
            {
                xDoc.Load(fileName);
            }
            catch
            {
                throw new FileNotFoundException("Error reading file: " + fileName);
            }

            var nameNode = xDoc.SelectSingleNode("SheetProperties/Name");
            if (nameNode != null)
            {
                sheet.Name = FixTranslation(nameNode.InnerText);
            }
            return sheet;
        }

        private static string FixTranslation(string text)
        {
            // Example: =Minstring('Q1') gives Q1. A missing quote makes Substring throw, which is
            // logged and leaves the text unchanged.
            if (!text.StartsWith("=Minstring")) return text;
            try
            {
                var s = text;
                s = s.Substring(s.IndexOf("'", System.StringComparison.Ordinal) + 1);
                s = s.Substring(0, s.IndexOf("'", System.StringComparison.Ordinal));
                text = s;
            }
            catch (System.Exception exc)
            {
                Logger.Log(exc, "");
            }
            return text;
        }
    }
}
