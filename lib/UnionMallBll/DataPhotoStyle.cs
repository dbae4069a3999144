namespace UnionMallBll
{
    /// <summary>
    /// The kinds of product photo on the image server, named after their folder (channel, layout and size).
    /// </summary>
    public enum DataPhotoStyle
    {
        Channel_1_2_1_1000_1000
    }
}
