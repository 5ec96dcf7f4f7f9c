namespace Phx.Components.Native;

// ReSharper disable InconsistentNaming

public enum RasterSituation
{
   /// <summary>
   /// Names why the raster view could not be shown or sized. The first four report a view property
   /// that is missing.
   /// </summary>
   StatePropertyMissing , ZoomPropertyMissing,     WidthPropertyMissing,      HeightPropertyMissing,
   AutoWidthFailedCausedByInvalidFilter,
                          AutoHeightFailedCausedByInvalidFilter, BitmapMemoryExceededInAutoMode,
   RenderEngineInProgress, RenderEngineActive,
   /// <summary>
   /// The nd area bitmap is drawn; only then do the raster views read its cell size.
   /// </summary>
   BitmapNdAreaOk,
   /// <summary>
   /// The raster image's usual situation; only then do the drawing views rebuild their cursor
   /// echo bitmaps.
   /// </summary>
   CommonState
}

/// <summary>
/// The numeric values are byte codes and must not change, because each kind is identified by its
/// value. Order sets the display position, so it is independent of the value. Implemented(false)
/// marks kinds that are declared but not produced.
/// </summary>
public enum RasterImageControlDataKind : byte
{
   /// <summary>(48)</summary>
   [Order(62), Implemented(false)] KwNarrowingSequence     = 0x30,       // ???:   48
   /// <summary>(1)</summary>
   [Order( 3), Implemented(true )] JacquardNumber          = 0x01,       //  0x01:   1
   /// <summary>(2)</summary>
   [Order( 6), Implemented(true )] Stroke                  = 0x02,       //  0x02:   2
   /// <summary>(3)</summary>
   [Order( 8), Implemented(true )] CarriageDirection       = 0x03,       //  0x03:   3
   /// <summary>(4)</summary>
   [Order( 9), Implemented(true )] KnittingSystem          = 0x04,       //  0x04:   4
   /// <summary>(5)</summary>
   [Order(16), Implemented(true )] TakeDownMain            = 0x05,       //  0x05:   5
   /// <summary>(6)</summary>
   [Order(17), Implemented(true )] TakeDownMainOpen        = 0x06,       //  0x06:   6
   /// <summary>(7)</summary>
   [Order(18), Implemented(true )] TakeDownAuxiliary       = 0x07,       //  0x07:   7
   /// <summary>(8) Fabric Sensor Taster (0) gedrückt oder nicht (1)</summary>
   [Order(22), Implemented(true )] TakeDownFabricSensor    = 0x08,       //  0x08:   8
   /// <summary>(9)</summary>
   [Order(19), Implemented(true )] Comb                    = 0x09,       //  0x09:   9
   /// <summary>(10), monitoring of collection chamber</summary>
   [Order(21), Implemented(true )] CollectionChamberMonitoring = 0x0A,   //  0x0A:  10
   /// <summary>(11)</summary>
   [Order(23), Implemented(true )] CarriageSpeed           = 0x0B,       //  0x0B:  11
   /// <summary>(12)</summary>
   [Order(24), Implemented(true )] MachineSlow             = 0x0C,       //  0x0C:  12
   /// <summary>(13)</summary>
   [Order(25), Implemented(true )] MachineStop             = 0x0D,       //  0x0D:  13
   /// <summary>(14), Sintral im Drucken oder nicht (1)</summary>
   [Order(36), Implemented(true )] SintralPrint            = 0x0E,       //  0x0E:  14
   /// <summary>(15), Sintral indirekt (1) oder direkt (0) stricken</summary>
   [Order(37), Implemented(true )] SintralFunction         = 0x0F,       //  0x0F:  15
   /// <summary>(16), Abkettungsinformation ist im Textil gespeichert</summary>
   [Order(42), Implemented(true )] TransferSurrounding     = 0x10,       //  0x10:  16
   /// <summary>(17)</summary>
   [Order(43), Implemented(true )] TransferMultiSystem     = 0x11,       //  0x11:  17
   /// <summary>(18)</summary>
   [Order(46), Implemented(true )] TransferCastingOffCombine = 0x12,     //  0x12:  18
   /// <summary>(19)</summary>
   [Order(45), Implemented(true )] TransferSeparateKw      = 0x13,       //  0x13:  19
   /// <summary>(20)</summary>
   [Order(48), Implemented(true )] LockRearrangeRow        = 0x14,       //  0x14:  20
   /// <summary>(21)</summary>
   [Order(13), Implemented(true )] PresserFootW            = 0x15,       //  0x15:  21
   /// <summary>(22)</summary>
   [Order(14), Implemented(true )] PresserFootE            = 0x16,       //  0x16:  22
   /// <summary>(23)</summary>
   [Order(13), Implemented(true )] PresserFootS            = 0x17,       //  0x17:  23
   /// <summary>(24)</summary>
   [Order(15), Implemented(true )] PresserFootCorrection   = 0x18,       //  0x18:  24
   /// <summary>(25)</summary>
   [Order(11), Implemented(true )] HoldDownFront           = 0x19,       //  0x19:  25
   /// <summary>(26)</summary>
   [Order(12), Implemented(true )] HoldDownRear            = 0x1A,       //  0x1A:  26
   /// <summary>(27)</summary>
   [Order(26), Implemented(true )] StitchLengthFront       = 0x1B,       //  0x1B:  27
   /// <summary>(28)</summary>
   [Order(27), Implemented(true )] StitchLengthRear        = 0x1C,       //  0x1C:  28
   /// <summary>(29)</summary>
   [Order(28), Implemented(true )] StitchLengthSecondFront = 0x1D,       //  0x1D:  29
   /// <summary>(30)</summary>
   [Order(29), Implemented(true )] StitchLengthSecondRear  = 0x1E,       //  0x1E:  30
   /// <summary>(31)</summary>
   [Order(30), Implemented(true )] ReclaimingFront         = 0x1F,       //  0x1F:  31
   /// <summary>(32)</summary>
   [Order(31), Implemented(true )] ReclaimingRear          = 0x20,       //  0x20:  32
   /// <summary>(33)</summary>
   [Order(55), Implemented(true )] Ydi                     = 0x21,       //  0x21:  33
   /// <summary>(34)</summary>
   [Order(32), Implemented(true )] Cycles                  = 0x22,       //  0x22:  34
   /// <summary>(35), rowRange marks (top and bottom)</summary>
   [Order(38), Implemented(true )] RowRangeMarks           = 0x23,       //  0x23:  35
   /// <summary>(36)</summary>
   [Order(44), Implemented(true )] MA                      = 0x24,       //  0x24:  36
   /// <summary>(37)</summary>
   [Order(40), Implemented(true )] CA                      = 0x25,       //  0x25:  37
   /// <summary>(38)</summary>
   [Order(54), Implemented(true )] RackingCorrection       = 0x26,       //  0x26:  38
   /// <summary>(39)</summary>
   [Order(50), Implemented(true )] RackingRearType         = 0x27,       //  0x27:  39
   /// <summary>(40)</summary>
   [Order(52), Implemented(true )] RackingRearValue        = 0x28,       //  0x28:  40
   /// <summary>(41)</summary>
   [Order(51), Implemented(true )] RackingAdditionalFrontValue  = 0x29,  //  0x29:  41
   /// <summary>(42)</summary>
   [Order(53), Implemented(true )] RackingAdditionalRearValue   = 0x2A,  //  0x2A:  42
   /// <summary>(43), ycs</summary>
   [Order(60), Implemented(true )] Ycs                     = 0x2B,       //  0x2B:  43
   /// <summary>(44)</summary>
   [Order( 7), Implemented(true )] KwLayer                 = 0x2C,       //  0x2C:  44
   /// <summary>(45)</summary>
   [Order(41), Implemented(true )] IntarsiaBinding         = 0x2D,       //  0x2D:  45
   /// <summary>(46)</summary>
   [Order(49), Implemented(true )] KnittingInRacking       = 0x2E,       //  0x2E:  46
   /// <summary>(47)</summary>
   [Order(39), Implemented(true )] KnittingOut             = 0x2F,       //  0x2F:  47
   /// <summary>(49)</summary>
   [Order(65), Implemented(false)] KwStructureTransferSequence  = 0x31,  // ???:   49
   /// <summary>(50), Prozesssteuerung</summary>
   [Order(57), Implemented(true )] Ypi                     = 0x32,       //  0x32:  50
   /// <summary>(51), Prozesssteuerung</summary>
   [Order(55), Implemented(true )] Yci                     = 0x33,       //  0x33:  51
   /// <summary>(52), Prozesssteuerung</summary>
   [Order(58), Implemented(true )] YcPreset                = 0x34,       //  0x34:  52
   /// <summary>(53) Strick/Reihen-Nr. im Sintral-Bereich</summary>
   [Order( 5), Implemented(true )] StrokeNumber            = 0x35,       //  0x35:  53
   /// <summary>(54) Strick/Reihen-Nr. im visual Bereich</summary>
   [Order( 4), Implemented(true )] SintralRowNo              = 0x36,     //  0x36:  54
   /// <summary>(55) Prozesssteuerung; wird nicht erstellt und nicht verwendet</summary>
   [Order(59), Implemented(false)] CheckAreaYcOffset       = 0x37,       // ???:   55
   /// <summary>(56)</summary>
   [Order(10), Implemented(true )] SystemFunction          = 0x38,       //  0x38:  56
   /// <summary>(57), Prozesssteuerung</summary>
   [Order(33), Implemented(true )] LockBorderFixation      = 0x39,       //  0x39:  57
   /// <summary>(58), Prozesssteuerung</summary>
   [Order(61), Implemented(true )] CollectionClamp         = 0x3A,       //  0x3A:  58
   /// <summary>(59) fabric lift, outer-wale element front bed</summary>
   [Order(63), Implemented(true )] WarpCamElementFront     = 0x3B,       //  0x3B:  59
   /// <summary>(60) fabric lift, outer-wale element rear bed</summary>
   [Order(64), Implemented(true )] WarpCamElementRear      = 0x3C,       //  0x3C:  60
   /// <summary>(61) Prozesssteuerung; Y-LiftControlMarker</summary>
   [Order(34), Implemented(true )] Ylc                     = 0x3D,       //  0x3D:  61
   /// <summary>(62) Aufteilung Strickung und Abkettung</summary>
   [Order(47), Implemented(true )] SeparateKnitAndTransfer = 0x3e,       //  0x3e:  62
   /// <summary>(63), Fournisseur</summary>
   [Order(35), Implemented(true )] Fournisseur             = 0x3F,       //  0x3F:  63
   /// <summary>(64)</summary>
   [Order(20), Implemented(true )] NeedleBedDistance       = 0x40,       //  0x40:  64
   /// <summary>(65), YcLiftMarker</summary>
   [Order(56), Implemented(true )] Ycli                    = 0x41,       //  0x41:  65
   /// <summary>(66)</summary>
   [Implemented(false)] ColumnCycles            = 0x42,       // ???:   66
   /// <summary>(67)</summary>
   [Implemented(false)] ColumnKwLayer           = 0x43,       // ???:   67
   /// <summary>(252) RowNumber visual control area</summary>
   [Order( 2), Implemented(true )] RowNumberVisual         = 0xfc,       // 0xfc: 252
   /// <summary>(253)</summary>
   [Order( 1), Implemented(true )] RowId                      = 0xfd,       // 0xfd: 253
   /// <summary>(254) row number</summary>
   [Order( 0), Implemented(true )] RowNumber                  = 0xfe,       // 0xfe: 254
}


/// <summary>
/// Values 0 to 2 are used as indices, so NumBitmapTypes must stay last to give the count of bitmap
/// types.
/// </summary>
public enum YarnThumbnailBitmapType
{
   /// <summary>
   /// enumYarnBmpType.0, Thumbmail-Bitmap des Fadenbilds, wird verwendet in der Fadenbild-Gruppendarstellung unter der Tabelle Strickinfo -> Garnbilder
   /// </summary>
   Preview ,
   /// <summary>
   /// enumYarnBmpType.1, Bitmap fuer die Strickmaschinenanzeige
   /// </summary>
   YarnTextureUi,
   /// <summary>
   /// enumYarnBmpType.2, Bitmap fuer verschiedene Bildanalysefunktionen
   /// </summary>
   ColorAnalysis,

   /// <summary>
   /// Count of the bitmap types above, equal to 3. It is not a bitmap type itself.
   /// </summary>
   NumBitmapTypes
}
