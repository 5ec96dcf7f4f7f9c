#region

using System;
using System.Windows.Media;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn.Elements;

#endregion

namespace Phx.Components.Data;

/// <summary>
///     Provides access to a YarnTextr Definition in the repository
/// </summary>
public interface IRepositoryYarnTexture : IRepositoryItemBase
{
    /// <summary>
    ///     Gets a value indicating whether [МЕТА Daten ist initialized].
    /// </summary>
    bool IsInitializedMetaData
    {
        // Tells whether the meta-data properties below are filled. Only the blocking LoadMetaData
        // is offered here, with no async variant.
        get;
    }

    /// <summary>
    ///     Gets the ColorArrangement data.
    /// </summary>
    IYarnTextureData YarnTexture
    {
        // Synchronous access with no async loader. SetYarnTextureData writes it back.
        get;
    }

    /// <summary>
    ///     Gets or sets the description.
    /// </summary>
    string Description
    {
        // Read-only here. This and the following properties have no setters on this interface.
        get;
    }

    /// <summary>
    ///     Gets or sets the thumbnail.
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
    ///     Gets or sets the date last modify.
    /// </summary>
    /// <value> The date last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle a texture with no stored date.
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

    DataColor Color { get; }

    long Variant { get; }

    /// <summary>
    /// Composition is held as free text.
    /// </summary>
    string Composition { get; }

    /// <summary>
    /// The only loader on this interface, and it blocks the calling thread.
    /// </summary>
    bool LoadMetaData();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="caAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] caAsFileStream);

    /// <summary>
    ///     Sets the yarn type data.
    /// </summary>
    RepositoryProviderResult SetYarnTextureData(IYarnTextureData yarnTexture);
}
