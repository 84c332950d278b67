namespace velridex.Document.impl {
  /// <summary>
  /// Display form of an object: normal, pivot table or straight table.
  /// </summary>
  public enum GraphMode { Normal, Pivottable, Straighttable };
}
