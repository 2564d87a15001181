namespace YouViewer
{
    /// <summary>
    /// One entry of the quality list: its name, the group it is listed under and its place there.
    /// </summary>
    public sealed class QualityOption
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public int Order { get; set; }
        public string GroupName { get; set; }
        public string Value { get; set; }
        public string Tag { get; set; }
    }
}
