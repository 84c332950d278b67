/*
 * Builds a document model from a folder laid out with TopLayout.xml. Load records the folder,
 * reads the active sheet id from AllProperties.xml, then creates a sheet for each id in TopLayout
 * and fills it with ParseObject. ParseObject loads an object's XML, sets its type, graph mode and
 * name, adds pseudo items for FastChange and cyclic charts, and recurses into the objects it lists
 * as children. Every object found under a sheet, however deeply nested, is added to that sheet's
 * flat Children list with ParentSheet set, and the result is exposed through QvDocument.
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
    public class GarvovexViewDocumentXmlParser : IGarvovexViewDocumentParser
    {
        /// <summary>
        /// Id of the active sheet from AllProperties.xml; stays null if that file has no
        /// ActiveSheetId, in which case no sheet is made default.
        /// </summary>
        private string _defaultSheetId;
        private string _path = string.Empty;
        private readonly IQvDocument _qvDocument = new QvDocument();

        public IQvDocument QvDocument
        {
            get { return _qvDocument; }
        }

        /// <summary>
        /// Leaves the document empty until Load is called.
        /// </summary>
        public GarvovexViewDocumentXmlParser() { }

        public GarvovexViewDocumentXmlParser(string path)
        {
            Load(path);
        }

        public void Load(string path)
        {
            _path = path;
            // The active sheet id must be read before TopLayout is parsed, because the sheet loop
            // compares each id against it. A missing or malformed AllProperties.xml throws out of
            // Load.
            SetActiveSheetId();
            ParseTopLayout(_path + "/TopLayout.xml");
        }

        protected void SetActiveSheetId()
        {
            var xDoc = new System.Xml.XmlDocument();
            xDoc.Load(_path + "/AllProperties.xml");
            var activeSheetNode = xDoc.SelectSingleNode("//ActiveSheetId");
            if (activeSheetNode != null)
            {
                _defaultSheetId = activeSheetNode.InnerText;
            }
        }

        protected void ParseTopLayout(string topLayoutPath)
        {
            var xDoc = new System.Xml.XmlDocument();
            XmlNodeList nodes;
            try
            {
                xDoc.Load(topLayoutPath);
                nodes = xDoc.SelectNodes("TopLayout/SheetIdList//String");
            }
            catch
            {
                // Any failure loading TopLayout.xml replaces the original exception with a parse
                // exception carrying a fixed message.
                throw new GarvovexViewDocumentXmlParseException("An error occured when loading sheets from TopLayout");
            }
            if (nodes != null) foreach (XmlNode node in nodes)
            {
                var sheet = new QvSheet(node.InnerText);
                // The sheet is added before its objects are parsed, so it stays in the document
                // even if parsing them fails.
                _qvDocument.Sheets.Add(sheet);

                if (sheet.ObjectId.Equals(_defaultSheetId))
                {
                    _qvDocument.DefaultSheet = sheet;
                }

                try
                {
                    // The sheet is passed both as the node to parse and as the owner of every item
                    // found beneath it. An exception from any depth is logged here and parsing
                    // moves on to the next sheet, keeping the items collected so far.
                    ParseObject(sheet, sheet);
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, "wtf");
                }
            }
        }

        protected IQvObject ParseObject(IQvObject node, IQvSheet sheet)
        {
            var xDoc = new System.Xml.XmlDocument();
            // Returns null without touching the node when no definition file is found; callers
            // skip such items.
            var fileInfo = GarvovexViewDocumentHelper.SearchForObjectDefinition(_path, node.ObjectId, "GarvovexViewDocumentXmlParser::SearchForObjectDefintion");
            if (fileInfo == null) return null;
            try
            {
                using (var stream = fileInfo.OpenRead()) xDoc.Load(stream);
            }
            catch
            {
                throw new FileNotFoundException("Error reading file: " + fileInfo.FullName);
            }

            // The type is the name of the document's first child node without the word Properties,
            // e.g. GraphProperties gives Graph.
            var type = xDoc.FirstChild.LocalName.Replace("Properties", "");
            node.Type = type;
            // Graphs default to Normal mode. A pivot table switches the mode only, while a
            // straight table also changes the type to StraightTable, which the later straighttable
            // checks rely on. Sheets are not sheet items, so no mode is set on them.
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
                // The name comes from the first of three places found: a sheet's Name, a frame's
                // Name/v, or a button's Text/v; otherwise it stays unset.
                var nameNode = xDoc.SelectSingleNode("SheetProperties/Name");
                if (nameNode != null)
                {
                    node.Name = FixTranslation(nameNode.InnerText);
                }
                else
                {
                    nameNode = xDoc.SelectSingleNode("//Frame/Name/v");
                    if (nameNode != null)
                    {
                        node.Name = FixTranslation(nameNode.InnerText);
                    }
                    else
                    {
                        nameNode = xDoc.SelectSingleNode("ButtonProperties/Text/v");
                        if (nameNode != null)
                        {
                            node.Name = FixTranslation(nameNode.InnerText);
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Logger.Log(exc, "");
            }

            // Child ids normally come from ChildObjects entries; a container lists its members
            // under ContainerItemDef instead, and that list replaces the first.
            var childNodes = xDoc.SelectNodes("//ChildObjects/FrameParentDef//ObjectId");
            if (node.Type.ToLower().Equals("container"))
            {
                childNodes = xDoc.SelectNodes("//ContainerItemDef//Id");
            }

            if (node.Type.ToLower().Equals("multibox"))
            {
                var rowsNode = xDoc.SelectSingleNode("//Layout//NoOfRows");
                // int.Parse throws on a non-numeric row count; with no local catch, the exception
                // propagates up to the per-sheet catch in ParseTopLayout.
                if (rowsNode != null) (node as IQvSheetItem).MBRows = int.Parse(rowsNode.InnerText);
            }

            if (node.Type.ToLower().Equals("graph") || node.Type.ToLower().Equals("straighttable"))
            {
                var layoutTypeNode =
                    xDoc.SelectSingleNode("/GraphProperties/GraphLayout/FastChange");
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
                // Any CycleGroup under an expression, or a dimension whose pseudo type is
                // IS_CYCLIC_GROUP, marks the chart cyclic; e.g. type straighttable yields an extra
                // item of type straighttableCyclicObject.
                if ((cyclicNode != null) || (cyclicPseudoTypeNode != null))
                {
                    var obj = new QvSheetItem(node.ObjectId)
                    {
                        Type = lowerType + "CyclicObject",
                        Name = node.Name,
                        ParentSheet = sheet
                    };
                    sheet.Children.Add(obj);
                }
            }

            if (childNodes != null)
            {
                // Each child id has its "Document\" prefix removed, is parsed recursively, and is
                // dropped when its file cannot be found. Items nested deeper are added to the
                // sheet before their parent.
                foreach (var childItem in childNodes.Cast<XmlNode>()
                    .Select(childNode => ParseObject(new QvSheetItem(childNode.InnerText.Replace("Document\\", "")), sheet) as QvSheetItem)
                    .Where(obj => obj != null))
                {
                    if (sheet == null || sheet.Children == null) Logger.Log("sdfdsfd");
                    childItem.ParentSheet = sheet;
                    sheet.Children.Add(childItem);
                }
            }
            return node;
        }

        private string FixTranslation(string text)
        {
            // Example: =Minstring('Sales') becomes Sales, the text between the first two single
            // quotes. If a quote is missing, Substring throws, the error is logged and the text is
            // returned unchanged.
            if (text.StartsWith("=Minstring"))
            {
                try
                {
                    var s = text;
                    s = s.Substring(s.IndexOf("'", StringComparison.Ordinal) + 1);
                    s = s.Substring(0, s.IndexOf("'", StringComparison.Ordinal));
                    text = s;
                }
                catch (Exception exc)
                {
                    Logger.Log(exc, "");
                }
            }
            return text;
        }
    }
}
