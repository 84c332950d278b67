/*
 * Holds one sheet: an id set at construction, a name, a type and a flat list of child items, with
 * lookup of a child by id and equality based on the "Name (ObjectId)" text.
 */
using System;
using System.Collections.Generic;
using velridex.VelteLin;

namespace velridex.Document.impl
{
    public class QvSheet : IQvSheet, IQvObject
    {
        private readonly List<IQvSheetItem> _children = new List<IQvSheetItem>();

        public QvSheet(string id)
        {
            ObjectId = id;
        }

        public List<IQvSheetItem> Children
        {
            get { return _children; }
        }

        public string Name { get; set; }
        public string ObjectId { get; set; }
        public string Type { get; set; }
        public string MBRows { get; set; }

        public IQvSheetItem FindChildById(string id)
        {
            // A null or empty id returns null without scanning; otherwise the first child with an
            // equal ObjectId is returned, or null if there is none. An exception thrown while
            // scanning is logged and also gives null.
            if(string.IsNullOrEmpty(id)) return null;
            IQvSheetItem foundItem = null;
            try
            {
                foundItem = _children.Find(x => x.ObjectId.Equals(id));
            }
            catch(Exception exc)
            {
                Logger.Log(exc, "Error in FindChildById");
            }
            return foundItem;
        }

        public override string ToString()
        {
            return Name + " (" + ObjectId + ")";
        }

        public override bool Equals(Object obj)
        {
            // Equality compares the "Name (ObjectId)" texts, so two sheets with the same name and
            // id are equal.
            return obj != null && ToString() == obj.ToString();
        }

        /// <summary>
        /// Hashes the same text that Equals compares, so equal sheets hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
