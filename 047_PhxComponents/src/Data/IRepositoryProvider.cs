using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using JetBrains.Annotations;

namespace Phx.Components.Data;

/// <summary>
/// Marked Singleton, as IJacquardSystemWorkflows is. The fixed Guid gives the interface a stable
/// identity, and code that looks it up depends on that value staying the same.
/// </summary>
[Singleton]
[Guid("21A6461F-ABD6-4E76-837D-4091B2A188D1")]
public interface IRepositoryProvider
{
    /// <summary>
    ///     Anlegen eines neuen Ordners.
    /// </summary>
    /// <returns>True - Wenn der Ordner angelegt werden konnte andernfalls False.</returns>
    /// <remarks>Der Ordner wird nur angelegt, wenn noch kein Ordner mit entsprechender Id existiert.</remarks>
    bool CreateLocalRepositoryRootDirectory(Guid rootId, RepositoryKind repositoryKind);

    /// <summary>
    /// Gets the local depot root.
    /// </summary>
    IRepositoryDirectory LocalDepotRoot
    {
        // Root of the local depot. CreateLocalRepositoryRootDirectory creates a root only when no
        // folder with that id exists, and otherwise returns false.
        get;
    }

    /// <summary>
    /// Reinitializes the customer repository.
    /// Use this method preferably when [Customer Repository Aktiv] or [Benutzerspezifischer Arbeitsbereich] is changed during the runtime of the app
    /// </summary>
    /// <param name="customerRepositoryDirectory">The customer repository directory.</param>
    /// <returns>bool</returns>
    bool ReInitCustomerRepository(string customerRepositoryDirectory);

    /// <summary>
    /// Do the effective work to synchronize production/test repository and share using a background worker
    /// </summary>
    RepositoryProviderResult DoWorkSynchonizeShareRepository([CanBeNull] BackgroundWorker backgroundWorker);

    /// <summary>
    /// SynchonizeShareMessage reports the current work being done to synchonize shared to production/test repository
    /// </summary>
    event EventHandler<EventArgs<string>> SynchonizeShareMessage;

    /// <summary>
    /// ShareStatusChanged reports that share connection sttatus has changed
    /// </summary>
    event EventHandler ShareStatusChanged;

    /// <summary>
    /// Gets the share root directory.
    /// </summary>
    IRepositoryDirectory ShareRootDirectory
    {
        // ReInitShareRepository can change the share location at run time, so read this again
        // rather than keeping an old reference.
        get;
    }

    /// <summary>
    /// Returns whether last share connection was successfull
    /// </summary>
    bool IsShareOffline
    {
        // True means the last share connection failed. ShareStatusChanged is raised when the
        // connection state changes.
        get;
    }

    /// <summary>
    /// Gibt an ob share/online synchronisiert werden muss
    /// </summary>
    bool IsShareSynchonizeRequired
    {
        // DoWorkSynchonizeShareRepository does the synchronisation. Its BackgroundWorker may be
        // null, and progress text arrives through SynchonizeShareMessage.
        get;
    }

    /// <summary>
    /// Reinitializes the shared repository.
    /// Use this method preferably when the share repository location is changed during the runtime of the app
    /// </summary>
    /// <param name="shareDirectory">The share directory.</param>
    bool ReInitShareRepository(string shareDirectory);

    /// <summary>
    /// Gibt an ob share/online synchronisiert werden muss
    /// </summary>
    bool IsShareSyncVersionNewer();

    /// <summary>
    /// supervisor command to rebuild the lost and found folder in case somebody grows around and deletes it by accident or print a message in case there is nothing to repair.
    /// </summary>
    void BuildLostAndFound();

    /// <summary>
    /// Gets the team depot root.
    /// </summary>
    IRepositoryDirectory TeamDepotRoot
    {
        // UpdateTeamDepotConfiguration can change the team depot while the program runs, so read
        // this again after calling it.
        get;
    }

    /// <summary>
    /// Updates the team depot configuration.
    /// May be used in Supervisor to change the configuration while CPS is running.
    /// </summary>
    void UpdateTeamDepotConfiguration();

    /// <summary>
    /// Gets the item.
    /// </summary>
    IRepositoryItemBase GetItem(Guid itemId);
}
