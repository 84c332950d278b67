/*
 * Tests getserverinfo by running it as a separate Mono process and checking its exit code, printed
 * text and the XML table it writes, and calls the DravaLix types directly for the rest. xUnit
 * builds a new instance for each test, so each test gets its own random folder under the temp
 * path. The constructor creates that folder and Dispose deletes it with everything in it. Run
 * starts the tool with that folder as working directory, so a relative output name such as
 * serverinfo.xml lands inside it. Rows reads the Details rows of such a table file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using velridex.DravaLix;
using Xunit;

namespace tests
{
    /// <summary>
    /// getserverinfo as a process, and the ServerInfo, folder, path and QVS rules of velridex.DravaLix
    /// (LogGetter and the windows need WPF types and are not run).
    /// </summary>
    public class DravaLixTests : IDisposable
    {
        private readonly string _dir;

        public DravaLixTests()
        {
            TestLog.Start();
            // GetRandomFileName gives a fresh name, so tests that run at the same time never share
            // a folder.
            _dir = Path.Combine(Path.GetTempPath(), "dravalix_" + Path.GetRandomFileName());
            Directory.CreateDirectory(_dir);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private (int code, string output) Run(params string[] args)
        {
            // CodeBase is a file URI, and LocalPath turns it into a plain path; the tool is
            // expected to sit beside the test assembly.
            var exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DravaLixTests).Assembly.CodeBase).LocalPath), "getserverinfo.exe");
            // Only the exe path is quoted, since it may contain spaces; the other arguments are
            // joined with single spaces as given.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true
            };
            using (var p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a child that fills the
                // pipe cannot block while the test waits on it.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        private static List<XElement> Rows(string path) => XDocument.Load(path).Root.Elements("Details").ToList();

        [Fact]
        public void GetServerInfoWritesThisMachineAndReplacesItsRowOnRerun()
        {
            var name = Environment.MachineName;
            // -i takes a comma-separated server list. The tool echoes the list space-separated
            // after "Servers:" and numbers the rows from 1 in list order.
            var (code, output) = Run("-i", "localhost," + name, "-o", "serverinfo.xml");

            Assert.Equal(0, code);
            Assert.Contains("Servers: localhost " + name, output);
            var path = Path.Combine(_dir, "serverinfo.xml");
            var rows = Rows(path);
            Assert.Equal(new[] { "1|localhost", "2|" + name }, rows.Select(r => r.Element("ID").Value + "|" + r.Element("ServerName").Value));
            // A line such as "MemTotal:   16000000 kB" is split on spaces and the empty pieces are
            // dropped, so element 1 is the number; times 1024 gives 16384000000 bytes.
            var memKb = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(' ').Where(s => s.Length > 0).ElementAt(1);
            Assert.Equal((ulong.Parse(memKb) * 1024).ToString(), rows[1].Element("ComputerTotalPhysicalMemory").Value);
            Assert.Equal(File.ReadAllText("/proc/sys/kernel/hostname").Trim(), rows[1].Element("ComputerName").Value);
            Assert.NotEqual("", rows[1].Element("ProcessorName").Value);

            var doc = XDocument.Load(path);
            // Marks the second row so the rerun can be seen to rewrite it rather than leave it.
            doc.Root.Elements("Details").Last().Element("ProcessorName").Value = "old";
            doc.Save(path);
            // The upper-cased name still matches row 2 without regard to case. That row is
            // replaced where it stands: it keeps ID 2, takes the new spelling and gets fresh
            // processor data, and no third row is added.
            Assert.Equal(0, Run("-i", name.ToUpperInvariant(), "-o", "serverinfo.xml").code);

            rows = Rows(path);
            Assert.Equal(2, rows.Count);
            Assert.Equal("2", rows[1].Element("ID").Value);
            Assert.Equal(name.ToUpperInvariant(), rows[1].Element("ServerName").Value);
            Assert.NotEqual("old", rows[1].Element("ProcessorName").Value);
        }

        [Fact]
        public void GetServerInfoExitCodes()
        {
            // Exit codes: 1 for a host that cannot be reached, 3 when -i is missing or has no
            // value, 2 when the output file exists but is not XML.
            Assert.Equal(1, Run("-i", "no-such-host.invalid", "-o", "out.xml").code);
            Assert.Equal(3, Run("-o", "out.xml").code);
            Assert.Equal(3, Run("-i", "-o", "out.xml").code);
            File.WriteAllText(Path.Combine(_dir, "broken.xml"), "not xml");
            Assert.Equal(2, Run("-i", "localhost", "-o", "broken.xml").code);
        }

        [Fact]
        public void WriteToXmlReplacesMatchingRowInPlaceAndAppendsOthers()
        {
            var path = Path.Combine(_dir, "ServerInfo.xml");
            // " LocalHost " matches "localhost" once trimmed and compared without case, so row 3
            // is replaced. Its ID is kept and its Note child goes with the old row. "newhost"
            // matches no row, so it is appended with ID 8, one above the highest ID present (7).
            File.WriteAllText(path, "<TableBox><Details><ID>3</ID><ServerName> LocalHost </ServerName><Note>old</Note></Details>" +
                "<Details><ID>7</ID><ServerName>other</ServerName></Details></TableBox>");
            var info = new ServerInfo("localhost");

            info.WriteToXML(path);
            info.MachineName = "newhost";
            info.WriteToXML(path);

            var rows = Rows(path);
            Assert.Equal(new[] { "3|localhost", "7|other", "8|newhost" }, rows.Select(r => r.Element("ID").Value + "|" + r.Element("ServerName").Value));
            Assert.Null(rows[0].Element("Note"));

            var fresh = Path.Combine(_dir, "new.xml");
            info.WriteToXML(fresh);
            // A file that does not exist yet is created, and its first row gets ID 1.
            Assert.Equal("1", Rows(fresh).Single().Element("ID").Value);

            File.WriteAllText(path, "<TableBox><Details><ID>x</ID><ServerName>other</ServerName></Details></TableBox>");
            // The next ID is worked out from the existing IDs, so a non-numeric ID such as "x"
            // makes the write throw instead of appending.
            Assert.Throws<FormatException>(() => info.WriteToXML(path));
        }

        [Fact]
        public void FolderStructureBuildsDefaultTreeTwiceAndNamesAreUnique()
        {
            LogFileFolderStructure.CreateFolderStructure(_dir);
            // The second call runs over folders that already exist and must not fail.
            LogFileFolderStructure.CreateFolderStructure(_dir);

            foreach (var folder in new[] { "EventLogs", "JMeterLogs", "ServerLogs", "SessionLogs", @"QVD\LogsQVD\ArchivedLogsQVD", "GarvovexView12QVD" })
            {
                // The nested QVD path also checks that the folders between are created.
                Assert.True(Directory.Exists(_dir + @"\" + folder), folder);
            }
            // The expected name is the user name, a dash, a four-digit year with two-digit month
            // and day, an underscore and six time digits. The user name goes into the pattern
            // unescaped.
            Assert.Matches("^" + Environment.UserName + @"-\d{4}-\d\d-\d\d_\d{6}$", LogFileFolderStructure.CreateUniqueFolderName());
        }

        [Fact]
        public void DirectoryPathProviderListsMatchingFoldersOfDriveOrSharePaths()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "logs1"));
            Directory.CreateDirectory(Path.Combine(_dir, "logs2"));
            Directory.CreateDirectory(Path.Combine(_dir, "other"));
            var provider = new DirectoryPathProvider("C:");
            // A bare drive and a pattern that is a plain local path both leave Items null; only
            // the share form below lists folders.
            Assert.Null(provider.Items);
            provider.TextPattern = _dir + "/lo";
            Assert.Null(provider.Items);

            // A share path ("\\server\share\lo"); Mono with MONO_IOMAP=all maps it onto the test folder.
            provider.TextPattern = @"\" + _dir.Replace('/', '\\') + @"\lo";
            // Only folders starting with "lo" come back, so "other" is left out. The names are
            // sorted because the order they are listed in is not fixed.
            Assert.Equal(new[] { "logs1", "logs2" }, provider.Items.Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void QvsFindsLogFolderOfThisMachineAndFailsForUnreachableHost()
        {
            // Remembering whether the settings folder already existed lets the cleanup delete the
            // whole folder only when this test created it, and otherwise just the log folder.
            var settings = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GarvovexTech";
            var existed = Directory.Exists(settings);
            var logFolder = settings + @"\GarvovexViewServer";
            Directory.CreateDirectory(logFolder + @"\sub");
            try
            {
                // Five files, one of them a level down in sub, of which Init must count exactly
                // three.
                foreach (var file in new[] { "Events_a.log", "Sessions_b.txt", "other.log", "Events_c.csv", @"sub\Events_d.log" })
                {
                    File.WriteAllText(logFolder + @"\" + file, "x");
                }
                var qvs = new QVS();
                var messages = new List<string>();
                qvs.DataReceived += (sender, e) => messages.Add(e.Data);

                // The target is given as "QVS@" followed by the host name.
                Assert.True(qvs.Init("QVS@" + Environment.MachineName));
                Assert.Equal(3, qvs.CountLogFiles);
                Assert.Equal(new DirectoryInfo(logFolder).FullName, qvs.LogFolder);
                Assert.Empty(qvs.PerfmonOutputFolders);
                // This machine has no data collector set, so Init reports the failure through
                // DataReceived and leaves PerfmonOutputFolders empty, yet still returns true.
                Assert.Contains(messages, m => m.StartsWith("Failed to get datacollector set"));

                // A host that cannot be reached makes Init return false instead of throwing.
                Assert.False(new QVS().Init("QVS@no-such-host.invalid"));
            }
            finally
            {
                // Runs even when an assertion fails, so no files are left in the shared
                // application data folder.
                Directory.Delete(existed ? logFolder : settings, true);
            }
        }
    }
}
