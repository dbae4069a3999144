/*
 * Declares the VJIA SOP implementation of ISyncProperty, which adds no members.
 */
namespace UnionMallSync.VJIASOP
{
    public class VJIASOPProperty : ISyncProperty
    {
    }
}
