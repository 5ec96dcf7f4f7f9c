/*
 * Named-entry group whose entries are WMFElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class WMFGroup : NamedEntryGroup<WMFElement>
    {
    }
}
