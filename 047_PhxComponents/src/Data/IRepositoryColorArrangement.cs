#region  Using Directives

using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;

using Phx.Components.Data.PatternData.KnittingElements;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Verwaltet ein Farbpremuster.
/// </summary>
public interface IRepositoryColorArrangement : IRepositoryItemBase
{
    /// <summary>
    ///     Gets a value indicating whether [МЕТА Daten ist initialized].
    /// </summary>
    bool IsInitializedMetaData
    {
        // Tells whether the meta-data properties below have been filled. LoadMetaData and
        // LoadMetaDataAsync fill them, and each returns a bool that reports success.
        get;
    }

    /// <summary>
    ///     Loads the meta data async.
    /// </summary>
    /// <returns> true, if load was successful. </returns>
    Task<bool> LoadMetaDataAsync();

    /// <summary>
    ///     Gets the Colorarrangement data.
    /// </summary>
    [CanBeNull]
    IColorArrangementData ColorArrangementData
    {
        // CanBeNull, so callers must handle a missing value. GetColorArrangementDataAsync loads
        // the data, and SetColorArrangementData writes it.
        get;
    }

    /// <summary>
    ///     Loads the Colorarrangement Data
    /// </summary>
    /// <returns> The task. </returns>
    Task<IColorArrangementData> GetColorArrangementDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="caAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] caAsFileStream);

    /// <summary>
    ///     Ermöglicht es einen Wert für ColorArrangementData zu setzten.
    /// </summary>
    /// <param name="ca"> The ca. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult SetColorArrangementData(IColorArrangementData ca);

    /// <summary>
    ///     Gets or sets the width.
    /// </summary>
    /// <value> The width. </value>
    int? Width
    {
        // Nullable, so an unknown width is kept apart from a width of zero. There is no setter on
        // this interface.
        get;
    }

    /// <summary>
    ///     Gets or sets the height.
    /// </summary>
    /// <value> The height. </value>
    int? Height
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the description.
    /// </summary>
    /// <value> The description. </value>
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

    bool IsWarp { get; }

    /// <summary>
    ///     Gets or sets the thumbnail.
    /// </summary>
    /// <value> The thumbnail. </value>
    ImageSource Thumbnail
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the thumbnail stream.
    /// </summary>
    /// <value> The thumbnail stream. </value>
    byte[] ThumbnailStream
    {
        // Byte form of the thumbnail, kept alongside the WPF ImageSource in Thumbnail.
        get;
    }

    /// <summary>
    ///     Gets or sets the date last modify.
    /// </summary>
    /// <value> The date last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle an item with no stored date. The same applies to
        // DateCreated.
        get;
    }

    /// <summary>
    ///     Gets or sets the date created.
    /// </summary>
    /// <value> The date created. </value>
    DateTime? DateCreated
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the author.
    /// </summary>
    string Author
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the processor.
    /// </summary>
    string Processor
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the app version.
    /// </summary>
    string AppVersion
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the file schema.
    /// </summary>
    string FileSchema
    {
        get;
    }

    DataColor Color { get; }
    
    int ValidOfVersion { get; }

    long Variant { get; }

    /// <summary>
    /// Blocking counterpart of LoadMetaDataAsync.
    /// </summary>
    bool LoadMetaData();
}
