using velridex.Actions.Configuration;
using System.Collections.Generic;
using System.Xml;

namespace velridex.Document
{
    public delegate void ScenarioActionInvalidated(IScenarioAction action);

    /// <summary>
    /// A step of a test script that can be written to XML and edited through its configured view.
    /// </summary>
    public interface IScenarioAction
    {
        /// <summary>
        /// Raised when the action is marked invalid through SetValid.
        /// </summary>
        event ScenarioActionInvalidated Invalidated;

        void SetValid(bool isValid);

        List<IScenarioAction> Children { get; set; }

        string ConnectedToObjectId { get; }

        XmlNode ToXml(XmlDocument xmlDocument);

        /// <summary>
        /// Configuration of an action used to display a gui
        /// </summary>
        ActionConfig Config { get; set; }

        /// <summary>
        /// Properties which defines what an user inserted or created
        /// </summary>
        ScenarioActionProperties Properties { get; set; }
    }
}
