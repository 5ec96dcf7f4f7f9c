using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Data.PatternData.ModificationHistory;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Metadata common to modules, module arrangements and pattern elements; each derived metadata
/// interface adds its own Changed event keyed by its own property enum.
/// </summary>
public interface IKnittingElementMetaBaseData : ICustomMetaDataBase
{
    /// <summary>
    /// Back reference to the element that owns this metadata, never null.
    /// </summary>
    [NotNull]
    IKnittingElementBaseData KnittingElementBase { get; }

    FabricType FabricType { get; set; }

    [NotNull]
    string Name { get; set; }

    [NotNull]
    string FilePath { get; set; }

    bool IsOutOfDate { get; set; }

    /// <summary>
    ///  Wird nicht mehr ausgewertet - Wird aber noch gespeichert 
    /// </summary>
    long Variant { get; set; }

    /// <summary>
    /// Returns modification history item for saving (optimzed). Use IModifyEnqueue.Modify to log a change to the history item.
    /// </summary>
    [NotNull]
    IModificationHistoryItem[] ModificationHistory { get; }

    /// <summary>
    /// Adds a new history item with current date/time and UserName
    /// </summary>
    void UpdateNewHistory();

    /// <summary>
    /// Marked obsolete so that every call site outside the repository build gets a compiler
    /// warning.
    /// </summary>
    [Obsolete("ACHTUNG: Darf nur beim Erstellen des Firmware-Repositories verwendet werden !!!")]
    void PatchModificationHistoryForDB();

    /// <summary>
    /// Obsolete only to flag misuse; the method remains callable for the import path named in the
    /// message.
    /// </summary>
    [Obsolete("ACHTUNG: Darf nur beim Import von M1plus Musterteile in die DB verwendet werden !!!")]
    void PatchModificationHistoryForDBImportFromM1Plus();

    [NotNull]
    string Description { get; set; }

    [NotNull] 
    IThumbnail Thumbnail { get; }

    /// <summary>
    /// KnittingElement-Farbe
    /// Wird noch nicht verwendet
    /// </summary>
    [NotNull]
    DataColor Color { get; set; }

    /// <summary>
    /// Gibt an, ob in der Project-ToolWindowList genutzt wird.
    /// </summary>
    ushort SortIndexForToolWindowsInProject { get; set; }

    /// <summary>
    /// In der BSP genutzt um Musterelemente aus der DB anzuzeigen.
    /// </summary>
    bool IsFirmware { get; set; }

    /// <summary>
    /// In der BSP genutzt um aus der Firmware - die DB - zu Unterscheiden.
    /// </summary>
    bool IsFromDb { get; set; }

    /// <summary>
    /// Die viorhandenen Felder in der DB sind mit dem Wert 0 initialisiert
    /// </summary>
    /// Speichert mit welcher Programmversion gespeichert wurde
    int ValidOfVersion { get; set; }

    /// <summary>
    /// The three hidden flags are read-only here, so they are set only inside the implementation.
    /// </summary>
    bool IsHiddenCps { get; }

    bool IsHiddenCpsDesign { get; }

    bool IsHiddenCpsLite { get; }
}
