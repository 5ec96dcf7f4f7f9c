#region  Using Directives

using System;
using System.ComponentModel;
using JetBrains.Annotations;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Schnittstelle für Repositoryitems:
///     1.) Zu beachten ist das alle IDs Großgeschrieben sind, bei der Abfrage mit ToString :DB!!
///     2.) Ich achte darauf das nur Funktion genutzt werden die auch aktualisierte Daten zurück liefern.
///     3.) Beim Verschieben in einen anderen Ordner: Prüfen, ob ein Link im Ordner oder unterhalb des Ordners ist, welcher das
///     verschiebende Objekt linkt. Daraufhin auffordern/abbrechen bei Bestätigung/Ablehnung.
/// </summary>
public interface IRepositoryItemBase
{
    /// <summary>
    ///     Gets the директория.
    /// </summary>
    /// <value> The директория. </value>
    IRepositoryDirectory Directory
    {
        // The containing folder. Move takes the new parent's Guid, not a directory object. Before
        // moving, check links in and below the target folder that point at this item.
        get;
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is firmware.
    /// </summary>
    bool IsFirmware
    {
        get;
    }

    /// <summary>
    ///     Gets the type.
    /// </summary>
    /// <value> The type. </value>
    RepositoryItemType RepositoryItemType
    {
        // Gives the item's kind as a value, so callers can branch without testing the interface
        // type.
        get;
    }

    /// <summary>
    ///     Gets the id.
    /// </summary>
    /// <value> The id. </value>
    Guid ItemId
    {
        // Guid.ToString() yields lowercase letters, while stored ids are uppercase. Any text
        // comparison against stored ids therefore needs ToUpperInvariant or a case-insensitive
        // compare.
        get;
    }

    /// <summary>
    ///     Sets /gets the hasCustomData.
    /// </summary>
    /// <value> True, if this instance has custom data. </value>
    bool HasCustomData
    {
        // Read-only. ResetCustomData is the only member here that changes it, and it sets the flag
        // to false.
        get;
    }

    /// <summary>
    ///     Sets /gets if the item is read only. Only Extern provided items are read only.
    /// </summary>
    /// <value> True when the item is readonly. </value>
    bool IsReadOnly
    {
        // Changed through SetReadOnly. For a folder, children keep their own flag and must each be
        // set separately.
        get;
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is grp only.
    /// </summary>
    /// <value>The is hidden CPS.</value>
    bool IsHiddenCps
    {
        // The three hidden flags are independent. Each has its own setter, so setting one leaves
        // the other two unchanged.
        get;
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is grp only.
    /// </summary>
    /// <value>The is hidden CPS Design.</value>
    bool IsHiddenCpsDesign
    {
        get;
    }

    /// <summary>
    ///     Gets a value indicating whether this instance is grp only.
    /// </summary>
    /// <value>The is hidden CPS Lite.</value>
    bool IsHiddenCpsLite
    {
        get;
    }

    /// <summary>
    ///     Setzt den read only Status.
    /// </summary>
    /// <param name="readOnlyState">Neuer ReadOnly-Status.</param>
    /// <returns>The result of the action</returns>
    /// <remarks>Achtung: Der ReadOnly-Status wird nicht rekursiv gesetzt.</remarks>
    RepositoryProviderResult SetReadOnly(bool readOnlyState);

    /// <summary>
    ///     Die Methode definiert den Status der Hidden_CPS Eigenschaft.
    /// </summary>
    RepositoryProviderResult SetHiddenCps(bool value);

    /// <summary>
    ///     Die Methode definiert den Status der Hidden_CPS Eigenschaft.
    /// </summary>
    /// <param name="value">Die CPSOnly-Eigenschaft.</param>
    RepositoryProviderResult SetHiddenCpsDesign(bool value);

    /// <summary>
    ///     Die Methode definiert den Status der Hidden_CPS Eigenschaft.
    /// </summary>
    /// <param name="value">Die CPSOnly-Eigenschaft.</param>
    RepositoryProviderResult SetHiddenCpsLite(bool value);

    /// <summary>
    ///     Gets the sort order.
    /// </summary>
    /// <value>Die Sortierreihenfolge.</value>
    uint SortDescription
    {
        // Uses the same uint as the sort value taken by the Add overloads on IRepositoryDirectory.
        // It is changed only through SetSortDescription.
        get;
    }

    /// <summary>
    ///     Die Methode definiert die Sortierungsreihenfolge.
    /// </summary>
    /// <param name="sortDescription">Die Sortierungsreihenfolge.</param>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult SetSortDescription(uint sortDescription);

    /// <summary>
    ///     Holt die Recyclequelle einer Repositoryrecycling-Operation.
    /// </summary>
    /// <value>Die Recyclequelle.</value>
    Guid? RecycleSourceId
    {
        // Nullable, and SetRecycleSourceId accepts a Guid?, so null is a valid value to store.
        get;
    }

    /// <summary>
    ///     Setzt die Recyclequelle.
    /// </summary>
    /// <param name="value">Id der Recyclequelle.</param>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult SetRecycleSourceId(Guid? value);

    /// <summary>
    ///     Holt den Namen des Repository-Elements.
    /// </summary>
    /// <value>Name des Repository-Elements.</value>
    string Name
    {
        // SetName requires a non-null string.
        get;
    }

    /// <summary>
    ///     Setzt den Namen des Repository-Elements.
    /// </summary>
    /// <param name="value">Name des Repository-Elements.</param>
    RepositoryProviderResult SetName([NotNull] string value);

    /// <summary>
    ///     Moves to.
    /// </summary>
    /// <param name="newParentId">The new parent id.</param>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult Move(Guid newParentId);

    /// <summary>
    ///     Löscht den Link aus dem Repository
    /// </summary>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult Remove();

    /// <summary>
    ///     Set HasCustomData to false.
    /// </summary>
    void ResetCustomData();

    /// <summary>
    /// Same enum type that IRepositoryProvider.CreateLocalRepositoryRootDirectory takes for a new
    /// root.
    /// </summary>
    RepositoryKind RepositoryKind { get; }
}
