/*
 * Named-entry group whose entries are YUElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YUGroup : NamedEntryGroup<YUElement>
    {
    }
}
