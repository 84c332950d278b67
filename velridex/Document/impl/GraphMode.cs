namespace velridex.Document.impl {
  /// <summary>
  /// Display form of an object: normal, pivot table, straight table or analyzer.
  /// </summary>
  public enum GraphMode { Normal, Pivottable, Straighttable, Analyzer };
}
