/*
 * Named-entry group whose entries are SFOINITElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class SFOINITGroup : NamedEntryGroup<SFOINITElement>
    {
    }
}
