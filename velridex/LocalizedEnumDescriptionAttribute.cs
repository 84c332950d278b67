using System.ComponentModel;

namespace velridex
{
  /// <summary>
  /// Extends the existing DescriptionAttribute to look up a resource-based string with a specified name.
  /// </summary>
  public class LocalizedEnumDescriptionAttribute : DescriptionAttribute
  {
    private string DisplayNameKey { get; set; }

    /// <summary>
    /// The key doubles as the fallback text handed to the base attribute.
    /// </summary>
    public LocalizedEnumDescriptionAttribute(string displayNameKey)
      : base(displayNameKey)
    {
      DisplayNameKey = displayNameKey;
    }

    public override string Description
    {
      get
      {
        // Resolved on every read, so the text follows the current UI culture; a key missing from
        // the resources shows the raw key.
        return Properties.Resources.ResourceManager.GetString(DisplayNameKey) ?? base.Description;
      }
    }
  }
}
