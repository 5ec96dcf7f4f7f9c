#region  Using Directives

using System;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Summary description for ILocalRepositoryNodeLink.
/// </summary>
public interface IRepositoryLink : IRepositoryItemBase
{
    /// <summary>
    ///     Liefert das Ziel des Links.
    /// </summary>
    /// <value>Das Ziel des Links.</value>
    IRepositoryItemBase TargetItem
    {
        // The item that TargetId points to. After SetTargetItemId, it refers to the new target.
        get;
    }

    /// <summary>
    ///     Liefert die Id des Ziels des Links.
    /// </summary>
    /// <value>Die Id des Ziels des Links.</value>
    Guid TargetId
    {
        // Changed only through SetTargetItemId. IsFolderLink has no setter, so it stays as given
        // to AddLink.
        get;
    }

    /// <summary>
    ///     Setzt die Id des Ziels für den Link.
    /// </summary>
    /// <param name="linkSourceId">Die Id des Ziels des Links.</param>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult SetTargetItemId(Guid linkSourceId);

    /// <summary>
    ///     True wenn der Link auf einen Ordner zeigt.
    /// </summary>
    /// <value>True wenn der Link auf einen Ordner zeigt.</value>
    bool IsFolderLink { get; }
}
