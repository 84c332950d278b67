using System;
using System.Runtime.InteropServices;

namespace velridex.VelteLin
{
    /// <summary>
    /// GDI call for the windows that build their icon from a resource bitmap's HBITMAP: the icon
    /// keeps its own copy, so the handle is deleted once it is built.
    /// </summary>
    public static class NativeMethods
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
