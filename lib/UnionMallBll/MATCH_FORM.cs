namespace UnionMallBll
{
    /// <summary>
    /// How a mall property's value is given, kept as the property's params type: chosen by a
    /// radio (one option), by check boxes (several options) or typed in.
    /// </summary>
    public enum MATCH_FORM
    {
        RADIO = 1,
        CHECKBOX = 2,
        INPUT = 4
    }
}
