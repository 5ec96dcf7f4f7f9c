using System;
using System.Runtime.InteropServices;

using JetBrains.Annotations;

namespace Phx.Components.Data.Repository
{
  /// <summary>
  /// Stable Guid for lookup across component boundaries; keep it unchanged when editing members.
  /// </summary>
  [Guid("87356DBA-0F32-47B4-8227-8361E9B20F89")]
  public interface INetRepository : IKnitRepositoryBase, IDisposable
  {
    /// <summary>
    /// Opens a communication link to the repository. If successful, the local repository
    /// is updated.
    /// </summary>
    /// <param name="serverName">Name of the host with eventually running repository server.</param>
    /// <param name="port">Communication port of the repository server.</param>
    /// <param name="localRepositoryDirectory">Local repository directory.</param>
    /// <param name="authentification">Authentification string of the repository user. If it starts with 'up_', it is an userlogin, otherwise the string is a machine or General Administrator (GA) password.</param>
    bool Init([NotNull] string serverName, int port, string localRepositoryDirectory, string authentification);

    /// <summary>
    /// Gets whether the repository server is online.
    /// </summary>
    bool IsOnline { get; }

    /// <summary>
    /// Gets whether the repository is read only.
    /// </summary>
    bool IsReadOnly { get; }

    /// <summary>
    /// Checks whether the repository is reachable.
    /// </summary>
    /// <param name="serverName">Name of the host with eventually running repository server.</param>
    /// <param name="port">Communication port of the repository server.</param>
    /// <param name="authentification">Authentification string of the repository user. If it starts with 'up_', it is an userlogin, otherwise the string is a machine or General Administrator (GA) password.</param>
    bool CheckConnection([NotNull] string serverName, int port, string authentification);

    /// <summary>
    /// Update the local repository with data from the repository server (if connection is open).
    /// </summary>
    /// <returns>Success.</returns>
    bool Update();

    /// <summary>
    /// Cancels out connection to the repository server.
    /// </summary>

    void Cancel();
  }
}
