/*
 * Creates file descriptors, optionally adding each one to the group, or adds an existing
 * descriptor.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    [Guid("E47244E4-439D-4F4E-A701-13D08C2C6577")]
    public interface IFileGroupDescriptor
    {
        IFileDescriptor Create(bool addToCollection = false);
        void Add(IFileDescriptor descriptor);
    }
}
