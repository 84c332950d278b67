namespace velridex.General
{
    /// <summary>
    /// An action forbidden by ui.xml: Version and Type are comma-separated lists or "*", and a
    /// null value matches every version or type.
    /// </summary>
    public class IllegalAction
    {
        public string Mapping { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
    }
}
