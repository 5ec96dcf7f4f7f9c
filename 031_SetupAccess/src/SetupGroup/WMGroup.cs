/*
 * Named-entry group whose entries are WMElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class WMGroup : NamedEntryGroup<WMElement>
    {
    }
}
