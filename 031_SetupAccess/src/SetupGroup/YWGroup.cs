/*
 * Named-entry group whose entries are YWElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YWGroup : NamedEntryGroup<YWElement>
    {
    }
}
