/*
 * Contract for a document that holds sheets and a default sheet, raises events when it changes or
 * loads, and looks up sheets and sheet items by id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace velridex.Document {
  public delegate void QvDocumentChanged(IQvDocument document);
  public delegate void QvDocumentLoaded(IQvDocument document);

  public interface IQvDocument {
    event QvDocumentChanged OnChanged;
    event QvDocumentLoaded OnLoaded;

    void Reset(IEnumerable<IQvSheet> sheets, IQvSheet defaultSheet);
    ObservableCollection<IQvSheet> Sheets { get; set; }
    IQvSheet DefaultSheet { get; set; }

    IQvSheet Root { get; }

    IQvSheetItem FindItemById(string id);
    IQvSheet FindSheet(string id);

  }
}
