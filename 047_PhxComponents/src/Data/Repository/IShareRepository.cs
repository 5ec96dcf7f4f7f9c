using System;
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.Repository
{
  /// <summary>
  /// Unlike IFileRepository, Kind is get-only here, so the share kind cannot be changed through
  /// this interface.
  /// </summary>
  [Guid("576F03E0-505B-419A-9E41-B293916AD599")]
  public interface IShareRepository : IKnitRepositoryBase, IDisposable
  {
    /// <summary>
    /// Initializes the share repository.
    /// </summary>
    /// <param name="sharePath">The path of the share.</param>
    /// <param name="shareRepositoryDirectory">The repository directory.</param>
    bool Init([NotNull] string sharePath, [NotNull] string shareRepositoryDirectory);

    /// <summary>
    /// Reflects MakeEmpty, which empties the index so the share shows as an empty repository.
    /// </summary>
    bool IsEmptyIndex { get; }

    bool IsReadonly { get; set; }

    string ShareRootDirectory { get; }

    ulong ShareChecksum { get; set; }

    string ShareSyncLastVersion { get; set; }

    FileRepositoryKind Kind { get; }

    /// <summary>
    /// Empties the share index (so shows as empty repository).
    /// Used to "mark" shares that are no longer synchronized
    /// with server.
    /// </summary>
    void MakeEmpty();
  }
}
