namespace Phx.Components.Data
{
  /// <summary>
  /// Pattern element properties
  /// </summary>
  public enum RepositoryPatternElementProperties
  {
    /// <summary>
    /// Layout differs from the module enum; SortDescription is 4 here, so values are not
    /// interchangeable.
    /// </summary>
    ItemId = 0,
    ParentId,
    RecycleSourceId,
    RepositoryType,
    SortDescription,
    Name,
    ShareFilePath,
    Width,
    Height,
    Description,
    Thumbnail,
    FabricThumbnail,
    DateLastModify,
    DateCreated,
    Author,
    /// <summary>
    /// Processor selects the deserializer schema, so it must be read before the stored data.
    /// </summary>
    Processor, //The (CPS-object) description of the deserializer verion/schema to use (that version of the software used to create the stored data set). Interpreted by Plugin/PatternElementFilePlugin to ensure accurate deserialization. 
    AppVersion, // The (PKG app) version of this app when this data set was made.
    FileSchema,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    IsReadOnly,
    IsValid,
    Variant, // Meta kind-of classification, for multiple versions of a module with similar widths and heights.
    Color, // Meta classification, possibly for image coloring on the machine.
    FabricType,
    /// <summary>
    /// A repetition element is tiled across the whole fabric.
    /// </summary>
    IsRepetitionElement, // Check if this is a repetition element like hearts or flowers. The whole fabric will be filled with these elements
    IsMultiGauge, // see CR055097
    IsWarp, // see CR055381
    /// <summary>
    /// IsArgyle and IsRasterform exist only in this enum and are added last.
    /// </summary>
    IsArgyle,
    IsRasterform
  }
}
