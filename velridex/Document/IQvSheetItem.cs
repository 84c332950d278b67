/*
 * An item on a sheet, with display mode and parent.
 */
using velridex.Document.impl;

namespace velridex.Document {
  public interface IQvSheetItem : IQvObject {
    GraphMode GraphMode { get; set; }
    IQvSheet ParentSheet { get; set; }
    int MBRows { get; set; }
  }
}
