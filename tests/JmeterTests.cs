/*
 * Tests the jmeterpp4qv tool from start to finish. Each test builds a project with Project, and
 * Generate writes it to a fresh temp folder, runs the tool under Mono from ExeDir and loads the
 * .jmx it writes. The rest of the tests walk that plan with small XPath helpers. In a JMeter plan
 * the children of an element sit in the hashTree sibling that follows it, so TreeOf steps from an
 * element to its children and the other helpers read names and properties inside such a tree.
 * Target is the tree of the GarvovexView thread group, where the scenario's steps end up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace tests
{
    /// <summary>
    /// Runs jmeterpp4qv.exe under Mono from its output folder (where its templates lie) on project
    /// files written to a temp folder, and reads the .jmx it writes.
    /// </summary>
    public class JmeterTests
    {
        /// <summary>
        /// Worked out once for the class, from where the test assembly was loaded.
        /// </summary>
        private static readonly string ExeDir = FindExeDir();

        /// <summary>
        /// Actions are numbered in document order, counting the loop body but not the TESTLOOP
        /// itself or the disabled LB09. So for a load script: Open Sales #1, UniformTimer #2,
        /// Change Sheet #3, LB01 #4, LB02–Gaussian #5–#7, MultiBox #8, ConstantTimer #9, Chart #10.
        /// The timers are given in whole seconds: min 3 and max 5 give delay 3000 and range 2000.
        /// </summary>
        private const string Scenario = @"
<generic action=""Open Document"" label=""Open Sales"" />
<generic action=""Timer Delay - UniformTimer"" min=""3"" max=""5"" />
<generic action=""Change Sheet"" objectid=""SH01"" />
<generic action=""ListBox"" objectid=""LB01"" extractor=""Randomize from all"" value=""{UNSEEDED}"" />
<generic action=""ListBox"" objectid=""LB09"" extractor=""Static selection"" value=""x"" enabled=""FALSE"" />
<generic action=""TESTLOOP"" value=""3"">
  <generic action=""ListBox"" objectid=""LB02"" extractor=""Static selection"" value=""Sweden"" />
  <generic action=""ListBox"" objectid=""LB03"" extractor=""Static selection"" value=""Norway"" />
  <generic action=""Timer Delay - GaussianTimer"" average=""4"" deviation=""1"" />
</generic>
<generic action=""MultiBox"" objectid=""MB01"" extractor=""Static selection"" value=""2024"" />
<generic action=""Timer Delay - ConstantTimer"" delay=""2"" />
<generic action=""Chart"" objectid=""CH01"" extractor=""Randomize from all"" nbrselected=""2"" />";

        private static string FindExeDir()
        {
            // tests/bin/<Configuration>/net48/tests.dll -> jmeterpp4qv/bin/<Configuration>/net48
            var testsDir = Path.GetDirectoryName(new Uri(typeof(JmeterTests).Assembly.CodeBase).LocalPath);
            // The configuration folder name (for example Debug) is taken from the tests' own
            // output path, so the tool is looked for in the build of the same configuration.
            var configuration = new DirectoryInfo(testsDir).Parent.Name;
            return Path.GetFullPath(Path.Combine(testsDir, "..", "..", "..", "..", "jmeterpp4qv", "bin", configuration, "net48"));
        }

        private static string Project(string scenario, string type = "LoadScript", string version = "12",
            string method = "JMeter", string variables = "")
        {
            // The document URL gives the WEBSERVER, DOCUMENT and SERVER arguments
            // (viewserver.example, Sales, vs); &amp; is the XML escape for the & between its query
            // parameters. Variables and scenario are put in as raw XML.
            return $@"<?xml version=""1.0"" encoding=""UTF-8""?>
<script method=""{method}"" type=""{type}"" qlikview=""{version}"" GUIversion=""1.0"">
  <settings>
    <document url=""http://viewserver.example/view/opendoc.htm?document=Sales&amp;host=vs"" />
    <thread duration=""600"" loopcount=""2"" rampup=""5"" threadcount=""10"" />
  </settings>
  <variables>{variables}</variables>
  <scenario>{scenario}</scenario>
</script>";
        }

        /// <summary>Returns the written plan, or null when the tool wrote none.</summary>
        private static XmlDocument Generate(string project, out string printed, params string[] options)
        {
            // Uses the input name plan.xml and always passes --output.
            return Generate(project, "plan.xml", true, out printed, options);
        }

        /// <summary>
        /// Writes the project as <paramref name="inputName"/> and reads plan.jmx beside it, named by
        /// --output or else by the tool; returns null when that is missing or the project changed.
        /// </summary>
        private static XmlDocument Generate(string project, string inputName, bool outputOption, out string printed,
            params string[] options)
        {
            // A GUID gives each run its own folder. The finally block deletes it even when the
            // tool cannot be started.
            var dir = Path.Combine(Path.GetTempPath(), "jmeterpp4qv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var input = Path.Combine(dir, inputName);
            // The output path is always plan.jmx beside the input. Without --output the tool has
            // to choose that same name by itself.
            var output = Path.Combine(dir, "plan.jmx");
            File.WriteAllText(input, project);
            try
            {
                var info = new ProcessStartInfo("mono",
                    $"jmeterpp4qv.exe --input=\"{input}\" " + (outputOption ? $"--output=\"{output}\" " : "") +
                    string.Join(" ", options))
                {
                    WorkingDirectory = ExeDir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = Process.Start(info))
                {
                    // Both streams are read asynchronously before the wait, so neither pipe can
                    // fill up and stall the tool. The wait is capped at 60000 ms, one minute.
                    var stdout = process.StandardOutput.ReadToEndAsync();
                    var stderr = process.StandardError.ReadToEndAsync();
                    // A run that hangs is stopped and counts as one that wrote nothing.
                    if (!process.WaitForExit(60000)) process.Kill();
                    // Result waits for each read to finish; stderr text is appended after stdout.
                    printed = stdout.Result + stderr.Result;
                }
                // The project file is compared after the run, so a tool that rewrote its input
                // counts as having written nothing, just like one that wrote no plan.
                if (!File.Exists(output) || File.ReadAllText(input) != project) return null;
                var doc = new XmlDocument();
                doc.Load(output);
                return doc;
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static XmlNode TreeOf(XmlNode element)
        {
            // [1] picks the nearest following hashTree. If an element has no tree of its own, this
            // reaches the next element's tree instead.
            return element.SelectSingleNode("following-sibling::hashTree[1]");
        }

        private static XmlNode Target(XmlDocument doc)
        {
            return TreeOf(doc.SelectSingleNode("//ThreadGroup[@testname='GarvovexView']"));
        }

        private static string[] Names(XmlNode tree)
        {
            // hashTree siblings are skipped. Every other child must have a testname attribute, or
            // the lookup throws a NullReferenceException.
            return tree.ChildNodes.Cast<XmlNode>().Where(n => n.Name != "hashTree")
                .Select(n => n.Attributes["testname"].Value).ToArray();
        }

        private static XmlNode Child(XmlNode tree, string testname)
        {
            // The testname is placed inside single quotes in the XPath, so it must not contain
            // one. Only direct children of the tree are searched.
            return tree.SelectSingleNode("*[@testname='" + testname + "']");
        }

        private static string Prop(XmlNode element, string name)
        {
            // A missing property makes SelectSingleNode return null, and reading InnerText then
            // throws.
            return element.SelectSingleNode("*[@name='" + name + "']").InnerText;
        }

        private static string Argument(XmlDocument doc, string name)
        {
            // Searches the whole document for the user-defined variable of that name and returns
            // its value.
            return doc.SelectSingleNode("//elementProp[@name='" + name + "']/stringProp[@name='Argument.value']").InnerText;
        }

        [Fact]
        public void LoadScriptGivesThreadSettingsVariablesAndOneRenamedClonePerAction()
        {
            // --remove drops the disabled template parts; the second half of this test checks what
            // is left.
            var doc = Generate(Project(Scenario), out var printed, "--remove");

            Assert.NotNull(doc);
            Assert.Contains("Finished!", printed);
            // qlikview="12" in the project shows up as "Version 12" at the start of the plan
            // comments.
            Assert.StartsWith("Version 12", doc.SelectSingleNode("//stringProp[@name='TestPlan.comments']").InnerText);
            var group = doc.SelectSingleNode("//ThreadGroup[@testname='GarvovexView']");
            // Each project value is wrapped in JMeter's __P(name,default), so a property given on
            // the JMeter command line overrides the value and the project's number is the
            // fallback.
            Assert.Equal("${__P(vThreads,10)}", Prop(group, "ThreadGroup.num_threads"));
            Assert.Equal("${__P(vRampup,5)}", Prop(group, "ThreadGroup.ramp_time"));
            Assert.Equal("${__P(vLoopCount,2)}", group.SelectSingleNode("elementProp/stringProp[@name='LoopController.loops']").InnerText);
            Assert.Equal("true", Prop(group, "ThreadGroup.scheduler"));
            Assert.Equal("${__P(vDuration,600)}", Prop(group, "ThreadGroup.duration"));
            Assert.Equal("${__P(wsInput,viewserver.example)}", Argument(doc, "WEBSERVER"));
            Assert.Equal("${__P(docInput,Sales)}", Argument(doc, "DOCUMENT"));
            Assert.Equal("${__P(srvInput,vs)}", Argument(doc, "SERVER"));
            // The numbering traced under Scenario: disabled LB09 takes no number and the loop
            // itself is unnumbered, so MultiBox is #8, not #5. The timer names carry the delay and
            // range, or just the delay, in milliseconds.
            Assert.Equal(new[]
            {
                "Open Sales #1", "Timer Delay - UniformTimer [3000,2000] #2", "Change Sheet [SH01] #3", "ListBox [LB01] #4",
                "TESTLOOP", "MultiBox [MB01] #8", "Timer Delay - ConstantTimer [2000] #9", "Chart [CH01] #10"
            }, Names(Target(doc)));
            // The step's objectid reaches its preprocessor script as $/SH01/$.
            Assert.Contains("$/SH01/$", TreeOf(Child(Target(doc), "Change Sheet [SH01] #3")).SelectSingleNode(".//JSR223PreProcessor").InnerText);
            // --remove drops the disabled template groups and elements but keeps the results view.
            Assert.Null(doc.SelectSingleNode("//ThreadGroup[@testname='Generic actions']"));
            // Exactly one disabled element may be left: the results view.
            Assert.Equal(new[] { "View Results Tree" },
                doc.SelectNodes("//*[@enabled='false']").Cast<XmlNode>().Select(n => n.Attributes["testname"].Value));
        }

        [Fact]
        public void RegressionScriptEnablesRegElementsAndWrapsTheScenario()
        {
            // Same scenario as a regression script for version 11, without --remove.
            var doc = Generate(Project(Scenario, "RegressionScript", "11"), out var printed);

            Assert.NotNull(doc);
            Assert.StartsWith("Version 11", doc.SelectSingleNode("//stringProp[@name='TestPlan.comments']").InnerText);
            var names = Names(Target(doc));
            // Skip(2) passes over two leading elements. The reg-- store element for Open Doc takes
            // number #2, so every later action moves up one (LB02 becomes #6).
            Assert.Equal(new[] { "Open Sales #1", "reg-- If Controller (create file)", "reg-- BeanShell - Store objects for Open Doc #2" },
                names.Skip(2).Take(3));
            Assert.Equal("reg-- If Controller (write closing tag to file)", names.Last());
            // There is exactly one closing-tag writer, and it is the last element of the group.
            Assert.Single(names, n => n.StartsWith("reg-- If Controller (write"));
            // Every reg-- element under the target is enabled, whatever its depth, except the
            // ResultSaver.
            Assert.All(Target(doc).SelectNodes(".//*[starts-with(@testname, 'reg--') and not(self::ResultSaver)]").Cast<XmlElement>(),
                e => Assert.Equal("true", e.GetAttribute("enabled")));
            // ResultSaver follows DOSAVEBINARYFILES, which this project does not set.
            Assert.Equal("False", ((XmlElement)Child(Target(doc), "reg-- Save responses")).GetAttribute("enabled"));
            // TESTNAME is the input file name without its extension (plan.xml gives plan), and
            // THREAD_ITERATION uses the same loop-count property as the thread group.
            Assert.Equal("..\\RegressionResults", Argument(doc, "RESULTDIR"));
            Assert.Equal("plan", Argument(doc, "TESTNAME"));
            Assert.Equal("${__P(vLoopCount,2)}", Argument(doc, "THREAD_ITERATION"));
            // The loop body goes before the counter reset, which stays last in the loop.
            var loop = TreeOf(Child(Target(doc), "TESTLOOP"));
            Assert.Equal(new[]
            {
                "reg-- TestLoop - Counter", "ListBox [LB02] #6", "ListBox [LB03] #7", "Timer Delay - GaussianTimer [4000,1000] #8",
                "reg-- TestLoop Counter - reset"
            }, Names(loop));
            // The counter's end value is the loop's value="3".
            Assert.Equal("3", Prop(Child(loop, "reg-- TestLoop - Counter"), "CounterConfig.end"));
            // The request under LB02 carries its own quoted label, which ties the saved responses
            // to the step.
            Assert.Contains("\"ListBox [LB02] #6\"",
                TreeOf(Child(TreeOf(Child(loop, "ListBox [LB02] #6")), "ListBox Request")).InnerText);
        }

        [Fact]
        public void LoopBodiesTimersAndExtractorsLandWhereTheRulesPutThem()
        {
            // No --remove this time, so the disabled template groups stay in the plan.
            var doc = Generate(Project(Scenario), out var printed);
            var target = Target(doc);

            // Without --remove the template groups stay (disabled).
            Assert.Equal("false", ((XmlElement)doc.SelectSingleNode("//ThreadGroup[@testname='Generic actions']")).GetAttribute("enabled"));
            var loop = Child(target, "TESTLOOP");
            // The TESTLOOP's value="3" becomes the loop controller's count.
            Assert.Equal("3", Prop(loop, "LoopController.loops"));
            // In a load script the loop body keeps the plain numbering #5–#7. reg-- names are
            // filtered out in case any template elements remain in the loop tree.
            Assert.Equal(new[] { "ListBox [LB02] #5", "ListBox [LB03] #6", "Timer Delay - GaussianTimer [4000,1000] #7" },
                Names(TreeOf(loop)).Where(n => !n.StartsWith("reg--")));

            var uniform = target.SelectSingleNode(".//UniformRandomTimer");
            // min 3 becomes delay 3000, and max 5 becomes range (5 − 3) × 1000 = 2000.
            Assert.Equal("3000", Prop(uniform, "ConstantTimer.delay"));
            Assert.Equal("2000", Prop(uniform, "RandomTimer.range"));
            var gaussian = target.SelectSingleNode(".//GaussianRandomTimer");
            // The Gaussian timer's average 4 becomes delay 4000, and deviation 1 becomes range
            // 1000.
            Assert.Equal("4000", Prop(gaussian, "ConstantTimer.delay"));
            Assert.Equal("1000", Prop(gaussian, "RandomTimer.range"));
            // .//ConstantTimer matches only elements named ConstantTimer, so the uniform and
            // Gaussian timers, which merely carry a ConstantTimer.delay property, are not found
            // here.
            Assert.Equal("2000", Prop(target.SelectSingleNode(".//ConstantTimer"), "ConstantTimer.delay"));

            // A step's extractor lands under the Poll of the step before it; {UNSEEDED} flips the
            // seeded/unseeded pair.
            var poll = TreeOf(Child(TreeOf(Child(target, "Change Sheet [SH01] #3")), "Poll"));
            // LB01 #4's extractor sits under the Poll of Change Sheet #3, the step before it. Its
            // {UNSEEDED} value turns the unseeded variant on and the seeded one off.
            Assert.Equal("false", ((XmlElement)Child(poll, "SEEDED random value")).GetAttribute("enabled"));
            Assert.Equal("true", ((XmlElement)Child(poll, "UNSEEDED random value")).GetAttribute("enabled"));
            Assert.Contains("$/LB01/$", poll.InnerText);
            // Inside the loop the same rule holds: LB03's static value Norway lands under the Poll
            // of LB02 #5.
            var loopPoll = TreeOf(Child(TreeOf(Child(TreeOf(loop), "ListBox [LB02] #5")), "Poll"));
            Assert.Contains("$/Norway/$", Child(loopPoll, "Static value").InnerText);
            // MultiBox extractors wait for the step's own 'MB click'.
            var click = TreeOf(Child(TreeOf(Child(target, "MultiBox [MB01] #8")), "MB click"));
            Assert.Contains("$/2024/$", Child(click, "Static value").InnerText);
            // A chart extractor lands under the last Poll and again under the last Request.
            var multibox = TreeOf(Child(target, "MultiBox [MB01] #8"));
            foreach (var anchor in new[] { "Poll", "MultiBox Request" })
            {
                var chart = Child(TreeOf(Child(multibox, anchor)), "SEEDED random values").InnerText;
                Assert.Contains("$/CH01/$", chart);
                Assert.Contains("\"C1,C2,C3,C4\"", chart);
                Assert.Contains("\"2\"", chart);
            }
            // The disabled LB09 leaves no trace anywhere in the target tree.
            Assert.DoesNotContain("LB09", target.InnerXml);
        }

        [Fact]
        public void ProjectVariablesSwitchTemplateElements()
        {
            // The headers "User, Group" are split at the comma and trimmed into two header names,
            // and the CSV columns become H1,H2, one per header. A section-access file switches
            // Open Document to its SA variant. {SCRIPTNAME} and {DATETIME} in the log path are
            // replaced.
            const string variables = @"
<set name=""HEADERFILE"" value=""./headers.csv"" headers=""User, Group"" />
<set name=""USESECTIONACCESS"" value=""./sa.csv"" sectionaccess=""TRUE"" />
<set name=""LOGFILE"" value=""..\Logs\{SCRIPTNAME}_{DATETIME}.jtl"" />";
            const string scenario = @"
<generic action=""Open Document"" />
<generic action=""SearchObject"" objectid=""SO01"" extractor=""Static selection"" value=""A"" searchfromfile=""true"" searchstring=""terms.csv"" />";
            // -t chooses the QV10 template, so the plan says Version 10 although the project says
            // 12.
            var doc = Generate(Project(scenario, variables: variables), out var printed, "--remove", "-t", "Generic-QV10.jmx");

            Assert.StartsWith("Version 10", doc.SelectSingleNode("//stringProp[@name='TestPlan.comments']").InnerText);
            // Relative file values are put under the wdir property, with an empty default.
            Assert.Equal("${__P(wdir,)}\\./headers.csv", Argument(doc, "HEADERFILE"));
            Assert.Equal("H1,H2", doc.SelectSingleNode("//CSVDataSet[@testname='Headers from file']/stringProp[@name='variableNames']").InnerText);
            Assert.Equal(new[] { "User", "Group" },
                doc.SelectNodes("//HeaderManager/collectionProp/elementProp/stringProp[@name='Header.name']").Cast<XmlNode>().Select(n => n.InnerText));
            // Section access turns Open Document into its SA variant.
            Assert.Equal("${__P(wdir,)}\\./sa.csv", Argument(doc, "SAFILE"));
            Assert.Equal("Open Document with SA #1", Names(Target(doc))[0]);
            var log = Argument(doc, "LOGFILE");
            // The log path's backslashes become slashes, and {SCRIPTNAME} becomes the testInput
            // property with the input name plan as its default.
            Assert.StartsWith("../Logs/${__P(testInput,plan)}_", log);
            // The text that replaces {DATETIME} must contain no slash, so the log file cannot end
            // up in a subfolder.
            Assert.DoesNotContain("/", log.Substring("../Logs/${__P(testInput,plan)}_".Length));
            // The search-file data set keeps its settings when it is switched on.
            var csv = doc.SelectSingleNode("//CSVDataSet[@testname='Searchterm from file']");
            Assert.Equal("True", csv.Attributes["enabled"].Value);
            // The search file is looked for under ..\SupportFiles with the searchstring name, and
            // the comment records the searchfromfile setting.
            Assert.Equal("${__P(wdir,)}\\..\\SupportFiles\\terms.csv", Prop(csv, "filename"));
            Assert.Equal("from file: true", Prop(csv, "TestPlan.comments"));
        }

        [Fact]
        public void WithoutOutputOptionThePlanGoesBesideTheProjectWhateverTheExtensionCase()
        {
            // Without --output, an input named plan.XML must still give plan.jmx, so the tool
            // swaps the extension whatever its case.
            var doc = Generate(Project("<generic action=\"Open Document\" />"), "plan.XML", false, out var printed);

            Assert.NotNull(doc);
            Assert.Contains("Open Document #1", Names(Target(doc)));
        }

        [Fact]
        public void TimerWithoutANumberForMaxKeepsItselfAndTheActionsAfterIt()
        {
            // With max="" only the minimum is used: the timer is named [3000], no error is
            // printed, and the later actions are still written.
            const string scenario = @"
<generic action=""Open Document"" />
<generic action=""Timer Delay - UniformTimer"" min=""3"" max="""" />
<generic action=""Change Sheet"" objectid=""SH01"" />";
            var doc = Generate(Project(scenario), out var printed, "--remove");

            Assert.DoesNotContain("ERROR", printed);
            Assert.Equal(new[] { "Open Document #1", "Timer Delay - UniformTimer [3000] #2", "Change Sheet [SH01] #3" },
                Names(Target(doc)));
        }

        [Fact]
        public void RemoveLeavesADisabledElementWithoutItsTreeAndRemovesTheOthers()
        {
            // The template's 'Rand from file' data set lacks the hashTree that follows each element.
            var template = Path.Combine(Path.GetTempPath(), "jmeterpp4qv-" + Guid.NewGuid().ToString("N") + ".jmx");
            var doc = new XmlDocument();
            doc.Load(Path.Combine(ExeDir, "Generic-QV12.jmx"));
            var rand = doc.SelectSingleNode("//CSVDataSet[@testname='Rand from file']");
            // Removes the tree that TreeOf finds for the element, which leaves the data set
            // without a hashTree of its own.
            rand.ParentNode.RemoveChild(TreeOf(rand));
            doc.Save(template);
            try
            {
                // The template path is quoted in case it contains spaces, and --silent is passed
                // along with --remove.
                doc = Generate(Project(Scenario), out var printed, "--remove", "--silent", "--template=\"" + template + "\"");
            }
            finally
            {
                File.Delete(template);
            }

            Assert.NotNull(doc);
            // The data set without a tree is left in place, still disabled, next to the results
            // view; every other disabled element is removed.
            Assert.Equal(new[] { "Rand from file", "View Results Tree" },
                doc.SelectNodes("//*[@enabled='false']").Cast<XmlNode>().Select(n => n.Attributes["testname"].Value));
        }

        [Fact]
        public void WrongMethodTypeOrVersionPrintsAnErrorAndWritesNothing()
        {
            const string scenario = "<generic action=\"Open Document\" />";

            // Each wrong setting gives a null plan and its own error text; printed is reused for
            // each run.
            Assert.Null(Generate(Project(scenario, method: "LoadRunner"), out var printed));
            Assert.Contains("ERROR: Module for method 'LoadRunner' is missing!", printed);
            Assert.Null(Generate(Project(scenario, type: "SmokeScript"), out printed));
            Assert.Contains("ERROR: Module for type 'SmokeScript' is missing!", printed);
            Assert.Null(Generate(Project(scenario, version: "9"), out printed));
            // Version 9 leads to the template name Generic-QV9.jmx. That file does not exist, so
            // the run writes no plan.
            Assert.Contains("Template file 'Generic-QV9.jmx' does not exist!", printed);
        }
    }
}
