using System;
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.Repository
{
  /// <summary>
  /// The fixed Guid identifies the interface across component boundaries; changing it breaks code
  /// that looks it up by that identifier.
  /// </summary>
  [Guid("9D73FEC8-82DE-4D47-9876-024C2B80411C")]
  public interface IFileRepository : IKnitRepositoryBase, IDisposable
  {
    /// <summary>
    /// Opens the repository needed by the CommandHandler for play back.
    /// </summary>
    /// <param name="repositoryDirectory">The repository directory to open.</param>
    /// <returns>True if the process was successfull.</returns>
    bool Init([NotNull] string repositoryDirectory);

    /// <summary>
    /// If <c>true</c>, the file repository is read only and cannot be written.
    /// </summary>
    bool IsReadonly { get; set; }

    /// <summary>
    /// Gets or sets the kind of the file repository.
    /// </summary>
    FileRepositoryKind Kind { get; set; }

    /// <summary>
    /// Goes through the list of the data blocks and check, if anyone is not found.
    /// For this case a special entry in the index is generated.
    /// </summary>
    void BuildLostAndFound();
  }
}
