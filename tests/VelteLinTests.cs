using System.IO;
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
    }
}
