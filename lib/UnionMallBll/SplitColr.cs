namespace UnionMallBll
{
    /// <summary>
    /// One colour of a style that is sold on a site under another style and colour: the source
    /// style and colour, the fake ones the site shows, and the split style and colour it comes from.
    /// </summary>
    public class SplitColr
    {
        public string SourceStyle { get; set; }
        public string SourceColor { get; set; }
        public string FakeStyle { get; set; }
        public string FakeColor { get; set; }
        public string SplitStyle { get; set; }
        public string SplitColor { get; set; }
    }
}
