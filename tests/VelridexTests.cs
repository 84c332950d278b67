/*
 * Loads and saves script documents through ScriptDocument.LoadFromXML and ToXML, starting from the
 * GuiGenerator data files beside the test assembly, and runs the generator under mono on a saved
 * document to inspect the plan it writes. Each test instance first starts logging and loads ui.xml
 * into ActionConfigurationManager, the configuration through which Action turns mapping names into
 * scenario actions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using velridex;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.Document.impl;
using velridex.VelteLin;
using Xunit;

namespace tests
{
    /// <summary>
    /// Script documents of the velridex program, built from its GuiGenerator data files (no WPF
    /// type is touched), the generator run on a saved document as velridex lays it out, and the
    /// layout document's change event.
    /// </summary>
    public class VelridexTests
    {
        /// <summary>
        /// CodeBase is a URI, so LocalPath turns it into a file path before the folder is taken.
        /// </summary>
        private static readonly string TestsDir = Path.GetDirectoryName(new Uri(typeof(VelridexTests).Assembly.CodeBase).LocalPath);
        private static readonly string GuiGenerator = Path.Combine(TestsDir, "GuiGenerator");

        public VelridexTests()
        {
            TestLog.Start();
            ActionConfigurationManager.LoadUiConfig(Path.Combine(GuiGenerator, "ui.xml"));
        }

        /// <summary>
        /// Properties are read as name, value pairs: objectid, LB01 sets objectid to LB01, and an
        /// odd count throws IndexOutOfRangeException on the last name.
        /// </summary>
        private static IScenarioAction Action(string mapping, params string[] properties)
        {
            var action = ScenarioActionFactory.Create(ActionConfigurationManager.GetActionFromMapping(mapping));
            for (var i = 0; i < properties.Length; i += 2)
                action.Properties[properties[i]] = properties[i + 1];
            return action;
        }

        private static ScriptDocument Load(string file)
        {
            var xml = new XmlDocument();
            xml.Load(file);
            var doc = new ScriptDocument();
            Assert.True(doc.LoadFromXML(xml, file));
            return doc;
        }

        /// <summary>
        /// Returns the saved text so a round trip can be checked by exact string comparison.
        /// </summary>
        private static string Save(ScriptDocument doc, string file)
        {
            var xml = new XmlDocument();
            doc.ToXML(xml);
            xml.Save(file);
            return xml.OuterXml;
        }

        [Fact]
        public void DocumentFromDefaultRoundTripsThroughSavedFileAndGeneratorAcceptsIt()
        {
            var doc = Load(Path.Combine(GuiGenerator, "default.xml"));
            Assert.Equal(new[] { "JMeter", "LoadScript", "12" }, new[] { doc.Method, doc.Type, doc.QvVersion });
            Assert.Equal("Open Document", doc.Scenario.Single().Config.Mapping);
            Assert.Equal("USER", doc.Variables.Headers);
            Assert.Equal(ScriptVariables.AuthenticationType.Header, doc.Variables.Authentication);
            Assert.Equal(-1, doc.Settings.Thread.Duration);

            doc.Settings.DocumentUrl = "http://viewserver.example/view/opendoc.htm?document=Sales&host=vs";
            doc.SetThreadCount(5);
            doc.SetThreadLoopCount(2);
            doc.Variables.UseSectionAccess = true;
            doc.Variables.SectionAccessFile = @"..\SupportFiles\sa.csv";
            doc.Variables.UseReducedDocumentList = true;
            doc.Variables.ReducedDocumentListFile = @"..\SupportFiles\docs.csv";
            doc.Variables.DoSaveBinaryFiles = true;
            var sheet = Action("Change Sheet", "objectid", "SH01");
            var listBox = Action("ListBox", "objectid", "LB01", "extractor", "Static selection", "value", "Sweden", "valuebyid", "FALSE");
            var loop = Action("TESTLOOP", "value", "3");
            loop.Children.Add(Action("Chart", "objectid", "CH01", "extractor", "Randomize from all", "nbrselected", "2"));
            loop.Children.Add(Action("Timer Delay - ConstantTimer", "delay", "2"));
            // Scenario already holds Open Document from default.xml, so these land at indexes 1 to
            // 4, the indexes the reload checks below rely on.
            doc.Scenario.AddRange(new[] { sheet, listBox, loop, Action("Comment", "comment", " totals checked below ") });
            Assert.IsType<ChangeSheetAction>(sheet);
            // By now the ListBox action refers to the very Change Sheet action created before it.
            Assert.Same(sheet, ((ISheetScenarioAction)listBox).SheetAction);

            var dir = Path.Combine(Path.GetTempPath(), "velridex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var file = Path.Combine(dir, "Sales.xml");
                var saved = Save(doc, file);
                var reloaded = Load(file);
                // Saving the reloaded document must give the same text as the first save, so the
                // round trip neither loses nor reorders anything.
                Assert.Equal(saved, Save(reloaded, Path.Combine(dir, "again.xml")));
                Assert.True(reloaded.Variables.UseSectionAccess && reloaded.Variables.DoSaveBinaryFiles);
                Assert.Equal(@"..\SupportFiles\docs.csv", reloaded.Variables.ReducedDocumentListFile);
                Assert.Equal(new[] { "Open Document", "Change Sheet", "ListBox", "TESTLOOP", "Comment" }, reloaded.Scenario.Select(a => a.Config.Mapping));
                Assert.Equal(new[] { "Chart", "Timer Delay - ConstantTimer" }, reloaded.Scenario[3].Children.Select(a => a.Config.Mapping));
                Assert.IsType<CommentAction>(reloaded.Scenario[4]);
                Assert.Equal("Sweden", reloaded.Scenario[2].Properties["value"]);

                // The generator, started as velridex starts it: from its folder, writing into the
                // ScriptExecutor\DestJMXs folder that the build lays out beside the exe folder.
                var generator = Path.GetFullPath(Path.Combine(TestsDir, "..", "..", "..", "..", "velridex", "bin",
                    new DirectoryInfo(TestsDir).Parent.Name, "net48", "Generator"));
                // For a TestsDir of tests/bin/Debug/net48, four levels up is the folder holding
                // tests, so generator is velridex/bin/Debug/net48/Generator and jmx is
                // velridex/bin/Debug/ScriptExecutor/DestJMXs/Sales.jmx.
                var jmx = Path.Combine(generator, "..", "..", "ScriptExecutor", "DestJMXs", "Sales.jmx");
                // File.Delete ignores a missing file but throws if DestJMXs itself is missing;
                // clearing it means the Load below can only read a plan written by this run.
                File.Delete(jmx);
                // The output path is relative to WorkingDirectory and names the same file as jmx.
                var info = new ProcessStartInfo("mono", $"jmeterpp4qv.exe --input=\"{file}\" --output=\"..\\..\\ScriptExecutor\\DestJMXs\\Sales.jmx\" --remove")
                {
                    WorkingDirectory = generator, UseShellExecute = false, RedirectStandardOutput = true
                };
                string printed;
                using (var process = Process.Start(info))
                {
                    // Standard output is read to the end before WaitForExit so the child cannot
                    // block on a full pipe.
                    printed = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
                // The printed text is the failure message, so any ERROR line shows up in the test
                // result.
                Assert.False(printed.Contains("ERROR"), printed);
                var plan = new XmlDocument();
                plan.Load(jmx);
                // Section access, the reduced document list file, the loop and the chart must each
                // reach the plan as an element with the matching testname.
                Assert.NotNull(plan.SelectSingleNode("//*[starts-with(@testname, 'Open Document with SA')]"));
                Assert.NotNull(plan.SelectSingleNode("//CSVDataSet[@testname='ReducedDocs from file']"));
                Assert.NotNull(plan.SelectSingleNode("//LoopController[@testname='TESTLOOP']"));
                Assert.NotNull(plan.SelectSingleNode("//*[starts-with(@testname, 'Chart [CH01]')]"));
                // Relative to ScriptExecutor, JMeter's working folder: where the log collection looks.
                Assert.StartsWith("../Analyzer/JMeterExecutions/", plan.SelectSingleNode("//elementProp[@name='LOGFILE']/stringProp[@name='Argument.value']").InnerText);
                // The plan lies outside dir, so the finally block does not remove it.
                File.Delete(jmx);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SheetAddedToNewLayoutDocumentRaisesChanged()
        {
            var layout = new QvDocument();
            var changes = 0;
            // Adding a sheet to Sheets alone must raise OnChanged exactly once on the owning
            // document.
            layout.OnChanged += d => changes++;
            layout.Sheets.Add(new QvSheet("SH01"));
            Assert.Equal(1, changes);
        }

        [Fact]
        public void OldDocumentGetsSectionAccessAndNewTimerAttributes()
        {
            var xml = new XmlDocument();
            xml.LoadXml(@"<script method='JMeter' type='LoadScript' qlikview='11'><settings><document url='http://vs/'/>
<thread duration='-1' loopcount='1' rampup='1' threadcount='1'/></settings><variables><set name='HEADERFILE' value='users.csv' headers='USER'/></variables>
<scenario><generic action='Open Document with SA'/><generic action='Timer Delay - UniformTimer' timer='10' deviation='5'/></scenario></script>");
            var doc = new ScriptDocument();
            // The older layout stores steps as generic elements named by an action attribute; a
            // null file name is accepted here.
            Assert.True(doc.LoadFromXML(xml, null));
            // Open Document with SA is split into a plain Open Document step plus
            // UseSectionAccess, with the HEADERFILE value taken as the section access file.
            Assert.True(doc.Variables.UseSectionAccess);
            Assert.Equal("users.csv", doc.Variables.SectionAccessFile);
            Assert.Equal("Open Document", doc.Scenario[0].Config.Mapping);
            // UniformTimer's timer 10 and deviation 5 become min 10 and max 15, stored as strings.
            Assert.Equal(new object[] { "10", "15" }, new[] { doc.Scenario[1].Properties["min"], doc.Scenario[1].Properties["max"] });
        }

        [Fact]
        public void BasicAuthenticationDocumentCarriesNoHeaders()
        {
            var doc = Load(Path.Combine(GuiGenerator, "default.xml"));
            doc.Variables.Authentication = ScriptVariables.AuthenticationType.Anonymous;
            var xml = new XmlDocument();
            doc.ToXML(xml);
            // Anonymous saves an empty headers attribute and TRUE for usebasicauth.
            Assert.Equal("", xml.SelectSingleNode("//set[@name='HEADERFILE']/@headers").Value);
            Assert.Equal("TRUE", xml.SelectSingleNode("//set[@name='BASICAUTHENTICATION']/@usebasicauth").Value);
            var reloaded = new ScriptDocument();
            Assert.True(reloaded.LoadFromXML(xml, null));
            Assert.True(reloaded.Variables.UseBasicAuthentication);
            // The properties tab selects Header before it shows the loaded flag as Anonymous.
            reloaded.Variables.Authentication = ScriptVariables.AuthenticationType.Header;
            // Switching to Header leaves the flag true, yet the save below writes FALSE, so the
            // saved value follows Authentication, not the flag.
            Assert.True(reloaded.Variables.UseBasicAuthentication);
            xml = new XmlDocument();
            reloaded.ToXML(xml);
            Assert.Equal("FALSE", xml.SelectSingleNode("//set[@name='BASICAUTHENTICATION']/@usebasicauth").Value);
        }

        [Fact]
        public void ActionForbiddenForScriptTypeIsReported()
        {
            // Messages (here: no settings file beside the test runner) go to the console, silenced.
            var consoleOutput = MessageOutput.IsConsoleOutput;
            MessageOutput.IsConsoleOutput = MessageOutput.IsSilent = true;
            try
            {
                // IsActionIllegal reads the script type from the manager held by
                // velridex.Program's non-public static ProgramManager property, so the test
                // installs its own manager there by reflection.
                var manager = new ProgramManager();
                typeof(ProgramManager).Assembly.GetType("velridex.Program")
                    .GetProperty("ProgramManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, manager);
                // A regression script forbids Add Note but allows ListBox; a load script allows
                // Add Note.
                manager.ScriptDocument.Type = ScriptDocument.DOCUMENT_TYPE_REGRESSIONSCRIPT;
                Assert.True(ActionConfigurationManager.IsActionIllegal("Add Note"));
                Assert.False(ActionConfigurationManager.IsActionIllegal("ListBox"));
                manager.ScriptDocument.Type = ScriptDocument.DOCUMENT_TYPE_LOADSCRIPT;
                Assert.False(ActionConfigurationManager.IsActionIllegal("Add Note"));
            }
            finally
            {
                MessageOutput.IsConsoleOutput = consoleOutput;
                MessageOutput.IsSilent = false;
            }
        }
    }
}
