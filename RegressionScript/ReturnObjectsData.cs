using System.Collections.Generic;
using System.Linq;

namespace RegressionScript.RegressionScript
{
    /// <summary>
    /// The xpath definitions loaded for one returned object type. Without any, the object is
    /// compared generically.
    /// </summary>
    internal class ReturnObjectsData
    {
        public ReturnObjectsData(string type, string help)
        {
            var definitions = RegressionXmlComparer.RegressionXpathDefinitions;
            XpathList = definitions == null || definitions.RegXpathObjects == null
                ? new List<RegXpathObject>()
                : definitions.RegXpathObjects.Where(x => x.Type.Equals(type)).ToList();
        }

        public IEnumerable<RegXpathObject> XpathList { get; private set; }

        public bool UseXpaths
        {
            get { return XpathList.Any(); }
        }
    }
}
