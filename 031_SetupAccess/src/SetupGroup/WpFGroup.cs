/*
 * Named-entry group whose entries are WpFElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class WpFGroup : NamedEntryGroup<WpFElement>
    {
    }
}
