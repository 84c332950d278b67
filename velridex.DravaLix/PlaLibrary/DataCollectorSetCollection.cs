using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PlaLibrary
{
    /// <summary>
    /// The collection of data collector sets of the Performance Logs and Alerts COM class. Declares
    /// only the members this tool uses; the gaps keep the remaining vtable slots (Count, Item, Add,
    /// Remove, Clear, AddRange) in place.
    /// </summary>
    [ComImport]
    [Guid("03837524-098B-11D8-9414-505054503030")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface DataCollectorSetCollection : IEnumerable
    {
        void _VtblGap1_2();

        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        void _VtblGap2_4();

        /// <summary>
        /// Fills the collection with the sets on <paramref name="server"/> whose names match
        /// <paramref name="filter"/> (empty: all sets).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDataCollectorSets([In, MarshalAs(UnmanagedType.BStr)] string server, [In, MarshalAs(UnmanagedType.BStr)] string filter);
    }
}
