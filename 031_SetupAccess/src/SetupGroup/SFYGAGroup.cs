/*
 * Named-entry group whose entries are SFYGAElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class SFYGAGroup : NamedEntryGroup<SFYGAElement>
    {
    }
}
