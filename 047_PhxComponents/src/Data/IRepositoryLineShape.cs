#region  Using Directives

using System;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Summary description for IRepositoryLineShape.
/// </summary>
public interface IRepositoryLineShape : IRepositoryItemBase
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
    ///     Gets the Colorarrangement data.
    /// </summary>
    [CanBeNull]
    IShapeCollection ShapeData
    {
        // CanBeNull, so callers must check for a missing value. GetShapeDataAsync returns the same
        // IShapeCollection type, and SetShapeData replaces it.
        get;
    }

    /// <summary>
    ///     Loads the Colorarrangement Data
    /// </summary>
    /// <returns> The task. </returns>
    Task<IShapeCollection> GetShapeDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="shapeAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] shapeAsFileStream);

    /// <summary>
    ///     Ermöglicht es einen Wert für ColorArrangementData zu setzten.
    /// </summary>
    /// <param name="shapeData">The ca.</param>
    /// <returns>RepositoryProviderResult.</returns>
    RepositoryProviderResult SetShapeData(IShapeCollection shapeData);

    /// <summary>
    ///     Gets or sets the description.
    /// </summary>
    /// <value> The description. </value>
    string Description
    {
        // Read-only here. This and the following properties have no setters on this interface.
        get;
    }

    /// <summary>
    ///     Gets or sets the thumbnail.
    /// </summary>
    /// <value> The thumbnail. </value>
    ImageSource Thumbnail
    {
        // The WPF ImageSource form of the thumbnail. ThumbnailStream holds the same picture as
        // bytes.
        get;
    }

    /// <summary>
    ///     Gets or sets the thumbnail stream.
    /// </summary>
    /// <value> The thumbnail stream. </value>
    byte[] ThumbnailStream
    {
        get;
    }

    /// <summary>
    ///     Gets or sets the date last modify.
    /// </summary>
    /// <value> The date last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle a shape with no stored date. The same applies to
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

    /// <summary>
    /// Blocking counterpart of LoadMetaDataAsync. It returns whether loading succeeded.
    /// </summary>
    bool LoadMetaData();
}
