using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using velridex.VelteLin;
using velridex.VelteLin.Extensions;
using velridex.VelteLin.Extensions.XmlLinqExtension;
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
        public void RemoveDropsEveryMatchingPair()
        {
            var settings = new ObservableCollection<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("heapsize", "512"),
                new KeyValuePair<string, string>("jmeterpath", "x"),
                new KeyValuePair<string, string>("heapsize", "1024"),
            };
            settings.Remove(x => x.Key == "heapsize");
            Assert.Equal(new[] { "jmeterpath" }, System.Linq.Enumerable.Select(settings, x => x.Key));
        }

        [Fact]
        public void GetXmlNodeCopiesElementIntoOwnDocument()
        {
            var node = XElement.Parse("<requestedobject id=\"1\"><a b=\"c\">v</a></requestedobject>").GetXmlNode();
            Assert.NotNull(node.OwnerDocument);
            Assert.Equal("v", node.SelectSingleNode("a[@b='c']").InnerText);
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
    }
}
