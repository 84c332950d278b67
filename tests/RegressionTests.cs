/*
 * Checks the regression comparison two ways: analyzeregression.exe run under mono on two result
 * files, judged by exit code, console totals and report file, and RegressionXmlComparer called in
 * process with a small definitions file. WriteResult wraps Ret fragments in one testresult and
 * requestedobject envelope, and Compare returns the comparer's diff counts grouped by
 * returned-object id along with the report text.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RegressionScript.RegressionScript;
using Xunit;

namespace tests
{
    public class RegressionTests : System.IDisposable
    {
        private readonly string _dir;

        public RegressionTests()
        {
            TestLog.Start();
            // A random folder name keeps test instances apart; xUnit calls Dispose after each
            // test, which deletes the folder with everything written into it.
            _dir = Path.Combine(Path.GetTempPath(), "regtests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(_dir);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private string WriteResult(string name, string version, string returnedObjects)
        {
            var path = Path.Combine(_dir, name);
            // Only the version differs between callers; testname, timeStamp and Document are
            // fixed, so the report's TestId1 for version 11 reads T:11:t:d.qvw.
            File.WriteAllText(path, "<testresult testname=\"T\" QVSversion=\"" + version + "\" timeStamp=\"t\" Document=\"d.qvw\">\n" +
                "<requestedobject action=\"Select\" id=\"LB01\" inputValue=\"x\" threadIteration=\"1\" testLoop=\"1\">\n" +
                returnedObjects + "\n</requestedobject>\n</testresult>");
            return path;
        }

        private static string Ret(string id, string type, string content)
        {
            return "<returnedobject id=\"" + id + "\" type=\"" + type + "\" help=\"h\" mode=\"m\">" + content + "</returnedobject>";
        }

        private static (int code, string output) Run(string dir, params string[] args)
        {
            // analyzeregression.exe is expected beside the test assembly; the arguments are joined
            // with spaces and not quoted, so none of them may contain a space.
            var exe = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(RegressionTests).Assembly.CodeBase).LocalPath), "analyzeregression.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true
            };
            // MONO_IOMAP=all lets mono resolve Windows-style paths and file names whose case does
            // not match.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                // Reading stdout to the end before WaitForExit keeps the child from blocking on a
                // full pipe.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        /// <summary>Compares two result files of one requested object with the comparer; returns the per-id diff counts and the report.</summary>
        private (ILookup<string, int> diffs, string report) Compare(string objects1, string objects2)
        {
            var defs = Path.Combine(_dir, "defs.xml");
            // Excludes the stamp attribute everywhere and gives the Table type one xpath
            // definition, rows compared on their text attribute only; other types fall back to
            // comparing all data.
            File.WriteAllText(defs, "<RegressionScriptSettings><GenericSettings><exclude attribute=\"stamp\" /></GenericSettings>" +
                "<XpathSettings><object type=\"Table\" help=\"t\"><xpath xpath=\"row\" attributes=\"text\" /></object></XpathSettings></RegressionScriptSettings>");
            var details = new ObservableCollection<ReturnObjectDetails>();
            var output = Path.Combine(_dir, "report.xml");
            // The report path is passed by ref, so the file read back is whatever path the
            // comparer leaves in output.
            Assert.True(new RegressionXmlComparer(new RegressionXpathDefinitions(defs))
                .Compare(WriteResult("a.xml", "1", objects1), WriteResult("b.xml", "2", objects2), details, ref output));
            return (details.ToLookup(d => d.Id, d => d.TotDiffs), File.ReadAllText(output));
        }

        [Fact]
        public void AnalyzeRegressionWritesReportAndTotals()
        {
            WriteResult("r1.xml", "11", Ret("LB01", "ListBox", "<action name=\"clear\" enabled=\"true\" />") + Ret("TX01", "Text", "<value name=\"v\">a</value>"));
            WriteResult("r2.xml", "12", Ret("LB01", "ListBox", "<action name=\"clear\" enabled=\"false\" />") + Ret("TX01", "Text", "<value name=\"v\">a</value>") + Ret("CH01", "Chart", ""));

            // LB01 differs in the clear action's enabled flag, TX01 matches and CH01 exists only
            // in r2, so 3 returned objects give 2 diffs, 2 / 3 = 66.67 %.
            var (code, output) = Run(_dir, "r1.xml", "r2.xml", "-o", "out.xml");

            Assert.Equal(0, code);
            Assert.Contains("Result - Total Returned objects <3> Total Diffs <2> %Diff <66.67 %>", output);
            var report = File.ReadAllText(Path.Combine(_dir, "out.xml"));
            Assert.Contains("TestId1=\"T:11:t:d.qvw\"", report);
            Assert.Contains("<Diff type=\"CommonAttributes\" id=\"Action:clear\">", report);
            Assert.Contains("<Diff type=\"UniqueReturnObject\">", report);
        }

        [Fact]
        public void AnalyzeRegressionReadsFileWithoutWhitespace()
        {
            // No whitespace between the requested objects: each one follows the previous directly.
            foreach (var (name, text) in new[] { ("r1.xml", "a"), ("r2.xml", "b") })
                File.WriteAllText(Path.Combine(_dir, name), "<testresult testname=\"T\"><requestedobject action=\"Open Document\" id=\"d.qvw\">" + Ret("D", "Text", "") +
                    "</requestedobject><requestedobject action=\"Select\" id=\"LB01\">" + Ret("LB01", "Text", "<value name=\"v\">" + text + "</value>") + "</requestedobject></testresult>");

            // The Open Document object D matches and LB01 differs in its value, a against b: 2
            // returned objects, 1 diff.
            var (code, output) = Run(_dir, "r1.xml", "r2.xml", "-o", "out.xml");

            Assert.Equal(0, code);
            Assert.Contains("Result - Total Returned objects <2> Total Diffs <1>", output);
        }

        [Fact]
        public void MissingSecondFilePrintsHelpAndFails()
        {
            WriteResult("r1.xml", "11", "");
            var (code, output) = Run(_dir, "r1.xml", "missing.xml");
            Assert.NotEqual(0, code);
            Assert.Contains("Invalid input files!", output);
            Assert.Contains("Syntax: analyzeregression inputfile1 inputfile2 [arguments]", output);
        }

        [Fact]
        public void ObjectsOnOneSideOnlyAreUniqueDiffs()
        {
            var (diffs, report) = Compare(Ret("A", "Text", "") + Ret("B", "Text", ""), Ret("B", "Text", "") + Ret("C", "Text", ""));
            Assert.Equal(1, diffs["A"].Single());
            Assert.Equal(0, diffs["B"].Single());
            Assert.Equal(1, diffs["C"].Single());
            // Splitting on the marker yields one more piece than there are occurrences, so this
            // counts two unique-object entries, one each for A and C.
            Assert.Equal(2, report.Split(new[] { "type=\"UniqueReturnObject\"" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void DefinedTypesCompareListedAttributesOthersAllData()
        {
            // The Table type has an xpath definition (row@text); Text is compared generically.
            var (diffs, report) = Compare(
                Ret("T1", "Table", "<value name=\"v\"><row text=\"a\" note=\"x\" /></value>") + Ret("T2", "Table", "<value name=\"v\"><row text=\"a\" /></value>") +
                Ret("G1", "Text", "<value name=\"v\"><row text=\"a\" note=\"x\" /></value>"),
                Ret("T1", "Table", "<value name=\"v\"><row text=\"a\" note=\"y\" /></value>") + Ret("T2", "Table", "<value name=\"v\"><row text=\"b\" /></value>") +
                Ret("G1", "Text", "<value name=\"v\"><row text=\"a\" note=\"y\" /></value>"));
            // T1 differs only in note, which the Table definition does not list, so it counts 0;
            // T2 differs in text, 1. G1 is of type Text, which has no definition, so its note
            // change counts.
            Assert.Equal(0, diffs["T1"].Single());
            Assert.Equal(1, diffs["T2"].Single());
            Assert.Equal(1, diffs["G1"].Single());
            Assert.Contains("<Diff type=\"SpecificData\" id=\"Value:v\" DiffHints=\"AttributeDiff\">", report);
            Assert.Contains("<Diff type=\"GenericData\" id=\"Value:v\">", report);
        }

        [Fact]
        public void ExcludedAttributesAreIgnored()
        {
            var (diffs, report) = Compare(
                Ret("E1", "Text", "<value name=\"v\" stamp=\"1\"><row stamp=\"1\" /></value><value name=\"w\" stamp=\"1\" />") + Ret("A1", "Text", "<value name=\"v\" on=\"1\" />"),
                Ret("E1", "Text", "<value name=\"v\" stamp=\"2\"><row stamp=\"2\" /></value><value name=\"w\" />") + Ret("A1", "Text", "<value name=\"v\" on=\"2\" />"));
            // Every E1 change is in stamp: on the value, on its nested row, and present on one
            // side only for w, so all are excluded; A1's on attribute counts and appears as the
            // name and the second file's value joined by a separator.
            Assert.Equal(0, diffs["E1"].Single());
            Assert.Equal(1, diffs["A1"].Single());
            Assert.Contains("<Attribute Attribute0=\"on{;:RegSep:;}2\" />", report);
        }
    }
}
