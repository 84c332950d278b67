/*
 * Builds a QvDocument from a project folder by reading GarvovexViewProject.xml and making one
 * QvSheet per SheetId entry, named from that sheet's own "<id>.xml". Each ObjectId listed under
 * the sheet's ChildObjects is resolved through
 * GarvovexViewDocumentHelper.SearchForObjectDefinition and read by GetNodeProperties for type,
 * graph mode, name and multibox rows. Graphs with FastChange or a cycle group add extra entries
 * under the same id. The constructor runs Load at once, and Load must set _path before either
 * property reader runs, because both build file paths from it.
 */
using System;
using System.IO;
using velridex.Document;
using velridex.Document.impl;
using velridex.VelteLin;
using System.Linq;
using System.Xml;

namespace velridex.Parser.Xml
{
    /// <summary>
    /// Parser for exports that have GarvovexViewProject.xml but no ContainerMembers section. It does
    /// not expand container members.
    /// </summary>
    public class GarvovexViewDocumentXmlParserV11 : IGarvovexViewDocumentParser
    {
        /// <summary>
        /// Folder that every object and sheet file path is built from. Load sets it before any
        /// reads.
        /// </summary>
        private string _path = string.Empty;
        private readonly IQvDocument _qvDocument = new QvDocument();

        public IQvDocument QvDocument
        {
            get { return _qvDocument; }
        }

        public GarvovexViewDocumentXmlParserV11(string folderPath)
        {
            Load(folderPath);
        }

