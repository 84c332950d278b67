/*
 * Property bag of an action, keyed by XML attribute name, with untyped values.
 */
using System.Collections.Generic;

namespace velridex.Document {
    public class ScenarioActionProperties : Dictionary<string, object> {}
}
