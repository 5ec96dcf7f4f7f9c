#region  Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;

using Phx.Components.Data.PatternData.KnittingElements;
#endregion

namespace Phx.Components.Data;

/// <summary>
///     Summary description for IRepositoryModule.
/// </summary>
public interface IRepositoryModule : IRepositoryItemBase
{
    /// <summary>
    ///     Gets a value indicating whether [МЕТА Daten ist initialized].
    /// </summary>
    bool IsInitializedMetaData
    {
        // Tells whether the meta-data properties below are filled. LoadMetaData and
        // LoadMetaDataAsync fill them and report success as bool.
        get;
    }

    /// <summary>
    ///     Loads the meta data async.
    /// </summary>
    /// <returns> true, if load was successful. </returns>
    Task<bool> LoadMetaDataAsync();

    /// <summary>
    ///     Gets the module data.
    /// </summary>
    [CanBeNull]
    IModuleData ModuleData
    {
        // CanBeNull, so callers must check for a missing value. GetModuleDataAsync loads the data,
        // and SetModuleData writes it.
        get;
    }

    /// <summary>
    ///     Loads the module data
    /// </summary>
    /// <returns> The task. </returns>
    Task<IModuleData> GetModuleDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="moduleAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] moduleAsFileStream);

    /// <summary>
    ///     Ermöglicht es einen Wert für ColorArrangementData zu setzten.
    /// </summary>
    /// <param name="module"> The module data. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult SetModuleData(IModuleData module);

    /// <summary>
    ///     Gets the type of the module.
    /// </summary>
    /// <value> The type of the module. </value>
    ModuleTypes ModuleType
    {
        // ModuleType and ModuleSubType are separate enums and are read independently.
        get;
    }

    /// <summary>
    ///     Gets the type of the module.
    /// </summary>
    /// <value> The type of the module. </value>
    ModuleSubTypes ModuleSubType
    {
        get;
    }

    /// <summary>
    ///     Holt die Regionen eines Moduls bzw einer Kette.
    /// </summary>
    IEnumerable<KeyValuePair<ModuleRegionKind, DataColor>> Regions
    {
        // A plain IEnumerable of pairs, not a dictionary. Duplicate region kinds are not excluded,
        // and each enumeration may re-run the source, so materialise it if you read it more than
        // once.
        get;
    }

    /// <summary>
    ///     Gibt die Zuordnung von Teilstrick-Nummern nach Reihen zurück
    /// </summary>
    IRowRangeGrouperCache RowRangeGrouperCache
    {
        // Maps partial-knit numbers to rows. It is exposed as a cache object rather than a
        // computed list.
        get;
    }

    /// <summary>
    ///     Gets the width.
    /// </summary>
    int? Width
    {
        // Nullable, so an unknown width is kept apart from zero.
        get;
    }

    /// <summary>
    ///     Gets the height.
    /// </summary>
    int? VisualRowHeight
    {
        // A module has two heights, visual rows and technic rows. They are separate properties and
        // may differ, so use the one that matches the grid being indexed.
        get;
    }

    /// <summary>
    ///     Gets the height of the visual.
    /// </summary>
    int? TechnicRowHeight
    {
        get;
    }

    /// <summary>
    ///     Gets the gestricktes / gewebtes description.
    /// </summary>
    FabricType? FabricType
    {
        // Nullable, so "fabric type unknown" is separate from every enum value.
        get;
    }

    /// <summary>
    ///     Gets the description.
    /// </summary>
    string Description
    {
        get;
    }

    /// <summary>
    ///     Gets the thumbnail.
    /// </summary>
    ImageSource Thumbnail
    {
        get;
    }

    /// <summary>
    ///     Gets the thumbnail stream.
    /// </summary>
    /// <value> The thumbnail stream. </value>
    byte[] ThumbnailStream
    {
        get;
    }

    /// <summary>
    ///     Gets the fabric thumbnail.
    /// </summary>
    /// <value> The fabric thumbnail. </value>
    ImageSource FabricThumbnail
    {
        // A second thumbnail for the fabric view. FabricThumbnailStream holds it as bytes.
        get;
    }

    /// <summary>
    ///     Gets the fabric thumbnail stream.
    /// </summary>
    /// <value> The fabric thumbnail stream. </value>
    byte[] FabricThumbnailStream
    {
        get;
    }

    /// <summary>
    ///     Gets the date last modify.
    /// </summary>
    /// <value> The date last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle a module with no stored date.
        get;
    }

    /// <summary>
    ///     Gets the date created.
    /// </summary>
    /// <value> The date created. </value>
    DateTime? DateCreated
    {
        get;
    }

    /// <summary>
    ///     Gets the author.
    /// </summary>
    string Author
    {
        get;
    }

    /// <summary>
    ///     Gets the processor.
    /// </summary>
    string Processor
    {
        get;
    }

    /// <summary>
    ///     Gets the app version.
    /// </summary>
    string AppVersion
    {
        get;
    }

    /// <summary>
    ///     Gets the file schema.
    /// </summary>
    string FileSchema
    {
        get;
    }

    int ValidOfVersion { get; }

    long Variant { get; }

    /// <summary>
    /// Blocking counterpart of LoadMetaDataAsync.
    /// </summary>
    bool LoadMetaData();

    /// <summary>
    /// Gibt an, ob das Modul ein RepetionsElement ist.
    /// </summary>
    bool IsRepetitionElement { get; }

    /// <summary>
    /// Gibt an, ob das Modul dem MultiGauge-Prinzip entspricht
    /// </summary>
    bool IsMultiGauge { get; }

    /// <summary>
    /// Gibt an, ob das Modul dem WarpKnit-Prinzip entspricht
    /// </summary>
    bool IsWarp { get; }
}
