/*
 * A sheet: an object holding child items, searchable by id.
 */
using System.Collections.Generic;

namespace velridex.Document {
  public interface IQvSheet : IQvObject {
    List<IQvSheetItem> Children { get; }
    IQvSheetItem FindChildById(string id);
  }
}
