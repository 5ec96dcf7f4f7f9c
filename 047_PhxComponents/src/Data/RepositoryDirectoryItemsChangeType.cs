/*
 * Whether a directory item was added or removed; Added is zero.
 */
namespace Phx.Components.Data
{
    public enum RepositoryDirectoryItemsChangeType
    {
        Added,
        Removed
    }
}
