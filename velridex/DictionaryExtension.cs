/*
 * Fetches the control stored under typeof(T) and casts it to T; a missing key or a control of
 * another type yields null.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace velridex
{
  public static class DictionaryExtension
  {
    public static T GetTypedValue<T>(this Dictionary<System.Type, System.Windows.Forms.UserControl> dictionary) where T : class
    {
        System.Windows.Forms.UserControl value;
        dictionary.TryGetValue(typeof(T), out value);
        return value as T;
    }
  };
}
