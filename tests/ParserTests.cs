/*
 * Writes, per format, a temp export folder holding a chart marked with PseudoType IS_CYCLIC_GROUP,
 * a plain chart and that format's sheet and project files, then lets
 * GarvovexViewDocumentParserFactory pick a parser for it. The checks cover the parser's class
 * name, the cyclic children of its one sheet and, for V11SR1, an exclusive reopen of CH01.xml.
 */
using System.IO;
using System.Linq;
using velridex.Parser;
using Xunit;

namespace tests
{
    /// <summary>
    /// Each export format's parser, chosen by the factory from the marker files, finds a chart
    /// whose dimension is marked as a cyclic group through PseudoDef/PseudoType; the V11SR1 parser
    /// leaves no object file open.
    /// </summary>
    public class ParserTests
    {
        /// <summary>
        /// xUnit makes an instance per theory case; TestLog.Start logs once and returns early on
        /// later calls.
        /// </summary>
        public ParserTests()
        {
            TestLog.Start();
        }

        [Theory]
        [InlineData("TopLayout")]
        [InlineData("V11")]
        [InlineData("V11SR1")]
        public void ChartWithCyclicGroupPseudoTypeIsFound(string format)
        {
            var dir = Path.Combine(Path.GetTempPath(), "parser-" + format);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "CH01.xml"),
                "<GraphProperties><Frame><Name><v>Sales</v></Name></Frame><Dimensions><ChartDimensionDataDef>" +
                "<PseudoDef><PseudoType>IS_CYCLIC_GROUP</PseudoType></PseudoDef></ChartDimensionDataDef></Dimensions></GraphProperties>");
            File.WriteAllText(Path.Combine(dir, "CH02.xml"), "<GraphProperties><Frame><Name><v>Plain</v></Name></Frame></GraphProperties>");
            // {0} is filled with an empty string for TopLayout, giving FrameParentDef, and with
            // Prj for the other formats, giving PrjFrameParentDef; both list CH01 then CH02 by
            // their Document\ object ids.
            const string children = "<ChildObjects><{0}FrameParentDef><ObjectId>Document\\CH01</ObjectId></{0}FrameParentDef>" +
                                    "<{0}FrameParentDef><ObjectId>Document\\CH02</ObjectId></{0}FrameParentDef></ChildObjects>";
            if (format == "TopLayout")
            {
                File.WriteAllText(Path.Combine(dir, "TopLayout.xml"), "<TopLayout><SheetIdList><String>SH01</String></SheetIdList></TopLayout>");
                File.WriteAllText(Path.Combine(dir, "AllProperties.xml"), "<AllProperties><ActiveSheetId>SH01</ActiveSheetId></AllProperties>");
                File.WriteAllText(Path.Combine(dir, "SH01.xml"), "<SheetProperties><Name>Main</Name>" + string.Format(children, "") + "</SheetProperties>");
            }
            else
            {
                // The V11 and V11SR1 inputs differ only by the empty ContainerMembers element, so
                // that element alone separates the two parser choices expected below.
                File.WriteAllText(Path.Combine(dir, "GarvovexViewProject.xml"),
                    "<PrjGarvovexViewProject><SHEETS><PrjSheetProperties><SheetId>Document\\SH01</SheetId>" + string.Format(children, "Prj") +
                    "</PrjSheetProperties></SHEETS>" + (format == "V11SR1" ? "<ContainerMembers/>" : "") + "</PrjGarvovexViewProject>");
                File.WriteAllText(Path.Combine(dir, "SH01.xml"), "<SheetProperties><Name>Main</Name></SheetProperties>");
            }

            var parser = GarvovexViewDocumentParserFactory.Create(dir);

            Assert.Equal("GarvovexViewDocumentXmlParser" + (format == "TopLayout" ? "" : format), parser.GetType().Name);
            // Single throws unless the parser found exactly one sheet; CH02 carries no PseudoDef,
            // so only CH01 should pass the CyclicObject filter.
            var cyclic = parser.QvDocument.Sheets.Single().Children.Where(c => c.Type.EndsWith("CyclicObject")).ToList();
            Assert.Equal("CH01", cyclic.Single().ObjectId);
            // Opening with FileShare.None throws if the parser still holds a handle on CH01.xml;
            // the empty using block closes the file again at once.
            if (format == "V11SR1")
                using (File.Open(Path.Combine(dir, "CH01.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }
    }
}
