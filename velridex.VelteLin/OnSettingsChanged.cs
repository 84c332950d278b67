using System;

namespace velridex.VelteLin
{
    public delegate void OnSettingsChanged(EventArgs e);
}
