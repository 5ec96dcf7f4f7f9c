#region  Using Directives

using System;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;

using Phx.Components.Data.PatternData.KnittingElements;
#endregion

namespace Phx.Components.Data;

/// <summary>
///     Tis interface is used to create a modulearragemnt
/// </summary>
/// <remarks>
///     All IDs are uppercase! Test the usage of "GetReferences"
/// </remarks>
public interface IRepositoryModuleArrangement : IRepositoryItemBase
{
    /// <summary>
    ///     Loads the meta data async.
    /// </summary>
    /// <returns> true, if load was successful. </returns>
    Task<bool> LoadMetaDataAsync();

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
    ///     Gets the ModuleArrangement data.
    /// </summary>
    [CanBeNull]
    IModuleArrangementData ModuleArrangementData
    {
        // CanBeNull, so callers must check for a missing value. GetModuleArrangementDataAsync
        // loads the data, and SetModuleArrangementData writes it.
        get;
    }

    /// <summary>
    ///     Loads the ModuleArrangement Data
    /// </summary>
    /// <returns> The task. </returns>
    Task<IModuleArrangementData> GetModuleArrangementDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="maAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] maAsFileStream);

    /// <summary>
    ///     Sets the module arrangement data.
    /// </summary>
    /// <param name="ma">The ca.</param>
    /// <returns>The result of the action</returns>
    RepositoryProviderResult SetModuleArrangementData(IModuleArrangementData ma);

    /// <summary>
    ///     Gets the width.
    /// </summary>
    int? Width
    {
        // Nullable, so an unknown size is kept apart from zero. The same applies to Height.
        get;
    }

    /// <summary>
    ///     Gets the height.
    /// </summary>
    int? Height
    {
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
    ///     Gets the gestricktes / gewebtes description.
    /// </summary>
    FabricType? FabricType
    {
        // Nullable, so "fabric type unknown" is separate from every enum value.
        get;
    }

    /// <summary>
    ///     Gets the thumbnail.
    /// </summary>
    ImageSource Thumbnail
    {
        // The WPF ImageSource form of the thumbnail. ThumbnailStream holds it as bytes.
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
    ///     Gets the date last modify.
    /// </summary>
    /// <value> The date last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle an arrangement with no stored date.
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

    DataColor Color { get; }

    /// <summary>
    /// Blocking counterpart of LoadMetaDataAsync.
    /// </summary>
    bool LoadMetaData();
}
