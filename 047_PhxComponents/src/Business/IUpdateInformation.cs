/*
 * Read-only update description: names, version, setup and server file paths, flags and text lists.
 * Size and ReleaseDate are nullable, so readers must handle a missing value.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Business
{
    public interface IUpdateInformation
    {
        string ApplicationName { get; }
        string ProductVersion { get; }
        string SetupPath { get; }

        long? Size { get; }

        DateTime? ReleaseDate { get; }

        string[] Flags { get; }
        string Description { get; }
        string RegistryEntry { get; }

        IEnumerable<string> Descriptions { get; }
        IEnumerable<string> Features { get; }
        IEnumerable<string> Enhancements { get; }
        IEnumerable<string> Bugfixes { get; }

        string ServerFilename { get; }
    }
}
