/*
 * Named-entry group of YCElement entries, the same element type that YC2Group uses.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YCGroup : NamedEntryGroup<YCElement>
    {
    }
}
