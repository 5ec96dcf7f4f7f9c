using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;



namespace Phx.Components.Technic
{
  public interface IPerformInsertFromKAData
  {
    /// <summary>
    /// The KA being inserted; KeData carries the tile and colour data that belongs to it.
    /// </summary>
    IModuleArrangementData IKA { get; set; }   // Einzufuegende KA
    IRowData KnitRowReferenceKa { get; set; }
    int PositionFromKa { get; set; }
    int VisualRow { get; set; }
    IKeData KeData { get; set; }
    IColorLut[][] ModulColorLut { get; set; }
    int ColorCount { get; set; }
    IStateDataBase DestState { get; set; }
    IRowData DestKnitRow { get; set; }
    /// <summary>
    /// May not yet be in the pattern at the start, because a matching KE of sufficient length is
    /// sometimes created first.
    /// </summary>
    IRowData OriginalKnitRow { get; set; } // Referenzzeile  -die ist am Start des Einfuegevorgangs ggf. noch nicht im Muster
                                           // vorhanden, da ggf. zuerst eine entsprechend lange passende KE erst im Muster angelegt wird
    int PositionTo { get; set; }
    int Length { get; set; }
    /// <summary>
    /// DeletePositionTo and DeleteLength describe the range that is removed, independently of the
    /// inserted range given by PositionTo and Length.
    /// </summary>
    int DeletePositionTo { get; set; }
    int DeleteLength { get; set; }
    int ModulNr { get; set; }
    /// <summary>
    /// The offsets are ushort, so negative values and values above 65535 cannot be stored here.
    /// </summary>
    ushort XOffset { get; set; }
    ushort XOffsetColorSearchRange { get; set; }
    ushort ModulPosition { get; set; }
    int KnittingSearchRange { get; set; }
    int Count { get; set; }
    int OffsetMultipleInsert { get; set; }
    int TileNumber { get; set; }
    int ExpansionL { get; set; }
    int ExpansionR { get; set; }
    int InsertFromMAMask { get; set; }
    bool[][] PBEnablePosition { get; set; }
    bool IsStartDoubling { get; set; }

  }
}
