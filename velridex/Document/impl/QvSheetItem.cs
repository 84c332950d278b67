/*
 * Plain sheet item whose equality and hash come from its display text.
 */
using System;

namespace velridex.Document.impl {
  public class QvSheetItem : IQvSheetItem {
    public GraphMode GraphMode { get; set; }
    public string Type { get; set; }
    public string Name { get; set; }
    public string ObjectId { get; set; }
    public int MBRows { get; set; }

    public IQvSheet ParentSheet { get; set; }

    public QvSheetItem(string id) {
      ObjectId = id;
      Name = string.Empty;
    }
    public override string ToString() {
      return Name + " (" + ObjectId + ")";
    }
    /// <summary>
    /// Any object whose ToString gives the same text counts as equal, so items with matching name
    /// and id are equal even if their other fields differ.
    /// </summary>
    public override bool Equals(object obj) {
      return obj != null && ToString() == obj.ToString();
    }
    public override int GetHashCode() {
      return this.ToString().GetHashCode();
    }
  }
}
