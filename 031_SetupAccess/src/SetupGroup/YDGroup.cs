/*
 * Named-entry group whose entries are YDElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YDGroup : NamedEntryGroup<YDElement>
    {
    }
}
