/*
 * Holds the state shared by every scenario action: its configuration, a string-keyed property bag
 * and a list of child actions. ToXml turns this into XML. It emits an XML comment for
 * CommentAction. Any other action becomes a generic element whose action attribute is the config
 * mapping, with one attribute per property and the children nested inside. It throws
 * ScriptDocumentException when a required view element's property is empty. SetValid raises
 * Invalidated only when passed false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using velridex.Actions.Configuration;
using velridex.VelteLin;

namespace velridex.Document {
    public class ScenarioActionBase : IScenarioAction {
        public ActionConfig Config { get; set; }

        public event ScenarioActionInvalidated Invalidated;

        private void OnInvalidate() {
            if (Invalidated != null) Invalidated.Invoke(this);
        }

        public void SetValid(bool isValid) {
            if(!isValid) OnInvalidate();
        }

        public List<IScenarioAction> Children { get; set; }
        public ScenarioActionProperties Properties { get; set; }

        public string ConnectedToObjectId {
            get {
                // Returns an empty string when no objectid property has been set.
                return !Properties.ContainsKey("objectid") ? "" : Properties["objectid"].ToString();
            }
        }

        protected ScenarioActionBase() {
            Properties = new ScenarioActionProperties();            
            Children = new List<IScenarioAction>();
        }

        public override string ToString() {
            // Needs Config to be set; the "Graph" mapping is shown as "Chart", and every other
            // mapping is shown unchanged.
            return Config.Mapping.Equals("Graph") ? "Chart" : Config.Mapping;
        }

        public XmlNode ToXml(XmlDocument xmlDocument) {
            if (this is CommentAction) {
                try {
                    // A missing "comment" key makes First throw, and so does a value that is not a
                    // string; both are logged and give null.
                    var commentProp = Properties.First(prop => prop.Key.Equals("comment"));
                    return xmlDocument.CreateComment((string) commentProp.Value);
                }
                catch (Exception e) {
                    Logger.Log(e, "");
                    return null;
                }
            }

            var element = xmlDocument.CreateElement("generic");
            var attr = xmlDocument.CreateAttribute("action");
            attr.Value = Config.Mapping;
            if(element.Attributes != null) element.Attributes.Append(attr);

            foreach (var property in Properties.Where(prop => !string.IsNullOrEmpty(prop.Key))) {
                // Throws when a property whose Output matches a required view element has an empty
                // or null value.
                if (Config.View.Elements.Where(elementConfig => elementConfig.Output.Equals(property.Key)).Any(elementConfig => elementConfig.Required && string.IsNullOrEmpty(property.Value?.ToString()))) {
                    // The first offending property stops the method, so an action reports at most
                    // one error.
                    throw new ScriptDocumentException() {
                        Errors=new List<ScriptDocumentError>() {
                            new ScriptDocumentError() {
                                ErrorOwner = null,
                                Message = string.Format("{0} value is required for {1}", property.Key, Config.Mapping)
                            }
                        }
                    };
                }
                var propAttr = xmlDocument.CreateAttribute(property.Key);
                // Null property values are written as empty attributes.
                propAttr.Value = (property.Value??"").ToString();
                if(element.Attributes != null) element.Attributes.Append(propAttr);
            }

            // Change-sheet actions write only their own attributes, never their children.
            if (!(this is IChangeSheetScenarioAction)) {
                foreach (var child in Children) {
                    // A ScriptDocumentException from a child is not caught here, so it aborts this
                    // parent element as well.
                    element.AppendChild(child.ToXml(xmlDocument));
                }
            }

            return element;
        }
    }
}
