

/*
 * Declares the YouLe property sync type, which adds nothing beyond what Handler and ISyncProperty
 * supply.
 */
namespace UnionMallSync.YouLe
{
    public class YouLeProperty : Handler, ISyncProperty
    {
    }
}
