/*
 * Declares VJIASOPAPI as an internal class that has no members.
 */
namespace UnionMallSync.VJIASOP
{
    class VJIASOPAPI
    {
    }
}
