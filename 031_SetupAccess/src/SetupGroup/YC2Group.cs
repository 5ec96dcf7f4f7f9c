/*
 * Named-entry group of YCElement, the same element type that YCGroup holds, as a distinct group
 * type.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YC2Group : NamedEntryGroup<YCElement>
    {
    }
}
