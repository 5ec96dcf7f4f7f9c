/*
 * Named-entry group whose entries are WBFElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class WBFGroup : NamedEntryGroup<WBFElement>
    {
    }
}