        public void Load(string directoryPathToTopLayout)
        {
            var xDoc = new System.Xml.XmlDocument();
            _path = directoryPathToTopLayout;
            Logger.Log("Parsing:" + _path);
            // This load sits outside the try, so a missing or malformed project file reaches the
            // caller as the XmlDocument exception itself, not as
            // GarvovexViewDocumentXmlParseException.
            xDoc.Load(Path.Combine(_path, "GarvovexViewProject.xml"));
            XmlNodeList nodes;
            try
            {
                // The descendant axis collects every SheetId under each sheet entry, not only
                // direct children.
                nodes = xDoc.SelectNodes("PrjGarvovexViewProject/SHEETS/PrjSheetProperties//SheetId");
            }
            catch
            {
                throw new GarvovexViewDocumentXmlParseException("An error occured when loading sheets from GarvovexViewProject");
            }
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Stripping the "Document\" prefix gives the file name, so "Document\SH01" is
                    // looked up as "SH01.xml".
                    var sheet = new QvSheet(node.InnerText.Replace("Document\\", ""));
                    // The sheet is added before its children are parsed, and later Children.Add
                    // calls reach it through the same reference. A missing sheet file throws here,
                    // before the default sheet or any objects are set.
                    _qvDocument.Sheets.Add(GetSheetNodeProperties(sheet) as QvSheet);

                    // Here the mere presence of IsActive marks the default sheet, whatever its
                    // value. The last sheet that has the element wins.
                    var isActiveNode = node.SelectSingleNode("//PrjSheetProperties[SheetId='" + node.InnerText + "']/IsActive");
                    // The XPath matches on the raw SheetId text, prefix included, and its leading
                    // "//" searches the whole project document rather than under this node.
                    if (isActiveNode != null)
                    {
                        _qvDocument.DefaultSheet = sheet;
                    }
                    
                    try
                    {
                        var objectNodes = node.SelectNodes(
                        
                            "//PrjSheetProperties[SheetId='" + node.InnerText +
                                "']/ChildObjects/PrjFrameParentDef//ObjectId"
                            
                            );
                        if (objectNodes != null)
                        {
                            // Objects with no definition file, and objects that are not
                            // QvSheetItem, are skipped by the null filter.
                            foreach (var sheetItem in objectNodes.Cast<XmlNode>()
                                .Select(
                                    objectNode =>
                                        GetNodeProperties(new QvSheetItem(objectNode.InnerText.Replace("Document\\", "")), sheet) as
                                            QvSheetItem)
                                .Where(obj => obj != null))
                            {
                                // Regular objects get their ParentSheet here. FastChange and
                                // cyclic entries are given one inside GetNodeProperties and are
                                // added before the object that produced them.
                                sheetItem.ParentSheet = sheet;
                                sheet.Children.Add(sheetItem);
                            }
                        }
                    }
                    catch
                    {
                        // Catching without logging discards the original cause of the error.
                        throw new GarvovexViewDocumentXmlParseException("An error occured when loading sheets from GarvovexViewProject");
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no definition file is found, so callers filter nulls. A file that
        /// exists but cannot be loaded throws FileNotFoundException instead.
        /// </summary>
        protected IQvObject GetNodeProperties(IQvObject node, IQvSheet sheet)
        {
            var xDoc = new System.Xml.XmlDocument();

            var fileInfo = GarvovexViewDocumentHelper.SearchForObjectDefinition(this._path, node.ObjectId, "GarvovexViewDocumentXmlParser_v11:SearchForObjectDefintion");
            if (fileInfo == null) return null;
            try
            {
                using (var stream = fileInfo.OpenRead()) xDoc.Load(stream);
            }
            catch
            {
                throw new FileNotFoundException("Error reading file: " + fileInfo.FullName);
            }

            // The root element name minus "Properties" gives the type, so "GraphProperties"
            // becomes "Graph" and "ButtonProperties" becomes "Button".
            var type = xDoc.FirstChild.LocalName.Replace("Properties", "");
            node.Type = type;
            // Graphs default to Normal. A straight table is retyped to "StraightTable", so the
            // later checks test for both "graph" and "straighttable".
            if (!string.IsNullOrEmpty(node.Type) && node.Type.ToLower().Equals("graph"))
            {
                var sheetItem = node as IQvSheetItem;
                if (sheetItem != null) sheetItem.GraphMode = Document.impl.GraphMode.Normal;
                var graphModeNode = xDoc.SelectSingleNode("//GraphMode");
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
                // Unlike the older parser, this always sets a name: Frame/Name first, then the
                // button text, then the object id.
                var nameNode = xDoc.SelectSingleNode("//Frame/Name/v");
                if (nameNode != null)
                {
                    node.Name = FixTranslation(nameNode.InnerText);
                }
                else
                {
                    nameNode = xDoc.SelectSingleNode("ButtonProperties/Text/v");
                    node.Name = FixTranslation(nameNode != null ? nameNode.InnerText : node.ObjectId);
                }
            }
            catch (System.Exception exc)
            {
                Logger.Log(exc, "");
            }

            // The FastChange element counts by its presence alone. Its value is not checked.
            if (node.Type.ToLower().Equals("graph") || node.Type.ToLower().Equals("straighttable"))
            {
                var layoutTypeNode =
                    xDoc.SelectSingleNode("/GraphProperties/GraphLayout/FastChange");
                if (layoutTypeNode != null)
                {
                    // This entry shares the object's ObjectId, so QvSheet.FindChildById may return
                    // it instead of the object, depending on which was added first.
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

                var cyclicNode = xDoc.SelectSingleNode("/GraphProperties/_ExpressionDatas/" +
                    "ExpressionData//CycleGroup");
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
                var cyclicPseudoTypeNode =
                    xDoc.SelectSingleNode("/GraphProperties/Dimensions/ChartDimensionDataDef/PseudoDef[PseudoType='IS_CYCLIC_GROUP']");
                // Either a CycleGroup under any ExpressionData or an IS_CYCLIC_GROUP pseudo
                // dimension marks the chart as cyclic. The new type is built from the lowercased
                // type, such as "straighttableCyclicObject".
                if ((cyclicNode != null) || (cyclicPseudoTypeNode != null))
                {
                    var obj = new QvSheetItem(node.ObjectId) { Type = lowerType + "CyclicObject", Name = node.Name, ParentSheet = sheet };
                    sheet.Children.Add(obj);
                }
            }


            if (node.Type.ToLower().Equals("multibox"))
            {
                var rowsNode = xDoc.SelectSingleNode("//Layout//NoOfRows");
                // int.Parse throws on non-numeric row counts, and the exception propagates to
                // Load.
                if (rowsNode != null) (node as IQvSheetItem).MBRows = int.Parse(rowsNode.InnerText);
            }
            return node;
        }

        /// <summary>
        /// Reads "&lt;_path&gt;/&lt;id&gt;.xml" directly, without the search helper, and always
        /// sets Type to "Sheet". If SheetProperties/Name is absent, Name is left unchanged.
        /// </summary>
        protected IQvObject GetSheetNodeProperties(IQvSheet sheet)
        {
            sheet.Type = "Sheet";
            var xDoc = new System.Xml.XmlDocument();
            var fileName = _path + "/" + sheet.ObjectId + ".xml";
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

        /// <summary>
        /// Example: "=Minstring('Sales')" has its first quote at index 11. Substring(12) gives
        /// "Sales')", and cutting at the next quote (index 5) leaves "Sales". Without a closing
        /// quote, Substring(0, -1) throws, and the catch logs it and returns the original text.
        /// </summary>
        private string FixTranslation(string text)
        {
            if (text.StartsWith("=Minstring"))
            {
                try
                {
                    var s = text;
                    s = s.Substring(s.IndexOf("'", StringComparison.Ordinal) + 1);
                    s = s.Substring(0, s.IndexOf("'", StringComparison.Ordinal));
                    text = s;
                }
                catch (System.Exception exc)
                {
                    Logger.Log(exc, "");
                }
            }
            return text;
        }
    }
}
