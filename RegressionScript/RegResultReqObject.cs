/*
 * Wraps one requestedobject XML node from a regression results file, reading five attributes into
 * read-only strings and building a RegResultRetObject for each returnedobject found beneath it.
 * Equals compares this request against another by returned-object id. Ids found on only one side
 * are written to the diff writer as UniqueReturnObject entries. Ids found on both sides are
 * compared through RegResultRetObject.Differs, and the report it produces is copied into the
 * writer. Each id handled is also tallied into an optional ObservableCollection of
 * ReturnObjectDetails, and that update is queued through a Dispatcher when one is supplied.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using System.Xml;
using velridex.VelteLin;


namespace RegressionScript.RegressionScript
{
    ///<summary>
    /// Holds values from an "requestedobject" element, in a RegScriptV7 Results file.
    ///</summary>
    public class RegResultReqObject
    {
        /// <summary>
        /// Filled once by the constructor and never replaced. Equals reads this field on both
        /// instances, since private members are visible across instances of the same class.
        /// </summary>
        private readonly Collection<RegResultRetObject> _returnedObjects;
        private readonly string _objectAction;
        private readonly string _objectId;
        private readonly string _objectInputValue;
        private readonly string _objectThreadIteration;
        private readonly string _objectThreadLoop;

        /// <summary>
        /// The requestedobject node
        /// </summary>
        public XmlNode RequestedObjectNode { get; private set; }
        /// <summary>
        /// The id from the test that created this RegResultReqObject.
        /// </summary>
        private string TestId { get; set; }

        /// <summary>
        /// What the action was on a requested object
        /// </summary>
        public string ObjectAction { get { return _objectAction; } }
        /// <summary>
        /// What the id was on a requested object
        /// </summary>
        public string ObjectId { get { return _objectId; } }
        /// <summary>
        /// What the inputValue was on a requested object
        /// </summary>
        public string ObjectInputValue { get { return _objectInputValue; } }
        /// <summary>
        /// What the threadIteration was on a requested object
        /// </summary>
        public string ObjectThreadIteration { get { return _objectThreadIteration; } }
        /// <summary>
        /// What the testLoop was on a requested object
        /// </summary>
        public string ObjectThreadLoop { get { return _objectThreadLoop; } }

        
        /// <summary>
        /// Creates a new RegResultReqObject and supporting RegResultRetObject.
        /// </summary>
        /// <param name="requestedObject">The requestedobject node</param>
        /// <param name="testId">The test-id to use for regression.</param>
        public RegResultReqObject(XmlNode requestedObject, string testId = "_TestId_")
        {
            // The node is kept so the XML can be reached after construction, and the test id is
            // handed to every returned object and written into diff reports.
            RequestedObjectNode = requestedObject;
            TestId = testId;

            // Marker defaults are assigned first, so a missing attribute, or a node with no
            // attribute collection at all, leaves a visible error string in the matching property
            // rather than null.
            _objectAction = "_ERROR_action_AttributeMissing_";
            _objectId = "_ERROR_id_AttributeMissing_";
            _objectInputValue = "_ERROR_inputValue_AttributeMissing_";
            _objectThreadIteration = "_ERROR_threadIteration_AttributeMissing_";
            _objectThreadLoop = "_ERROR_threadLoop_AttributeMissing_";

            // Attributes is null for nodes that are not elements; in that case all five fields
            // keep their markers and a single warning is logged.
            if (RequestedObjectNode.Attributes != null)
            {
                var attr = RequestedObjectNode.Attributes["action"];
                if (attr != null)
                {
                    _objectAction = attr.Value;
                }
                else
                {
                    Logger.Log("Warning! <requestedobject> has no action attribute");
                }

                attr = RequestedObjectNode.Attributes["id"];
                if (attr != null)
                {
                    _objectId = attr.Value;
                }
                else
                {
                    Logger.Log("Warning! <requestedobject> has no id attribute");
                }

                attr = RequestedObjectNode.Attributes["inputValue"];
                if (attr != null)
                {
                    _objectInputValue = attr.Value;
                }
                else
                {
                    Logger.Log("Warning! <requestedobject> has no inputValue attribute");
                }

                attr = RequestedObjectNode.Attributes["threadIteration"];
                if (attr != null)
                {
                    _objectThreadIteration = attr.Value;
                }
                else
                {
                    Logger.Log("Warning! <requestedobject> has no threadIteration attribute");
                }

                // The XML attribute read here is "testLoop", and its value backs ObjectThreadLoop.
                attr = RequestedObjectNode.Attributes["testLoop"];
                if (attr != null)
                {
                    _objectThreadLoop = attr.Value;
                }
                else
                {
                    Logger.Log("Warning! <requestedobject> has no testLoop attribute");
                }
            }
            else
            {
                Logger.Log("Warning! <requestedobject> has no attributes.");
            }

            _returnedObjects = new Collection<RegResultRetObject>();

            // The ".//" path matches returnedobject elements at any depth below this node, not
            // only direct children, and returns them in document order. Repeated ids each get
            // their own entry.
            var returnedObjects = requestedObject.SelectNodes(".//returnedobject");
            if (returnedObjects != null)
            {
                foreach (XmlNode retObject in returnedObjects)
                {
                    // Every returned object receives this request's TestId.
                    _returnedObjects.Add(new RegResultRetObject(retObject, TestId));
                }
            }
        }

        ///<summary>
        /// Returns true if the XML for the two <RegResultReqObject> objects are equal,
        ///</summary>
        /// <param name="regResultReqObject">The other RegResultReqObject</param>
        /// <param name="diffReportXmlWriter">The XmlWriter where the information will be written if the two objects aren't equal.</param>
        /// <param name="uiDispatcher"></param>
        /// <param name="returnObjectDetailsCollection"></param>
        ///<returns>True if the requestedobject is equal, false otherwise.</returns>
        public bool Equals(RegResultReqObject regResultReqObject, XmlWriter diffReportXmlWriter, Dispatcher uiDispatcher, ObservableCollection<ReturnObjectDetails> returnObjectDetailsCollection = null)
        {
            // isEqual stays true until a difference is found. It is the return value, so true means
            // the two requests are equal.
            var isEqual = true;

            // Compare the number of returnedobjects
            var uniqueIds = _returnedObjects.Where(retObject => regResultReqObject._returnedObjects.Any(x => x.Id.Equals(retObject.Id)) == false).Select(retObject => retObject.Id).ToList();
            // The id sets are built in both directions with nested Any scans. Example: this side
            // has ids A and B, the other has B and C, so uniqueIds is [A], uniqueIdsOtherObject is
            // [C] and commonIds is [B].
            var uniqueIdsOtherObject = regResultReqObject._returnedObjects.Where(retObject => _returnedObjects.Any(x => x.Id.Equals(retObject.Id)) == false).Select(retObject => retObject.Id).ToList();
            // The query is lazy and runs over this side's list when the loop below enumerates it.
            // A duplicated id on this side is yielded once per copy, and each copy is compared
            // against the first matching object on the other side.
            var commonIds = _returnedObjects.Where(retObject => uniqueIds.Any(x => x.Equals(retObject.Id)) == false).Select(retObject => retObject.Id);

            // This guard only skips work; both loops would do nothing when the lists are empty.
            if (uniqueIds.Any() || uniqueIdsOtherObject.Any())
            {
                foreach (string uniqueId in uniqueIds)
                {
                    
                    // Each unique id produces returnedobject (id, type, help, mode), then Diff
                    // with type UniqueReturnObject, then Test with an id, then the returned
                    // object's XML as text.
                    diffReportXmlWriter.WriteStartElement("returnedobject");

                    // write attributes
                    XmlNode uniqueReturnObjectNode = _returnedObjects.First(x => x.Id.Equals(uniqueId)).RetObjectNode;
                    // Attributes come from the raw node, with per-attribute marker strings as
                    // fallbacks. The common-id branch below uses the RegResultRetObject properties
                    // instead.
                    XmlAttributeCollection uniqueAttributes = uniqueReturnObjectNode.Attributes;
                    if (uniqueAttributes != null)
                    {
                        var attribute = uniqueAttributes["id"];
                        var attributeValue = attribute == null ? "_ERROR_IdAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("id", attributeValue);

                        attribute = uniqueAttributes["type"];
                        attributeValue = attribute == null ? "_ERROR_TypeAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("type", attributeValue);

                        attribute = uniqueAttributes["help"];
                        attributeValue = attribute == null ? "_ERROR_HelpAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("help", attributeValue);

                        attribute = uniqueAttributes["mode"];
                        attributeValue = attribute == null ? "_ERROR_ModeAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("mode", attributeValue);
                    }

                    // write diff element
                    diffReportXmlWriter.WriteStartElement("Diff");
                    diffReportXmlWriter.WriteAttributeString("type", "UniqueReturnObject");
                    diffReportXmlWriter.WriteStartElement("Test");
                    diffReportXmlWriter.WriteAttributeString("id", TestId);
                    // Reformat the <returnobject> nodes, they come out completely squished in the output otherwise
                    string xmlString;
                    // If pretty-printing fails, the raw OuterXml is written instead. WriteString
                    // escapes markup, so the XML appears as text content, not as child elements.
                    bool reformatted = uniqueReturnObjectNode.OuterXml.PrettyPrintAndConvertToString(out xmlString);
                    diffReportXmlWriter.WriteString(reformatted ? xmlString : uniqueReturnObjectNode.OuterXml);

                    // end diff element
                    diffReportXmlWriter.WriteEndElement();
                    // The first WriteEndElement closes Test and this one closes Diff. The next one
                    // closes returnedobject.
                    diffReportXmlWriter.WriteEndElement();

                    // end returnedobject
                    diffReportXmlWriter.WriteEndElement();

                    
                    // An id found on only one side always counts as a difference, both in the
                    // tally and in the return value.
                    UpdateRetObjectCollection(uniqueId, true, returnObjectDetailsCollection, uiDispatcher);
                    isEqual = false;
                }

                foreach (string uniqueId in uniqueIdsOtherObject)
                {

                    // This loop mirrors the one above, but it takes the node from the other object
                    // and writes the other object's TestId. The report therefore shows which side
                    // held the extra id.
                    diffReportXmlWriter.WriteStartElement("returnedobject");

                    // write attributes
                    XmlNode uniqueReturnObjectNode = regResultReqObject._returnedObjects.First(x => x.Id.Equals(uniqueId)).RetObjectNode;
                    XmlAttributeCollection uniqueAttributes = uniqueReturnObjectNode.Attributes;
                    if (uniqueAttributes != null)
                    {
                        var attribute = uniqueAttributes["id"];
                        var attributeValue = attribute == null ? "_ERROR_IdAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("id", attributeValue);

                        attribute = uniqueAttributes["type"];
                        attributeValue = attribute == null ? "_ERROR_TypeAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("type", attributeValue);

                        attribute = uniqueAttributes["help"];
                        attributeValue = attribute == null ? "_ERROR_HelpAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("help", attributeValue);

                        attribute = uniqueAttributes["mode"];
                        attributeValue = attribute == null ? "_ERROR_ModeAttributeMissing" : attribute.Value;
                        diffReportXmlWriter.WriteAttributeString("mode", attributeValue);
                    }

                    // write diff element
                    diffReportXmlWriter.WriteStartElement("Diff");
                    diffReportXmlWriter.WriteAttributeString("type", "UniqueReturnObject");
                    diffReportXmlWriter.WriteStartElement("Test");
                    diffReportXmlWriter.WriteAttributeString("id", regResultReqObject.TestId);
                    // Reformat the <returnobject> nodes, they come out completely squished in the output otherwise
                    string xmlString;
                    bool reformatted = uniqueReturnObjectNode.OuterXml.PrettyPrintAndConvertToString(out xmlString);
                    diffReportXmlWriter.WriteString(reformatted ? xmlString : uniqueReturnObjectNode.OuterXml);
                    // end diff element
                    diffReportXmlWriter.WriteEndElement();
                    diffReportXmlWriter.WriteEndElement();

                    // end returnedobject
                    diffReportXmlWriter.WriteEndElement();

                    // The tally is keyed only by id, so unique ids from either side land in the
                    // same ReturnObjectDetails entry.
                    UpdateRetObjectCollection(uniqueId, true, returnObjectDetailsCollection, uiDispatcher);
                    isEqual = false;
                }
            }

            foreach (var commonId in commonIds)
            {
                RegResultRetObject returnObject = _returnedObjects.First(x => x.Id.Equals(commonId));
                XmlElement diffXmlReport;
                // The diffXmlReport returned through the out parameter is copied into the writer
                // below, whatever Differs returns.
                var differs = returnObject.Differs(regResultReqObject._returnedObjects.First(x => x.Id.Equals(returnObject.Id)), out diffXmlReport);

                diffReportXmlWriter.WriteStartElement("returnedobject");

                // Attributes for common ids come from this side's object only.
                diffReportXmlWriter.WriteAttributeString("id", returnObject.Id);
                diffReportXmlWriter.WriteAttributeString("type", returnObject.Type);
                diffReportXmlWriter.WriteAttributeString("help", returnObject.Help);
                diffReportXmlWriter.WriteAttributeString("mode", returnObject.Mode);


                // WriteContentTo writes the children of the report element, not the element
                // itself, so they nest directly inside returnedobject.
                diffXmlReport.WriteContentTo(diffReportXmlWriter);

                diffReportXmlWriter.WriteEndElement();

                // Only a non-blank diff report marks the request as different. The return value of
                // RegResultRetObject.Differs is not used for this.
                if (!string.IsNullOrWhiteSpace(diffXmlReport.InnerXml))
                {
                    isEqual = false;
                }

                // Only the tally update is guarded; a failure is logged and the loop moves on.
                // When a dispatcher is used, the update runs later, so exceptions raised inside it
                // are not caught here.
                try
                {
                    UpdateRetObjectCollection(commonId, differs, returnObjectDetailsCollection, uiDispatcher);
                }
                catch (System.Exception ex) { Logger.Log(ex, "RegResultReqObject::Equals"); } 
            }
            

            // True only when neither side has unique ids and every common id produced a blank diff
            // report.
            return isEqual;
        }

        /// <summary>
        /// Does nothing when no collection is given. With a dispatcher, BeginInvoke queues the
        /// update without waiting, so counts may change after Equals returns. Without one, the
        /// update runs on the calling thread.
        /// </summary>
        private void UpdateRetObjectCollection(string id, bool diff, ObservableCollection<ReturnObjectDetails> returnObjectDetailsCollection, Dispatcher uiDispatcher)
        {
            if (returnObjectDetailsCollection == null) return;
            if (uiDispatcher != null) uiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => SubUpdateRetObjectCollection(id, diff, returnObjectDetailsCollection)));
            else SubUpdateRetObjectCollection(id, diff, returnObjectDetailsCollection);
        }

        /// <summary>
        /// Looks up the entry by id, adds one to TotCount, and adds one to TotDiffs when diff is
        /// true. Example: id X seen three times with one difference ends at TotCount 3 and TotDiffs
        /// 1.
        /// </summary>
        private void SubUpdateRetObjectCollection(string id, bool diff, ObservableCollection<ReturnObjectDetails> returnObjectDetailsCollection)
        {
            if (returnObjectDetailsCollection.Any(x => x.Id.Equals(id)))
            {
                ReturnObjectDetails rod = returnObjectDetailsCollection.First(x => x.Id.Equals(id));
                rod.TotCount++;
                if (diff) rod.TotDiffs++;
            }
            else
            {
                // The first time an id is seen, a new entry is created with a count of one and a
                // diff count of one or zero.
                var rod = new ReturnObjectDetails { Id = id, TotCount = 1, TotDiffs = diff ? 1 : 0 };
                returnObjectDetailsCollection.Add(rod);
            }
        }
    }
}
