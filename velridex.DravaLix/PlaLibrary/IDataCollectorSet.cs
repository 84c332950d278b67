using Microsoft.Win32;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PlaLibrary
{
    #region COM-Interface(Scroll down)

    /// <summary>
    /// Declares only the two read members this tool uses. The GUID and DispIds must match the COM
    /// interface or the calls bind to the wrong members; the gap keeps the thirteen vtable slots
    /// before Name (DataCollectors to LatestOutputLocation) in place.
    /// </summary>
    [ComImport]

    [Guid("03837520-098B-11D8-9414-505054503030")]

    [TypeIdentifier]

    [DefaultMember("name")]

    public interface IDataCollectorSet

    {

        void _VtblGap1_13();

        /// <summary>
        /// DispId 0 makes name the default member, matching DefaultMember above.
        /// </summary>
        [DispId(0)]

        string name

        {

            [MethodImpl(MethodImplOptions.InternalCall)]

            [DispId(0)]

            [return: MarshalAs(UnmanagedType.BStr)]

            get;

        }

        [DispId(0x6002000E)]

        string OutputLocation

        {

            [MethodImpl(MethodImplOptions.InternalCall)]

            [DispId(0x6002000E)]

            [return: MarshalAs(UnmanagedType.BStr)]

            get;

        }

    }

    #endregion
}
