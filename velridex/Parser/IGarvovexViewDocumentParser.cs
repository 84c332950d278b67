/*
 * Loads a document from a top layout directory path and exposes it.
 */
using velridex.Document;

namespace velridex.Parser {
  public interface IGarvovexViewDocumentParser  {
    IQvDocument QvDocument { get; }
    void Load(string directoryPathToTopLayout);
  }
}
