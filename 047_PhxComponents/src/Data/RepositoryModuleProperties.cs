namespace Phx.Components.Data
{
  /// <summary>
  /// Module element properties defined in RepoModuleFilePlugin.cs
  /// </summary>
  public enum RepositoryModuleProperties
  {
    /// <summary>
    /// Values count up from 0, so adding a property anywhere but the end shifts later values.
    /// </summary>
    ItemId = 0,
    ParentId,
    RecycleSourceId,
    RepositoryType,
    IsReadOnly,
    IsHiddenCps,
    IsHiddenCpsDesign,
    IsHiddenCpsLite,
    SortDescription,
    Name,
    ShareFilePath,
    KnittingElementType,
    KnittingElementSubType,
    Regions,
    /// <summary>
    /// Cached grouping of row ranges kept with the module next to its Regions.
    /// </summary>
    RowRangeGrouperCache,
    Width,
    /// <summary>
    /// Visual and technical row heights are stored as separate properties.
    /// </summary>
    VisualRowHeight,
    TechnicRowHeight,
    FabricType,
    Description,
    Thumbnail,
    FabricThumbnail,
    DateLastModify,
    DateCreated,
    Author,
    /// <summary>
    /// Processor and AppVersion together describe which schema and app produced the stored data.
    /// </summary>
    Processor, // The (CPS-object) description of the deserializer verion/schema to use (that version of the software used to create the stored data set). Interpreted by Plugin/ModuleFilePlugin to ensure accurate deserialization. 
    AppVersion, // The (PKG app) version of this app when this data set was made.
    FileSchema,
    IsValid,
    Variant,// Meta kind-of classification, for multiple versions of a module with similar widths and heights.
    Color, // Currently in use for patterned landscape integrational coloring etc.
    /// <summary>
    /// When set, the whole fabric is filled with repeats of this element.
    /// </summary>
    IsRepetitionElement, // Check if this is a repetition element like hearts or flowers. The whole fabric will be filled with these elements
    IsMultiGauge, // see CR055097
    IsWarp // see CR055381
  }
}
