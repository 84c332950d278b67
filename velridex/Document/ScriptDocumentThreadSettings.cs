/*
 * Holds thread parameters for a script run: count, ramp-up, duration and loop count. It converts
 * them to and from a thread element. A Duration of zero or less is written as -1, and an empty
 * duration attribute reads back as -1. Loading needs all four attributes; a missing or non-integer
 * one throws inside the try, is logged and gives false, possibly after earlier fields were already
 * updated.
 */
using System;
using System.Xml;
using velridex.Interfaces;
using velridex.VelteLin;
using System.Globalization;

namespace velridex.Document {
    public delegate void OnScriptDocumentThreadSettingsChanged(ScriptDocumentThreadSettings settings);

    public class ScriptDocumentThreadSettings : IScriptDocumentXmlSerializable {

        /// <summary>
        /// Until loaded, RampUp and ThreadCount are 1, and Duration and LoopCount are 0.
        /// </summary>
        public int RampUp = 1;
        public int Duration;
        public int ThreadCount = 1;
        public int LoopCount;

        #region Implementation of IScriptDocumentXmlSerializable

        public XmlNode ToXML(XmlDocument xmlDoc) {
            var element = xmlDoc.CreateElement("thread");

            // Example: Duration 0 is written as "-1", and Duration 120 as "120".
            element.AddAttributeWithValue("duration", Duration <= 0 ? "-1" : Duration.ToString(CultureInfo.InvariantCulture))
                .AddAttributeWithValue("loopcount", LoopCount)
                .AddAttributeWithValue("rampup", RampUp)
                .AddAttributeWithValue("threadcount", ThreadCount);
                

            return element;
        }

        public bool LoadFromXML(XmlNode parent) {
            var status = false;
            try {
                // A null parent throws here, which the catch turns into false.
                var node = parent.SelectSingleNode("thread");
                if (node != null && node.Attributes != null) {

                    string duration = node.Attributes["duration"].Value;
                    Duration = Convert.ToInt32(string.IsNullOrEmpty(duration) ? "-1" : duration);

                    LoopCount = Convert.ToInt32(node.Attributes["loopcount"].Value);
                    RampUp = Convert.ToInt32(node.Attributes["rampup"].Value);
                    ThreadCount = Convert.ToInt32(node.Attributes["threadcount"].Value);
                }
                else {
                    Logger.Log("ScriptDoucmentThreadSettings::LoadFromXML : thread or thread.Attributes node are null");
                    return false;
                }
                status = true;
            } catch(Exception e) {
                Logger.Log(e,"ScriptDoucmentThreadSettings::LoadFromXML");
            }
            return status;
        }

        #endregion
    }
}
