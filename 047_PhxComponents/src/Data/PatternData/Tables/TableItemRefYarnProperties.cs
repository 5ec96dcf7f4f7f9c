namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a yarn table item: description, number, quality, thread count, image,
  /// vendor, producer, composition and setup values.
  /// </summary>
  public enum TableItemRefYarnProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    Description,
    YarnNumber,
    QualityUnit,
    Quality,
    ThreadsInYarn,
    ImageKey,
    Vendor,
    Producer,
    Composition,
    YarnMeasureWheelForSetup,
    ThreadCountForSetup,
  }
}
