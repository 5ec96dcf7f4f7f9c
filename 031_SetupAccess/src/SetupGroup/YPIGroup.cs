/*
 * Named-entry group whose entries are YPIElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class YPIGroup : NamedEntryGroup<YPIElement>
    {
    }
}
