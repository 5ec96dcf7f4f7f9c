/*
 * Describes one file by name, optional length and optional UTC change time, with a callback that
 * writes its content to a stream.
 */
namespace Phx.Components.Business
{
    using System;
    using System.IO;

    public interface IFileDescriptor
    {
        string Name { get; set; }

        long? Length { get; set; }

        DateTime? ChangeTimeUtc { get; set; }

        Action<Stream> FileContentAsStream { get; set; }
    }
}
