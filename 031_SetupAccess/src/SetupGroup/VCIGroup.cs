/*
 * Named-entry group whose entries are VCIElement objects; it adds no members.
 */
using SetupAccess.SetupData;

namespace SetupAccess.SetupGroup
{
    internal class VCIGroup : NamedEntryGroup<VCIElement>
    {
    }
}
