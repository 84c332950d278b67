using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using velridex.VelteLin;
using Xunit;

namespace tests
{
    public class VelteLinTests
    {
        public VelteLinTests()
        {
            TestLog.Start();
        }

        [Fact]
        public void PrettyPrintIndentsXmlAndKeepsInvalidInput()
        {
            string result;
            Assert.True("<a><b/></a>".PrettyPrintAndConvertToString(out result));
            Assert.Contains("\t<b />", result);
            Assert.False("<a>".PrettyPrintAndConvertToString(out result));
            Assert.Equal("<a>", result);
        }

        [Fact]
        public void SettingsValidationNamesWhatIsWrong()
        {
            string error;
            var dir = Path.Combine(Path.GetTempPath(), "jmeter-no-jar");
            Directory.CreateDirectory(dir);
            Assert.False(GuiSettings.ValidateSpecificSetting(GuiSettings.JMETERPATH, dir, out error));
            Assert.Equal("Invalid JMeter path. Please enter a correct path in settings.", error);
            Assert.False(GuiSettings.ValidateSpecificSetting(GuiSettings.JMETERPATH, "", out error));
            Assert.Equal("Invalid JMeter path (Empty JMeter path). Please enter a correct path in settings", error);
            Assert.False(GuiSettings.ValidateSpecificSetting(GuiSettings.HEAPSIZE, "1g", out error));
            Assert.Equal("Invalid heapsize. Please enter a correct heap size.", error);
            Assert.True(GuiSettings.ValidateSpecificSetting(GuiSettings.HEAPSIZE, "1024", out error));
        }

        [Fact]
        public void CopyingItemsEndsEachWithANewlineAndNoItemsLeavesTheClipboardEmpty()
        {
            var copied = new string[2];
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    ClipboardMethods.CopySelectedItemstoClipBoard(new object[] { "a", 1 });
                    copied[0] = Clipboard.GetText();
                    ClipboardMethods.CopySelectedItemstoClipBoard(new object[0]);
                    copied[1] = Clipboard.GetText();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            Assert.Null(error);
            Assert.Equal("a" + Environment.NewLine + "1" + Environment.NewLine, copied[0]);
            Assert.Equal("", copied[1]);
        }
    }
}
