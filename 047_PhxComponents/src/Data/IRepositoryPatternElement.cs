#region  Using Directives

using System;
using System.Threading.Tasks;
using System.Windows.Media;
using Phx.Components.Data.PatternData;

using Phx.Components.Data.PatternData.KnittingElements;
#endregion

namespace Phx.Components.Data;

/// <summary>
///     This interface is used to analyse a pattern element
/// </summary>
public interface IRepositoryPatternElement : IRepositoryItemBase
{
    /// <summary>
    ///     Loads the meta data async.
    /// </summary>
    /// <returns>bool</returns>
    Task<bool> LoadMetaDataAsync();
    /// <summary>
    ///     Loads the meta data.
    /// </summary>
    /// <returns>bool</returns>
    bool LoadMetaData();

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
    ///     Gets the pattern element data.
    /// </summary>
    IPatternElementData PatternElementData
    {
        // Synchronous access. GetPatternElementDataAsync loads the data, and SetPatternElementData
        // writes it.
        get;
    }

    /// <summary>
    ///     Loads the pattern element
    /// </summary>
    /// <returns> The task. </returns>
    Task<IPatternElementData> GetPatternElementDataAsync();

    /// <summary>
    ///     Gibt den rohen Dateiinhalt zurück.
    /// </summary>
    /// <param name="patternElementAsFileStream"> The ca as file stream. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult GetRawFileStream(out byte[] patternElementAsFileStream);

    /// <summary>
    ///     Ermöglicht es einen Wert für PatternElementData zu setzten.
    /// </summary>
    /// <param name="pe"> The pattern element. </param>
    /// <returns> RepositoryProviderResult. </returns>
    RepositoryProviderResult SetPatternElementData(IPatternElementData pe);

    /// <summary>
    ///     Gets or sets the width.
    /// </summary>
    /// <value> The width. </value>
    int? Width
    {
        // Nullable, so an unknown size is kept apart from zero. The same applies to Height.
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
        // Read-only here. This and the following properties have no setters on this interface.
        get;
    }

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
        get;
    }

    /// <summary>
    ///     Gets or sets the fabric thumbnail.
    /// </summary>
    /// <value> The fabric thumbnail. </value>
    ImageSource FabricThumbnail
    {
        // A second thumbnail for the fabric view. FabricThumbnailStream holds it as bytes.
        get;
    }

    /// <summary>
    ///     Gets or sets the fabric thumbnail stream.
    /// </summary>
    /// <value> The fabric thumbnail. </value>
    byte[] FabricThumbnailStream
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
    ///     Gets the date_ last modify.
    /// </summary>
    /// <value> The date_ last modify. </value>
    DateTime? DateLastModify
    {
        // Nullable, so callers must handle an element with no stored date.
        get;
    }

    /// <summary>
    ///     Gets the date_ created.
    /// </summary>
    /// <value> The date_ created. </value>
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
    /// The flags below IsRepetitionElement, IsMultiGauge, IsWarp, IsArgyle and IsRasterform are
    /// independent bools. Any combination can be reported.
    /// </summary>
    DataColor Color { get; }

    /// <summary>
    ///     Gibt an, ob das Modul ein RepetionsElement ist.
    /// </summary>
    bool IsRepetitionElement { get; }

    /// <summary>
    ///     Gibt an, ob das Modul dem MultiGauge-Prinzip entspricht
    /// </summary>
    bool IsMultiGauge { get; }

    /// <summary>
    ///     Gibt an, ob das Modul dem WarpKnit-Prinzip entspricht
    /// </summary>
    bool IsWarp { get; }

    /// <summary>
    ///     Gibt an, ob das Kunstmasche-PE ist
    /// </summary>
    bool IsArgyle { get; }

    /// <summary>
    ///     Gibt an, ob das PE für Rasterform-Fabrics benutzt werden kann
    /// </summary>
    bool IsRasterform { get; }
}
