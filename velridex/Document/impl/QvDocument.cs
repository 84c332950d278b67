/*
 * Keeps the sheets in an observable collection and raises OnChanged when the collection changes,
 * when it is replaced, or when the default sheet is set. Reset installs a new list and raises
 * OnLoaded only for a non-null list. Root mirrors the sheets as items of a synthetic sheet, and
 * the lookups find sheets or items by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using velridex.VelteLin;

namespace velridex.Document.impl {
  public class QvDocument : IQvDocument {
    public event QvDocumentChanged OnChanged;
    public event QvDocumentLoaded OnLoaded;

    private ObservableCollection<IQvSheet> _sheets = new ObservableCollection<IQvSheet>();
    public const string PARSER_XML = "qv.Parser.Xml.GarvovexViewDocumentXmlParser";
    public const string DEFAULT_PARSER = "qv.Parser.Xml.GarvovexViewDocumentXmlParser";
    public QvDocument() {
      _sheets.CollectionChanged += Sheets_CollectionChanged;
    }
    public QvDocument(IEnumerable<IQvSheet> sheets, IQvSheet defaultSheet) {
      _sheets = new ObservableCollection<IQvSheet>(sheets);
      Sheets.CollectionChanged += Sheets_CollectionChanged;
      _defaultSheet = defaultSheet;
    }

    private void Sheets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
      Changed();
    }

    protected void Changed() {
      if(OnChanged != null) {
        OnChanged(this);
      }
    }

    private IQvSheet _root;

    public IQvSheet Root {
      get {
        // A new root is built on every read, so a Root obtained earlier is a snapshot that later
        // sheet changes don't update.
        _root = new QvSheet("No default sheet") { Type = "Sheet", Name = "Root" };
        RefreshRoot();
        return _root;
      }
    }

    private void RefreshRoot() {
      if (_root != null) {
        _root.Children.Clear();
        foreach (var s in Sheets) {
          IQvSheetItem item = new QvSheetItem(s.ObjectId);
          item.Name = s.Name;
          item.Type = s.Type;
          _root.Children.Add(item);
        }
      }

    }




    private IQvSheet _defaultSheet;
    public IQvSheet DefaultSheet {
      get {
        return _defaultSheet;
      }
      set {
        _defaultSheet = value;
        Changed();
      }
    }
    public ObservableCollection<IQvSheet> Sheets {
      get {
        return _sheets;
      }
      set {
        // Detach from the old collection first so its later edits no longer raise OnChanged here.
        _sheets.CollectionChanged -= Sheets_CollectionChanged;
        _sheets = value;
        _sheets.CollectionChanged += Sheets_CollectionChanged;
        Changed();
      }
    }

    public void Reset(IEnumerable<IQvSheet> sheets, IQvSheet defaultSheet) {
      if (sheets == null) {
        // A null list empties the document and skips OnLoaded, though assigning Sheets still
        // raises OnChanged before returning.
        this._defaultSheet = null;
        this.Sheets = new ObservableCollection<IQvSheet>();
      } else {
        this._defaultSheet = defaultSheet;
        this.Sheets = new ObservableCollection<IQvSheet>(sheets);
        if (OnLoaded != null)
          OnLoaded(this);
      }
    }

    public IQvSheet FindSheet(string id) {
      IQvSheet sheet = null;
      try {
        // First throws when no id matches; that exception is logged and null is returned, the same
        // as for an empty list.
        if(Sheets.Count > 0)
          sheet = Sheets.First(x => x.ObjectId.Equals(id));
      }
      catch(Exception e) {
        Logger.Log(e, "Exception in FindSheet");
      }
      return sheet;
    }

    public IQvSheetItem FindItemById(string id) {
      // Only direct children of each sheet are searched, null children are skipped, and the first
      // match in sheet order wins.
      return Sheets.SelectMany(sheet => sheet.Children).FirstOrDefault(item => item != null && item.ObjectId.Equals(id));
    }

  }
}
