/*
 * Name, id and type fields shared by sheets and items.
 */
namespace velridex.Document {
  public interface IQvObject {
    string Name { get; set; }
    string ObjectId { get; set; }
    string Type { get; set; }
  }
}
