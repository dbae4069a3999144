namespace UnionMallBll
{
    /// <summary>
    /// The kind of a mall property: a base property of the item, or a sale property (colour, size)
    /// that makes the SKUs.
    /// </summary>
    public enum UMPropertyType
    {
        BaseProperty = 1,
        SaleProperty = 2
    }
}
