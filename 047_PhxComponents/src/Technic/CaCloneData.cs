using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;

namespace Phx.Components.Technic
{
  internal partial class CaCloneData
  {
        // Another version's repetition range marks, kept as in-memory kinds of the clone's repeat ranges
        // (never written into needle data; NeedleRangeMark is walked and has no such members).
        private const NeedleRangeMark StartRepetitionRow = (NeedleRangeMark)0xF0;
        private const NeedleRangeMark EndRepetitionRow = (NeedleRangeMark)0xF1;
        private const NeedleRangeMark StartRepetition = (NeedleRangeMark)0xF2;
        private const NeedleRangeMark EndRepetition = (NeedleRangeMark)0xF3;
        // Another version's "no range mark" of a row: the start value of the in-memory RangeMarkType array.
        private const FixedDalranixRowRangeMarkKeyValues NoRangeMark = (FixedDalranixRowRangeMarkKeyValues)0;

        /// <summary>
        /// One shape area: the columns between an active and an inactive shape mark on the repeat
        /// row, plus the fabric-piece numbers of the closing mark. CompleteMissingData creates
        /// these per layer. CompleteRowNumbers clears RowNumberUsed and LayerUsed for every CA row
        /// and refills them, and CalculateAlternativeRowNumber reads the values that neighbouring
        /// areas received in the same row.
        /// </summary>
        public class CaShapeArea
        {
            #region Felder

            // Position in CA, gehört zum Strickteil
            public PhxSpan<int> ColumnSpanInCa;
            /// <summary>
            /// Both numbers are copied from the segment of the closing mark. CompleteRowNumbers and
            /// CalculateAlternativeRowNumber treat a segment or area as belonging to the same
            /// fabric piece only when both numbers agree.
            /// </summary>
            public byte CaFormPieceNumber;
            public byte CaMultiPieceNumber;

            // Formspaltenindex innerhalb eines Strickteils von 0 bis ca. 4
            public int CaShapePartIndexInFormPiece;

            // letzer verwendeter Rapport in der Spalte (kann ein bisschen irreführend sein)
            public Dictionary<int, int> LastCaRowIndexOfNumber;

            // in welchem Layer wurde (implizit) verweredet
            public ExpandCaData.LayerInfo LayerUsed; 

            // welche Rennummer stand in der Row
            public int RowNumberUsed;

            #endregion

            /// <summary>
            /// Only the dictionary is created here. The span, the two numbers and the area index
            /// come from the object initializer in CompleteMissingData, and RowNumberUsed and
            /// LayerUsed keep their defaults until CompleteRowNumbers sets them for a row.
            /// </summary>
            public CaShapeArea()
            {
                // Maps a row number to the last CA row index at which this area received that
                // number, so a later row with the same number overwrites the entry. Numbers 3, 3
                // and 5 in rows 10, 11 and 12 leave 3→11 and 5→12.
                LastCaRowIndexOfNumber = new Dictionary<int, int>();
            }
        }

        /// <summary>
        /// A run of consecutive CA rows, from FirstEditRowIndex on, in which the last column keeps
        /// the same symbol and the same front color. CalcVerticalRapportData appends runs to the
        /// outside or the inside list. CreateRepetitionColumnCloneData repeats the rows of an
        /// inside run CaRepetitionCnt times.
        /// </summary>
        public class VerticalRapport
        {
            #region Felder

            // Zeilenindex, die erste Zeile des Strickvorgangs
            public int CaFirstKnitRowIndex;

            // Zeilenindex, die letzte Strick-Zeile des Strickvorgangs
            public int CaLastKnitRowIndex;

            // Rapportfaktor, int.MinValue = unbekannt
            public int CaRepetitionCnt;

            // sind das die fixen Faktoren? 
            public bool IsFixRepetition;

            /// <summary>
            /// Holds one entry per color-segment reference column that produced a number inside the
            /// run. CalcVerticalRapportData looks entries up by ReferenceColumn and creates an
            /// entry on first use.
            /// </summary>
            public List<VerticalRapportData> CaVerticalRapportData;

            #endregion

            public VerticalRapport()
            {
                // -1 stands for no row yet; CalcVerticalRapportData sets both indices to the run's
                // first row through its object initializer when it creates the run, and then moves
                // only the last index.
                CaFirstKnitRowIndex = -1;
                CaLastKnitRowIndex = -1;
                // int.MinValue marks a run without a fixed factor; only a conditional data symbol
                // in the last column of the row sets a real count, together with IsFixRepetition.
                CaRepetitionCnt = int.MinValue;
                IsFixRepetition = false;
                
                CaVerticalRapportData = new List<VerticalRapportData>();
            }

            /// <summary>
            /// Row numbers collected for one reference column inside a run, kept separately for the
            /// front layer (L0) and the rear layer (L1), together with the lowest and highest
            /// number and the span between them.
            /// </summary>
            public class VerticalRapportData
            {
                // irgendwie müssen die Zahlen der Wiederholungen und die jeweiligen Ziffern der Wiederholungen korreliert sein, 
                // beispielsweise durch eine Liste mit Klassenobjekten, die sowohl [Ziffer], als auch ReferenzColumn als Field haben
                public int ReferenceColumn;
                public int CaMinNumberL0;
                public int CaMaxNumberL0;
                public int CaMinNumberL1;
                public int CaMaxNumberL1;
                /// <summary>
                /// IncreaseL0 is CaMaxNumberL0 - CaMinNumberL0 + layerStep, where layerStep is 2
                /// for KW and 1 otherwise. For numbers 3, 5 and 7 in a KW CA this gives 7 - 3 + 2 =
                /// 6; IncreaseL1 follows the same rule for the rear numbers.
                /// </summary>
                public int IncreaseL0;
                public int IncreaseL1;

                /// <summary>
                /// Distinct numbers in order of first appearance. A number seen again neither
                /// enters the list a second time nor changes min, max or increase.
                /// </summary>
                public List<int> NumbersL0;
                public List<int> NumbersL1;

                public VerticalRapportData()
                {
                    // Min starts at int.MaxValue and max at int.MinValue, so the first number
                    // added replaces both through Math.Min and Math.Max. The increases stay 0
                    // until a number has been seen on that layer.
                    CaMinNumberL0 = int.MaxValue;
                    CaMaxNumberL0 = int.MinValue;
                    CaMinNumberL1 = int.MaxValue;
                    CaMaxNumberL1 = int.MinValue;
                    IncreaseL0 =0;
                    IncreaseL1 =0;

                    NumbersL0 = new List<int>();
                    NumbersL1 = new List<int>();
                    // int.MinValue until the object initializer in CalcVerticalRapportData
                    // supplies the reference column.
                    ReferenceColumn = int.MinValue;
                }
            }

        }

        /// <summary>
        /// One distinct placeholder color found on the search row inside one shape area.
        /// GetPlaceHolderColorsInCa fills the list so that each combination of form piece, multi
        /// piece, both shape-area indices and color key appears once.
        /// </summary>
        public class CaPlaceHolderColor
        {
            public Key16 PlaceHolderColor;
            /// <summary>
            /// Zero-based order of first appearance among the placeholder colors of the same shape
            /// area. The counter starts again at 0 whenever the visited color segment belongs to
            /// another area.
            /// </summary>
            public int PositionInCaShapeArea;
            public byte FormPieceNumber;
            public byte MultiPieceNumber;
            public int ShapeAreaIndexL0;
            public int ShapeAreaIndexL1;
        }

        /// <summary>
        /// Per vertical loop id, the row layout that CreateBindOffCloneData needs to insert extra
        /// repetitions: where the insertion happens, how many rows one repetition covers and how
        /// many repetitions are added.
        /// </summary>
        private class VerticalRepeatRange
        {
            /// <summary>
            /// Start row of the earliest EndRepetition range of the loop. From this source row on,
            /// the main destination cursor jumps over the inserted rows.
            /// </summary>
            public int LowerEndRangeRowIndex;
            /// <summary>
            /// Height of the earliest EndRepetitionRow range of the loop, which is the number of
            /// destination rows added for each extra repetition. A StartRepetition range of an
            /// ordered segment with a different height makes the clone build throw.
            /// </summary>
            public int PossibleChangeRowCnt;
            /// <summary>
            /// Largest change count over all bind-off orders of the loop. It stays int.MinValue
            /// until an order sets it, and values of zero or below add no rows.
            /// </summary>
            public int CntChangeRepeatRanges;
        }

        /// <summary>
        /// One copy instruction for FillCloneWithData: take SrcSpan.Count columns from row
        /// SrcRowIndex of the source clone and write them from DestNeedlePos on in the destination
        /// row whose list holds this entry. A row list may hold several entries, and they are
        /// applied in list order, so later entries overwrite earlier ones where destination columns
        /// overlap.
        /// </summary>
        internal class CopySpanData
        {
            /// <summary>
            /// Start and count are in source columns. The count is also the width written at the
            /// destination, so a span never stretches or shrinks columns.
            /// </summary>
            public PhxSpan<int> SrcSpan;
            public int SrcRowIndex;
            public int DestNeedlePos;
            /// <summary>
            /// When set, FillCloneWithData writes this symbol into the first destination column
            /// after copying. SymbolId.Undefined also clears that column's front and rear colors.
            /// </summary>
            public SymbolId? ChangeSymbol;
            /// <summary>
            /// Each Create method drops every row list in which no entry has HasData set before
            /// returning, so such rows never reach the clone.
            /// </summary>
            public bool HasData;
            /// <summary>
            /// When true, the entry copies nothing. FillCloneWithData sets its destination span to
            /// inactive front and rear actions and SymbolId.Undefined, so later entries of the same
            /// row paint over a cleared area.
            /// </summary>
            public bool DoInitNeedleData;
            /// <summary>
            /// Only read for entries with DoInitNeedleData. FillCloneWithData applies it only when
            /// the destination control row carries a VlMax or VrMax racking instruction.
            /// </summary>
            public sbyte? RackingAmount;
            public bool DoSuppressKnitIn;
            /// <summary>
            /// Maps a source color key to its replacement. FillCloneWithData replaces the front and
            /// rear colors of the copied span that occur as keys; null means no replacement.
            /// </summary>
            public Dictionary<Key16, Key16> ChangeColors;

            public CopySpanData()
            {
                SrcSpan = PhxSpan<int>.Empty;
                SrcRowIndex = -1;
                DestNeedlePos = -1;
                ChangeSymbol = null;
                HasData = false;
                DoInitNeedleData = false;
                RackingAmount = null;
                DoSuppressKnitIn = false;
                ChangeColors = null;
            }
        }

        /// <summary>
        /// Dictionary key for alternativeNumbers: a CA position (X is the column, Y the row)
        /// together with the layer the number belongs to. Front and rear substitutes for the same
        /// cell are therefore kept apart.
        /// </summary>
        private struct PosInCa
        {
            public Position<int> Pos;
            public ExpandCaData.LayerInfo Layer;
        }

        #region Attribute

      /// <summary>
      /// Indices into a row's ControlDataBaseRws: the knitting-system entry, the front and rear
      /// stitch-length entries and the rear racking entry. Each is cast to its interface where it
      /// is used.
      /// </summary>
      private const int KnittingSystemIndex = 4;
      private const int StitchLengthFrontIndex = 27;
      private const int StitchLengthRearIndex = 28;
      private const int RackingRearIndex = 40;
      /// <summary>
      /// Subtracted from the numeric value of a symbol in the conditional data item range to get
      /// its value, so a symbol whose value is 2703 yields 3. EvaluateSegments, CompleteRowNumbers
      /// and CalcVerticalRapportData all decode conditional symbols this way.
      /// </summary>
      private const ushort ConditionalDataItemOffset = 2700;

      /// <summary>
      /// Segments of the repeat row in the order the segmenter returns them. EvaluateSegments
      /// replaces the list on every CompleteMissingData call, and all later steps walk it in that
      /// order.
      /// </summary>
      public List<CaSegment> Segments;
      /// <summary>
      /// The second constructor assigns the source clone's array instance, so a clone and the clone
      /// it was built from share one array.
      /// </summary>
      public NeedleDataKind[] NeedleDataKinds;
      /// <summary>
      /// Symbols that IsDataInArea counts as transfer data. A clone and its source share this list
      /// in the same way as NeedleDataKinds.
      /// </summary>
      public List<SymbolId> SymbolIdsForTransfer;
      /// <summary>
      /// Substitute row numbers per position and layer. CreateAlternativeRowNumber adds an entry
      /// only for a positive value and never replaces an existing one. GetNr returns the stored
      /// value when the symbol at that position decodes to 0. Each instance starts with an empty
      /// dictionary, so substitutes are not carried into clones.
      /// </summary>
      private readonly Dictionary<PosInCa, int> alternativeNumbers = new Dictionary<PosInCa, int>();

      /// <summary>
      /// True only for instances from the first constructor. In that case EvaluateSegments leaves
      /// the search-row symbol at active left marks untouched and EvaluateFastBindOff returns at
      /// once.
      /// </summary>
      public bool IsFirstClone { get; }

      public Key16 CaKey { get; set; }

      public IColorArrangementData CaData { get; set; }

    public int CaIndexInternal { get; }

    public string CaName { get; set; }

      public IMachineData MachineData { get; set; }

      /// <summary>
      /// The second constructor takes these row indices over from the source clone unchanged.
      /// </summary>
      public int RepeatRowIndex { get; private set; }

      public int SearchRowIndex { get; private set; }

      /// <summary>
      /// A value of -1 makes EvaluateSegments skip every read of this row, so conditional data
      /// counts stay 0.
      /// </summary>
      public int ConditionalDataRowIndex { get; private set; }

      /// <summary>
      /// Row numbering, rapports, knit-row flags and racking evaluation start at this row; earlier
      /// rows are only copied.
      /// </summary>
      public int FirstEditRowIndex { get; private set; }

      /// <summary>
      /// Indexed by fabric-piece slot in the order the pieces are closed; each entry lists the
      /// shape areas of that piece for the front layer (L0) or the rear layer (L1). Both arrays
      /// have one slot per ActiveLeftShapeMark on the repeat row.
      /// </summary>
      public List<CaShapeArea>[] CaShapeAreasByFabricPieceL0 { get; private set; }
      public List<CaShapeArea>[] CaShapeAreasByFabricPieceL1 { get; private set; }

      /// <summary>
      /// Number of shape areas created per layer in CompleteMissingData, not the number of fabric
      /// pieces; the count is held in a byte.
      /// </summary>
      public byte ShapePartCntL0 { get; private set; }
      public byte ShapePartCntL1 { get; private set; }

      /// <summary>
      /// Highest row number seen so far. CompleteRowNumbers only raises it, and the second
      /// constructor starts from the source clone's value.
      /// </summary>
      public int MaxRefRowNumber { get; set; }
      
      public bool HasBindOff { get; private set; }

      /// <summary>
      /// Taken over from the source clone. CompleteRowNumbers clears it when
      /// ChangeIncrementalToRealRealNumbers is set, and EvaluateFastBindOff returns at once while
      /// it is true.
      /// </summary>
      public bool HasIncrementalNumbers { get; private set; }
      /// <summary>
      /// Set by EvaluateSegments when an inactive shape mark follows an active one with only other
      /// shape marks between them.
      /// </summary>
      public bool HasShapeAreasWithoutColorSegments { get; private set; }
      

      /// <summary>
      /// True only when the second constructor receives useRealNumbers. CompleteRowNumbers then
      /// writes absolute row-number symbols over the relative ones in the reference columns.
      /// </summary>
      public  bool ChangeIncrementalToRealRealNumbers { get; }

      public bool IsWarpSupported { get; }
      
      /// <summary>
      /// Layer of the pattern's first row. It decides whether the first layer change in a column
      /// counts 1 or 2 in CompleteRowNumbers and CalcVerticalRapportData.
      /// </summary>
      public KwLayer FirstRowLayerInPattern { get; }

      /// <summary>
      /// Indexed by CA row, like CachesOfControlData, RangeMarkType and the bool caches.
      /// EvaluateFastBindOff shortens all of them together when it removes rows.
      /// </summary>
      public CacheNeedleData[] CachesOfNeedleData { get; private set; }

      public CacheControlData[] CachesOfControlData { get; private set; }

      /// <summary>
      /// Range mark per row. FillCloneWithData copies it from each destination row's source row,
      /// and EvaluateFastBindOff clears the runs it handles or removes their rows.
      /// </summary>
      public FixedDalranixRowRangeMarkKeyValues[] RangeMarkType { get; private set; }

      /// <summary>
      /// Set by EvaluateIfKnitDataInRows: a row counts as a knit row when one of its color segments
      /// holds knit data and no transfer data.
      /// </summary>
      public bool[] CacheIfKnitRow { get; private set; }
      /// <summary>
      /// True where the row's knitting-system control entry is present and set to ZickZackFeeder.
      /// </summary>
      public bool[] CacheIfS0Row { get; private set; }
      /// <summary>
      /// Set by FillCloneWithData for rows that receive a racking amount. EvaluateFastBindOff moves
      /// the flag from a row without knit data to the next knit row.
      /// </summary>
      public bool[] CacheDoSuppressKnitIn { get; private set; }
      

      /// <summary>
      /// Largest racking in needles. The first constructor derives it from the needle bed's rear
      /// racking limit and the gauge, and clones take it over.
      /// </summary>
      public ushort MaxNeedleRacking { get; }

      public ITableRefJacquard TableRefJac { get; }

      public bool IsKw { get; }

      /// <summary>
      /// True when the CA metadata's ValidOfVersion is positive.
      /// </summary>
      public bool IsValid { get; }

      public bool IsShapeColumnsChecked { get; set; }

      #endregion Attribute

      #region Eigenschaften

      /// <summary>
      /// Runs whose last-column symbol is Inactive, built by CalcVerticalRapportData.
      /// </summary>
      public  List<VerticalRapport> VerticalRapportsOutside { get; set; }

      /// <summary>
      /// Runs with any other last-column symbol. CreateRepetitionColumnCloneData repeats the rows
      /// of these runs.
      /// </summary>
      public  List<VerticalRapport> VerticalRapportsInside { get; set; }

      /// <summary>
      /// Rebuilt on each CompleteMissingData call by GetPlaceHolderColorsInCa.
      /// </summary>
      public  List<CaPlaceHolderColor> PlaceHolderColors { get; set; }

      #endregion

    #region Methoden
    
      /// <summary>
      /// Wraps a CA without cloning its rows: the caches are filled from the CA and the derived
      /// data is computed once. Throws when the machine's gauge id has no definition.
      /// </summary>
      public CaCloneData(Key16 caKey, IColorArrangementData originalCa, IMachineData machineData, ITableRefJacquard tableRefJac, bool isKw, int caIndexInternal, KwLayer firstRowLayer = KwLayer.L0)
      {
          IsFirstClone = true;

          CaKey = caKey;
          CaData = originalCa;
          CaIndexInternal = caIndexInternal;
          FirstRowLayerInPattern = firstRowLayer;

          CaName = originalCa.MetaData.Name;
          MachineData = machineData;

          // Spalten pro Zoll
          // 2 da zwei Betten vorhanden
          // entsprechend die Hälfte rechnen
          GaugeElement gauge = GaugeDefinition.Find(machineData.Attrib.Gauges.GaugeId);
          if (gauge == null)
          {
              throw new Exception("Invalid gauge id found!");
          }
          // Rear racking limit times needles per inch, halved and truncated to ushort. A limit of
          // 2 with 14 needles per inch gives 2 * 14 / 2.0 = 14.
          MaxNeedleRacking =  (ushort)(machineData.Attrib.NeedleBed.MaxRackRear * gauge.NeedlesPerInch / 2.0);

          TableRefJac = tableRefJac; 
          IsKw = isKw;
          // A directly wrapped CA keeps its relative row-number symbols; only clones can be
          // switched to absolute ones.
          ChangeIncrementalToRealRealNumbers = false;
          IsWarpSupported = originalCa.IsWarpSupported;
          IsValid = originalCa.MetaData.ValidOfVersion > 0;
          IsShapeColumnsChecked = false;

          // CompleteMissingData reads CachesOfNeedleData, CachesOfControlData and the special row
          // indices, which nothing earlier in this constructor sets, so this call has to come
          // first.
          FillDataCachesAndMembers();
          // A placeholder list; EvaluateSegments replaces it with the segments of the repeat row.
          Segments = new List<CaSegment>();
          CompleteMissingData();
      }

      /// <summary>
      /// Builds a clone whose rows and columns come from srcClone through copyOrders, with
      /// needleCnt as the destination width. The source row and column indices in copyOrders refer
      /// to srcClone. copyOrders must hold at least one row, because FillCloneWithData leaves the
      /// caches unset for an empty list and CompleteMissingData then reads them.
      /// </summary>
      public CaCloneData(CaCloneData srcClone, int caIndexInternal, bool useRealNumbers, int needleCnt, List<List<CopySpanData>> copyOrders)
      {
          IsFirstClone = false;
          CaIndexInternal = caIndexInternal;
          ChangeIncrementalToRealRealNumbers = useRealNumbers;

          CaKey = srcClone.CaKey;
          CaName = srcClone.CaName;
          CaData = srcClone.CaData;
          MachineData = srcClone.MachineData;
          MaxNeedleRacking = srcClone.MaxNeedleRacking;
          TableRefJac = srcClone.TableRefJac;
          IsKw = srcClone.IsKw;
          IsWarpSupported = srcClone.IsWarpSupported;
          IsValid = srcClone.IsValid;
          // Shape columns have to be checked again for each clone, because its shape areas are
          // recomputed.
          IsShapeColumnsChecked = false;

          // The special row indices are taken over unchanged, so they point at the destination
          // rows with the same index. RepeatRowIndex must be set before FillCloneWithData, which
          // compares it with source row indices to find the repeat row.
          RepeatRowIndex = srcClone.RepeatRowIndex;
          SearchRowIndex = srcClone.SearchRowIndex;
          ConditionalDataRowIndex = srcClone.ConditionalDataRowIndex;
          FirstEditRowIndex = srcClone.FirstEditRowIndex;
          MaxRefRowNumber = srcClone.MaxRefRowNumber;
          HasBindOff = srcClone.HasBindOff;
          HasIncrementalNumbers = srcClone.HasIncrementalNumbers;
          // Reset so that EvaluateSegments decides it again for the clone's own segments.
          HasShapeAreasWithoutColorSegments = false;

          // Needle data kinds, transfer symbols and the first row layer are shared with the source
          // rather than recomputed.
          NeedleDataKinds = srcClone.NeedleDataKinds;
          SymbolIdsForTransfer = srcClone.SymbolIdsForTransfer;
          FirstRowLayerInPattern = srcClone.FirstRowLayerInPattern;
          
          // Creates every row cache of this clone. CompleteMissingData then derives segments,
          // shape areas, row numbers and the rest from the copied data.
          FillCloneWithData(srcClone, needleCnt, copyOrders);
          CompleteMissingData();
      }
	  

      private void CompleteMissingData()
      {
          // Segments must exist before anything else here: the shape-area pass below, the bind-off
          // ranges, the knit-row flags, the row numbers, the rapports and the placeholder colors
          // all walk them.
          EvaluateSegments();
          // Only the shape-mark segments matter for shape areas, and they are visited in segment
          // order.
          List<CaSegment> knitAreaBorders = Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.KnitAreaBorderSegment).ToList();
          // One fabric piece per ActiveLeftShapeMark on the repeat row. Two left marks give both
          // arrays a length of 2, and each slot receives a list when the first area of that piece
          // is closed.
          int shpCnt = knitAreaBorders.Count(knitAreaBorder => CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.ActiveLeftShapeMark);
          CaShapeAreasByFabricPieceL0 = new List<CaShapeArea>[shpCnt];
          CaShapeAreasByFabricPieceL1 = new List<CaShapeArea>[shpCnt];

          // shapePartInFabricPieceL0 is the area index within the current fabric piece and is used
          // for both layers; shapePartIntern is the fabric-piece slot; searchChangeColumn and
          // posWarpChange hold the column where the current L0 and L1 area began, -1 until the
          // first active mark.
          int shapePartInFabricPieceL0 = 0;
          int shapePartIntern = 0;
          int searchChangeColumn = -1;
          int posWarpChange = -1;
          byte shapeAreaCntL0 = 0;
          byte shapeAreaCntL1 = 0;

          foreach (CaSegment knitAreaBorder in knitAreaBorders)
          {
              // An active mark opens an area; any other shape mark, handled in the else branch,
              // closes one.
              if (   CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.ActiveLeftShapeMark 
                  || CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.ActiveRightShapeMark)
              {

                  // The search-row symbol at the mark tells which layer starts here: L0 opens only
                  // a front area, L1 only a rear area, and any other symbol opens both.
                  if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.L0)
                  {
                      searchChangeColumn = knitAreaBorder.CaSegmentColumns.Start;
                  }
                  else if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.L1)
                  {
                      posWarpChange = knitAreaBorder.CaSegmentColumns.Start;
                  }
                  else
                  {
                      searchChangeColumn = knitAreaBorder.CaSegmentColumns.Start;
                      posWarpChange = knitAreaBorder.CaSegmentColumns.Start;
                  }

                  // A left mark starts a new fabric piece, so the area index returns to 0; an
                  // active right mark starts the next area of the same piece.
                  if (CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] == SymbolId.ActiveLeftShapeMark)
                  {
                      shapePartInFabricPieceL0 = 0;
                  }
                  else
                  {
                      shapePartInFabricPieceL0++;
                  }
              }
              else
              {
                  // Shape Area checken
                  CaShapeArea newCaShapeAreaL0 = null;
                  CaShapeArea newCaShapeAreaL1 = null;
                  // A front area is closed unless the mark belongs to L1 alone. Its span runs from
                  // the opening column through the closing mark inclusive: opening at 10 and
                  // closing at 25 gives Start 10 and Count 16.
                  if (searchChangeColumn >= 0 && CachesOfNeedleData[SearchRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] !=SymbolId.L1)
                  {
                      newCaShapeAreaL0 = new CaShapeArea
                                             {
                                                 CaFormPieceNumber = knitAreaBorder.CaFormPieceNumber,
                                                 CaMultiPieceNumber = knitAreaBorder.CaMultiPieceNumber,
                                                 CaShapePartIndexInFormPiece = shapePartInFabricPieceL0,
                                                 ColumnSpanInCa = new PhxSpan<int>
                                                                      {
                                                           Start = searchChangeColumn,
                                                           Count = knitAreaBorder.CaSegmentColumns.Start - searchChangeColumn + 1
                                                       }
                                             };
                  }
                  // The rear area is closed the same way unless the mark belongs to L0 alone.
                  if (posWarpChange >= 0 && CachesOfNeedleData[SearchRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] != SymbolId.L0)
                  {
                      newCaShapeAreaL1 = new CaShapeArea
                      {
                          CaFormPieceNumber = knitAreaBorder.CaFormPieceNumber,
                          CaMultiPieceNumber = knitAreaBorder.CaMultiPieceNumber,
                          CaShapePartIndexInFormPiece = shapePartInFabricPieceL0,
                          ColumnSpanInCa = new PhxSpan<int>
                          {
                              Start = posWarpChange,
                              Count = knitAreaBorder.CaSegmentColumns.Start - posWarpChange + 1
                          }
                      };
                  }

                  // Closing more pieces than there are ActiveLeftShapeMarks on the repeat row
                  // would run past both arrays; this is reported as an exception before any index
                  // error can occur.
                  if (   CaShapeAreasByFabricPieceL0.Length <= shapePartIntern 
                      || CaShapeAreasByFabricPieceL1.Length <= shapePartIntern)
                  {
                      throw new Exception("Fehler in einem Ca: Vermutlich fehlen Strickteil-Markierungen in den Formspalten!");
                  }

                  // A slot's list is created when the piece's first area closes, so a slot whose
                  // piece closes no area stays null.
                  if (CaShapeAreasByFabricPieceL0[shapePartIntern] == null)
                  {
                      CaShapeAreasByFabricPieceL0[shapePartIntern] = new List<CaShapeArea>();
                  }

                  if (CaShapeAreasByFabricPieceL1[shapePartIntern] == null)
                  {
                      CaShapeAreasByFabricPieceL1[shapePartIntern] = new List<CaShapeArea>();
                  }

                  if (newCaShapeAreaL0 != null)
                  {
                      CaShapeAreasByFabricPieceL0[shapePartIntern].Add(newCaShapeAreaL0);
                      shapeAreaCntL0++;
                  }
                  if (newCaShapeAreaL1 != null)
                  {
                      CaShapeAreasByFabricPieceL1[shapePartIntern].Add(newCaShapeAreaL1);
                      shapeAreaCntL1++;
                  }

                  // Only an InactiveLeftShapeMark moves on to the next fabric-piece slot; areas
                  // closed by an InactiveRightShapeMark stay in the current slot. Marks at 5
                  // (active left), 20 (inactive right), 21 (active right) and 40 (inactive left)
                  // put two areas into slot 0, then move to slot 1.
                  if (CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[knitAreaBorder.CaSegmentColumns.Start] != SymbolId.InactiveRightShapeMark)
                  {
                      shapePartIntern++;
                  }
              }
          }

          // These count created areas, not pieces. In the example above, with marks whose
          // search-row symbol is neither L0 nor L1, each layer ends with 2.
          ShapePartCntL0 = shapeAreaCntL0;
          ShapePartCntL1 = shapeAreaCntL1;
          // The order matters. EvaluateFastBindOff reads CacheIfKnitRow from
          // EvaluateIfKnitDataInRows and may remove rows, which has to happen before
          // CompleteRowNumbers walks the rows. CalcVerticalRapportData reads the symbols that
          // CompleteRowNumbers may have rewritten and the substitutes it stored. Placeholder
          // colors need only the segments.
          EvaluateBindOffRanges();
          EvaluateIfKnitDataInRows();
          EvaluateFastBindOff();
          CompleteRowNumbers();
          CalcVerticalRapportData();
          GetPlaceHolderColorsInCa();
      }
      
      /// <summary>
      /// Splits the repeat row into segments through the ICASegments service, wraps each as a
      /// CaSegment, then walks them once in order. Shape marks advance the form-piece, multi-piece
      /// and shape-area counters, and every pattern-border or color segment is stamped with the
      /// current counters. Color segments also get their reference and color columns, their search
      /// colors and their column ranges grouped by repeat symbol.
      /// </summary>
      private void EvaluateSegments()
      {
          Segments = new List<CaSegment>();
          // The segmenter comes from DependencyInjectionFactory and only sees the repeat row's
          // symbols; its segments are taken in the order it returns them.
          var caSegments = DependencyInjectionFactory.GetInstance<Phx.Components.Business.ICASegments>();
          caSegments.EvaluateSegmentsByRepeatRowData(CachesOfNeedleData[RepeatRowIndex].SymbolIdCache);
          foreach (ICASegment caSegment in caSegments.Segments)
          {
              var segment = new CaSegment(caSegment);
              Segments.Add(segment);
          }

          // Piece numbers start at 1 and index counters at -1, so the first ActiveLeftShapeMark
          // yields index 0 for the global shape-area counters.
          byte formPieceNumber = 1;
          byte multiPieceNumber = 1;
          int shapePartIndexL0 = -1;
          int shapePartIndexL1 = -1;
          int shapePartIntern = -1;
          int shapePartInternL1 = -1;
          // isOutsideForm tells pattern-border and color segments whether the last shape mark
          // before them was inactive (outside) or active; the initial true covers segments in
          // front of the first mark.
          bool isOutsideForm = true;
          // Set at an active mark and cleared by any segment that is not a shape mark. Reaching an
          // inactive mark while it is still set means the area held no pattern-border or color
          // segment.
          bool isShapeAreaWithoutColorSegment = false;

          CaSegment prevSegment = null;

          // ConditionalDataRowIndex -1 means there is no conditional data row to read.
          bool hasConditonalData = ConditionalDataRowIndex != -1;
          foreach (var segment in Segments)
          {
              switch (segment.CaSegmentKind)
              {
                  case CaSegmentKind.KnitAreaBorderSegment:
                      switch (CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start])
                      {
                          // A left active mark starts a fabric piece. For KW the form-piece number
                          // is the search-row symbol's value minus 4200, so a value of 4202 gives
                          // 2. For a clone that is not KW, the search-row symbol at the mark is
                          // overwritten with SearchSymbolForL0.
                          case SymbolId.ActiveLeftShapeMark:
                              isOutsideForm = false;
                              isShapeAreaWithoutColorSegment = true;
                              segment.CaReferenceColumn = -1;
                              if (this.IsKw)
                              {
                                  formPieceNumber = (byte)((ushort)CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] - 4200);
                              }
                              else
                              {
                                  if (this.IsFirstClone == false)
                                  {
                                      CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] = SymbolId.SearchSymbolForL0;
                                  }
                              }
                              segment.CaFormPieceNumber = formPieceNumber;
                              segment.CaMultiPieceNumber = multiPieceNumber;
                              // Per-piece area indices restart at 0 while the global indices keep
                              // counting across pieces.
                              segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0 = 0;
                              segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1 = 0;
                              segment.CaShapeAreaIndexL0 = shapePartIntern = shapePartIntern + 1;
                              segment.CaShapeAreaIndexL1 = shapePartInternL1 = shapePartInternL1 + 1;
                              // The segment in front of a left mark is the last one of the
                              // preceding fabric piece.
                              if (prevSegment != null)
                              {
                                  prevSegment.IsCaSegmentEndOfFabricPiece = true;
                              }

                              break;

                          // A right active mark starts the next area of the same piece only on the
                          // layer named by the search-row symbol: L0 advances the front indices,
                          // L1 the rear ones, any other symbol both.
                          case SymbolId.ActiveRightShapeMark:
                              isOutsideForm = false;
                              isShapeAreaWithoutColorSegment = true;
                              segment.CaReferenceColumn = -1;
                              segment.CaFormPieceNumber = formPieceNumber;
                              segment.CaMultiPieceNumber = multiPieceNumber;
                              if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.L0)
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0 = shapePartIndexL0 + 1;
                                  segment.CaShapeAreaIndexL0 = shapePartIntern = shapePartIntern + 1;
                              }
                              else if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.L1)
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1 = shapePartIndexL1 + 1;
                                  segment.CaShapeAreaIndexL1 = shapePartInternL1 = shapePartInternL1 + 1;
                              }
                              else
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0 = shapePartIndexL0 + 1;
                                  segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1 = shapePartIndexL1 + 1;
                                  segment.CaShapeAreaIndexL0 = shapePartIntern = shapePartIntern + 1;
                                  segment.CaShapeAreaIndexL1 = shapePartInternL1 = shapePartInternL1 + 1;
                              }

                              break;

                          // An inactive left mark closes a fabric piece. Outside KW the
                          // multi-piece number rises after the mark itself has been stamped, so
                          // the mark keeps the old number and the next piece gets the new one. For
                          // KW the multi-piece number stays 1 and pieces differ by form-piece
                          // number.
                          case SymbolId.InactiveLeftShapeMark:
                              isOutsideForm = true;
                              if (isShapeAreaWithoutColorSegment)
                              {
                                  HasShapeAreasWithoutColorSegments = true;
                                  isShapeAreaWithoutColorSegment = false;
                              }
                              segment.CaReferenceColumn = -1;
                              segment.CaFormPieceNumber = formPieceNumber;
                              segment.CaMultiPieceNumber = multiPieceNumber;
                              if (IsKw == false)
                              {

                                  multiPieceNumber++;
                              }
                              // The mark keeps the indices of the area it closes.
                              segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0;
                              segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1;
                              segment.CaShapeAreaIndexL0 = shapePartIntern;
                              segment.CaShapeAreaIndexL1 = shapePartInternL1;
                              break;

                          // An inactive right mark closes an area but not the piece. It takes the
                          // indices of the layer named by the search-row symbol, or of both
                          // layers, and does not set the other layer's indices here.
                          case SymbolId.InactiveRightShapeMark:
                              isOutsideForm = true;
                              if (isShapeAreaWithoutColorSegment)
                              {
                                  HasShapeAreasWithoutColorSegments = true;
                                  isShapeAreaWithoutColorSegment = false;
                              }
                              segment.CaReferenceColumn = -1;
                              segment.CaFormPieceNumber = formPieceNumber;
                              segment.CaMultiPieceNumber = multiPieceNumber;

                              if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.L0)
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0;
                                  segment.CaShapeAreaIndexL0 = shapePartIntern;
                              }
                              else if (CachesOfNeedleData[SearchRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.L1)
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1;
                                  segment.CaShapeAreaIndexL1 = shapePartInternL1;
                              }
                              else
                              {
                                  segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0;
                                  segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1;
                                  segment.CaShapeAreaIndexL0 = shapePartIntern;
                                  segment.CaShapeAreaIndexL1 = shapePartInternL1;
                              }

                              break;
                      }

                      break;

                  // A pattern-border segment becomes a single column range over all its columns,
                  // filed left or right by the repeat-row symbol at its first column.
                  case CaSegmentKind.PatternBorderSegment:

                      isShapeAreaWithoutColorSegment = false;
                      segment.IsOutsideForm = isOutsideForm;
                      segment.CaReferenceColumn = -1;
                      segment.CaFormPieceNumber = formPieceNumber;
                      segment.CaMultiPieceNumber = multiPieceNumber;
                      segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0;
                      segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1;
                      segment.CaShapeAreaIndexL0 = shapePartIntern;
                      segment.CaShapeAreaIndexL1 = shapePartInternL1;
                      // Pattern borders have no reference column and no search color; the whole
                      // span forms one range.
                      var cr = new CaSegment.ColorColumnRange()
                               {
                                   CaColumnStart = segment.CaSegmentColumns.Start,
                                   CaColumnCnt = segment.CaSegmentColumns.Count,
                                   CaRepetitionSymbol = CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start],
                                   HasConditionalData = false,
                                   SingleSearchColor = (Key16)0
                               };

                      // ConditionalDataCnt counts the distinct conditional values in the span,
                      // with each plain column counted as value 0, but only once at least one
                      // column holds a value. Symbols with values 2703 and 2703 and one plain
                      // column give {3, 0}, so a count of 2.
                      if (hasConditonalData)
                      {
                          var borderCondSymbols = new HashSet<ushort>();
                          for (int i = segment.CaSegmentColumns.Start;
                               i < segment.CaSegmentColumns.Start + segment.CaSegmentColumns.Count;
                               i++)
                          {
                              // A symbol in the conditional data item range contributes its value
                              // minus ConditionalDataItemOffset.
                              bool flag = (CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] >= SymbolId.ConditionalDataItemMin && CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] <= SymbolId.ConditionalDataItemMax);
                              if (flag)
                              {
                                  borderCondSymbols.Add((ushort)((ushort)CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] - ConditionalDataItemOffset));
                                  cr.HasConditionalData = true;
                              }
                              else
                              {
                                  borderCondSymbols.Add(0);
                              }

                              // Refreshed after every column, so the value left after the loop
                              // covers the whole span.
                              cr.ConditionalDataCnt = cr.HasConditionalData ? borderCondSymbols.Count : 0;

                          }
                      }

                      // Only PatternBorderLeft goes to the left list; any other repeat symbol is
                      // filed as a right border.
                      if (cr.CaRepetitionSymbol == SymbolId.PatternBorderLeft)
                      {
                          segment.CaPatternBorderColumnsLeft.Add(cr);
                      }
                      else
                      {
                          segment.CaPatternBorderColumnsRight.Add(cr);
                      }

                      break;

                  // Every color segment is stamped with the current piece numbers and shape-area
                  // indices and with whether it lies outside a form.
                  case CaSegmentKind.ColorSegment:

                      isShapeAreaWithoutColorSegment = false;

                      segment.IsOutsideForm = isOutsideForm;
                      segment.CaReferenceColumn = segment.CaSegmentColumns.Start;
                      segment.CaFormPieceNumber = formPieceNumber;
                      segment.CaMultiPieceNumber = multiPieceNumber;
                      segment.CaShapeAreaIndexInFabricPieceL0 = shapePartIndexL0;
                      segment.CaShapeAreaIndexInFabricPieceL1 = shapePartIndexL1;
                      segment.CaShapeAreaIndexL0 = shapePartIntern;
                      segment.CaShapeAreaIndexL1 = shapePartInternL1;
                      // The first column of a color segment is its reference column, which holds
                      // row numbers; the remaining columns carry colors. A segment over columns 12
                      // to 19 has reference column 12 and color columns 13 to 19 (start 13, count
                      // 7).
                      segment.CaColorColumns = new PhxSpan<int>(segment.CaSegmentColumns.Start + 1, segment.CaSegmentColumns.Count - 1);

                      // A jacquard key at the first color column of the search row makes this a
                      // jacquard segment: its search colors are the color keys of the table
                      // entry's ColorSequence1Items instead of the search row's own colors.
                      JKey16 jacKey = CachesOfNeedleData[SearchRowIndex].JacKeyCache[segment.CaColorColumns.Start];
                      if (jacKey.Key > 0)
                      {
                          segment.JacKey = jacKey;

                          ITableItemRefJacquard tableSource = TableRefJac[segment.JacKey.UnFlaggedKey];
                          var tmpJacColors = tableSource.ColorSequence1Items.Select(item => item.ColorKey).ToHashSet();
                          foreach (Key16 key16 in tmpJacColors)
                          {
                              segment.SearchColors.Add(key16);
                          }
                          segment.IsJacAndStitchLengthUseFromKe = tableSource.StitchLengthUsage == JacquardUseOfStitchLength.FromKe;
                          
                      }

                      // State for grouping color columns into ranges: condSymbols collects the
                      // conditional values of the current range, prevSymbol is the repeat symbol
                      // of the previous column, and colRangeToHandle is the set the current range
                      // was added to.
                      HashSet<ushort> condSymbols = new HashSet<ushort>();
                      SymbolId prevSymbol = SymbolId.NumberStitchesMin;
                      HashSet<CaSegment.ColorColumnRange> colRangeToHandle = new HashSet<CaSegment.ColorColumnRange>();

                      for (int i = segment.CaColorColumns.Start; i < segment.CaColorColumns.Start + segment.CaColorColumns.Count; i++)
                      {
                          // Without a jacquard key, every search-row front color in the segment
                          // becomes a search color.
                          if (segment.JacKey.Key == 0)
                          {
                              Key16 currentColor = CachesOfNeedleData[SearchRowIndex].ColorFrontCache[i];
                              segment.SearchColors.Add(currentColor);
                          }

                          SymbolId currentSymbol = CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[i];
                          // Same repeat symbol as the previous column. A jacquard segment always
                          // extends the current range; a plain segment extends it only while the
                          // search-row color stays the same, and a new color starts a new range in
                          // the same set.
                          if (prevSymbol == currentSymbol)
                          {
                              // gleiches Repeat-Symbol wie bisher, zählen
                              var crr = colRangeToHandle.LastOrDefault();

                              bool currenthasConditionalData = hasConditonalData && (CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] >= SymbolId.ConditionalDataItemMin && CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] <= SymbolId.ConditionalDataItemMax);
                              if (segment.JacKey.Key != 0)
                              {
                                  crr.CaColumnCnt++;
                                  crr.HasConditionalData |= currenthasConditionalData;
                              }
                              else if (crr.SingleSearchColor.Key == CachesOfNeedleData[SearchRowIndex].ColorFrontCache[i].Key)
                              {
                                  crr.CaColumnCnt++;
                                  crr.HasConditionalData |= currenthasConditionalData;
                              }
                              else
                              {
                                  // The closed range's conditional count is fixed before
                                  // condSymbols is replaced for the new range.
                                  crr.ConditionalDataCnt = crr.HasConditionalData ? condSymbols.Count : 0;
                                  cr = new CaSegment.ColorColumnRange()
                                  {
                                      CaColumnStart = i,
                                      CaColumnCnt = 1,
                                      CaRepetitionSymbol = currentSymbol,
                                      HasConditionalData = currenthasConditionalData,
                                      SingleSearchColor = CachesOfNeedleData[SearchRowIndex].ColorFrontCache[i]
                                  };
                                  colRangeToHandle.Add(cr);
                                  crr = cr;
                                  condSymbols = new HashSet<ushort>();
                              }

                              // The value set grows with each column and the range's count is
                              // refreshed each time, with 0 for columns without a value.
                              if (hasConditonalData)
                              {
                                  if (currenthasConditionalData)
                                  {
                                      condSymbols.Add((ushort)((ushort)CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] - ConditionalDataItemOffset));
                                  }
                                  else
                                  {
                                      condSymbols.Add(0);
                                  }

                                  crr.ConditionalDataCnt = crr.HasConditionalData ? condSymbols.Count : 0;
                              }
                          }
                          else
                          {
                              // neues Repeat-Symbol -> auswerten
                              switch (currentSymbol)
                              {
                                  case SymbolId.HorizontalInformationDoesNotApply:
                                  case SymbolId.MirrorH:
                                  case SymbolId.VlVrMax:
                                  case SymbolId.MirrorOhne:
                                      colRangeToHandle = segment.CaMultiRepetitionColumns;
                                      break;

                                  case SymbolId.Rapport1_1:
                                  case SymbolId.Rapport1_2:
                                  case SymbolId.Mirror:
                                  case SymbolId.Mirror45:
                                  case SymbolId.ArbitraryIncrement1:
                                  case SymbolId.ArbitraryIncrement2:
                                  case SymbolId.ArbitraryIncrement3:
                                  case SymbolId.ArbitraryIncrement4:
                                      if (   segment.CaBorderColumnsLeft.Count == 0
                                          && segment.CaSimpleRepetitionColumnsLeft.Count == 0 
                                          && segment.CaMultiRepetitionColumns.Count == 0)
                                      {
                                          colRangeToHandle = segment.CaAdditionalColumnsLeft;
                                      }
                                      else
                                      {
                                          colRangeToHandle = segment.CaAdditionalColumnsRight;
                                      }

                                      break;

                                  case SymbolId.Rapport2_1:
                                      if (segment.CaSimpleRepetitionColumnsLeft.Count == 0 && segment.CaMultiRepetitionColumns.Count == 0)
                                      {
                                          colRangeToHandle = segment.CaBorderColumnsLeft;
                                      }
                                      else
                                      {
                                          colRangeToHandle = segment.CaBorderColumnsRight;
                                      }

                                      break;

                                  case SymbolId.Inactive:
                                      colRangeToHandle = segment.CaMultiRepetitionColumns.Count == 0
                                                             ? segment.CaSimpleRepetitionColumnsLeft
                                                             : segment.CaSimpleRepetitionColumnsRight;
                                      break;

                                  // Any other symbol gets a fresh set that is not stored in the
                                  // segment, so its columns end up in none of the segment's
                                  // ranges.
                                  default:
                                      colRangeToHandle = new HashSet<CaSegment.ColorColumnRange>();
                                      break;
                              }


                              // die Spalten hinzufügen
                              bool currenthasConditionalData = hasConditonalData && (CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] >= SymbolId.ConditionalDataItemMin && CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] <= SymbolId.ConditionalDataItemMax);
                              // Jacquard segments keep no single search color, since their colors
                              // come from the table.
                              cr = new CaSegment.ColorColumnRange()
                                   {
                                       CaColumnStart = i,
                                       CaColumnCnt = 1,
                                       CaRepetitionSymbol = currentSymbol,
                                       HasConditionalData = currenthasConditionalData,
                                       SingleSearchColor = segment.JacKey.Key == 0
                                                               ? CachesOfNeedleData[SearchRowIndex].ColorFrontCache[i]
                                                               : (Key16)0
                                   };
                              // Unless the default case applied, colRangeToHandle is one of the
                              // segment's own sets, so adding to it records the range in the
                              // segment.
                              colRangeToHandle.Add(cr);
                              if (hasConditonalData)
                              {
                                  condSymbols = new HashSet<ushort>();
                                  if (currenthasConditionalData)
                                  {
                                      condSymbols.Add((ushort)((ushort)CachesOfNeedleData[ConditionalDataRowIndex].SymbolIdCache[i] - ConditionalDataItemOffset));
                                  }
                                  else
                                  {
                                      condSymbols.Add(0);
                                  }
                                  cr.ConditionalDataCnt = cr.HasConditionalData ? condSymbols.Count : 0;
                              }
                              // Later columns with this symbol extend the range just added.
                              prevSymbol = currentSymbol;
                          }
                      }
                      break;

                  // These segment kinds carry no colors; they only end the empty-area check.
                  case CaSegmentKind.Undefined:
                  case CaSegmentKind.RepeatSegment:
                  case CaSegmentKind.InvalidSegment:
                      isShapeAreaWithoutColorSegment = false;
                      break;

                  default:
                      // A segment kind outside the listed values is rejected.
                      throw new ArgumentOutOfRangeException();
              }

              prevSegment = segment;
          }
          // The last segment ends the last fabric piece.
          if (prevSegment != null)
          {
              prevSegment.IsCaSegmentEndOfFabricPiece = true;
          }
      }

      private void CompleteColorsAtNaDontCare()
      {
          // Colors are taken from the search row; its needle count is used to test the whole row
          // width.
          int caWidth = CachesOfNeedleData[SearchRowIndex].CurrentNeedleCnt;
          for (int i = FirstEditRowIndex; i < CachesOfNeedleData.Length; i++)
          {
              // die Farben werden bereichsübergreifend ermittelt, also kann was im Durchwirkbereich oder Durchziehbereich stehen, was eine "don't care"-Farbe überdeckt. 
              // die "don't care"-Farben müssen noch neu gesetzt werden.
              bool found;
              // Rows with transfer or loop-sinking and cast-off data anywhere in the row keep
              // their colors as they are.
              bool isCA1TransferData = IsDataInArea(CaAttribs.TransferData, 0, caWidth, i, out found);
              bool isCA1LoopSinkingData = IsDataInArea(CaAttribs.LoopSinkingAndCastOffData, 0, caWidth, i, out found);
              if (isCA1TransferData || isCA1LoopSinkingData)
              {
                  continue;
              }

              foreach (CaSegment colorSegment in Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.ColorSegment))
              {
                  // A row is skipped for a segment when the reference column holds Inactive or the
                  // lowest additional-row symbol of any layer.
                  if (CachesOfNeedleData[i].SymbolIdCache[colorSegment.CaReferenceColumn] != SymbolId.Inactive &&
                      CachesOfNeedleData[i].SymbolIdCache[colorSegment.CaReferenceColumn] != SymbolId.AdditionalRowLayer0Min &&
                      CachesOfNeedleData[i].SymbolIdCache[colorSegment.CaReferenceColumn] != SymbolId.AdditionalRowLayer1Min &&
                      CachesOfNeedleData[i].SymbolIdCache[colorSegment.CaReferenceColumn] != SymbolId.AdditionalRowMin)
                  {
                      // Only the multi-repetition and simple repetition ranges are filled; border
                      // and additional ranges keep their colors.
                      foreach (var crr in colorSegment.CaMultiRepetitionColumns.Union(colorSegment.CaSimpleRepetitionColumnsLeft).Union(colorSegment.CaSimpleRepetitionColumnsRight))
                      {
                          for (int j = crr.CaColumnStart; j < crr.CaColumnStart + crr.CaColumnCnt; j++)
                          {
                              // A needle marked DontCare that has no color of its own receives the
                              // search row's color in the same column, front and rear separately,
                              // provided the search row has a color there.
                              if (   CachesOfNeedleData[i].NaFrontCache[j] == NeedleActionId.DontCare
                                  && CachesOfNeedleData[i].ColorFrontCache[j].Key == 0
                                  && CachesOfNeedleData[SearchRowIndex].ColorFrontCache[j].Key != 0)
                              {
                                  CachesOfNeedleData[i].ColorFrontCache[j] = CachesOfNeedleData[SearchRowIndex].ColorFrontCache[j];
                              }
                              if (   CachesOfNeedleData[i].NaRearCache[j] == NeedleActionId.DontCare
                                  && CachesOfNeedleData[i].ColorRearCache[j].Key == 0
                                  && CachesOfNeedleData[SearchRowIndex].ColorRearCache[j].Key != 0)
                              {
                                  CachesOfNeedleData[i].ColorRearCache[j] = CachesOfNeedleData[SearchRowIndex].ColorRearCache[j];
                              }
                          }
                      }
                  }
              }
          }
      }

      private void EvaluateBindOffRanges()
      {
          // A CA without bind-off has nothing to evaluate here.
          if (this.HasBindOff == false)
          {
              return;
          }

          int loopId = 0;
          for (int i = this.FirstEditRowIndex; i < this.CachesOfNeedleData.Length; i++)
          {
              // A row takes part only if at least one needle range mark differs from
              // NeedleRangeMark.Empty.
              bool currentRowHasBindOffData = this.CachesOfNeedleData[i].NeedleRangeMarksCache.All(rm => rm == NeedleRangeMark.Empty) == false;
              if (currentRowHasBindOffData)
              {

                  foreach (CaSegment cs in this.Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.ColorSegment))
                  {
                     

                      bool hasData = false;
                      for (int j = cs.CaColorColumns.Start; j < cs.CaColorColumns.Start + cs.CaColorColumns.Count; j++)
                      {
                          bool doAddRange = false;
                          // other version: the stored repetition marks (this.CachesOfNeedleData[i].NeedleRangeMarksCache[j] ==
                          // StartRepetitionRow / EndRepetitionRow / StartRepetition / EndRepetition)
                          if (false /* other version: stored repetition marks */)
                          {

                              int actLoopId = loopId;
                              int actCounterId = 0;
                              var currentNeedleRangeMark = this.CachesOfNeedleData[i].NeedleRangeMarksCache[j];

                              if (cs.RepeatRanges.Count > 0)
                              {
                                  bool isSameKindAsLastRange = cs.RepeatRanges.Last().RepeatRangeKind == currentNeedleRangeMark;
                                  if (isSameKindAsLastRange)
                                  {
                                      bool isRowBelowLastStartRow = i >= cs.RepeatRanges.Last().VerticalSpan.Start + cs.RepeatRanges.Last().VerticalSpan.Count;
                                      bool isColumnAfterLastStartColumn = j != cs.RepeatRanges.Last().HorizontalSpan.Start;
                                      if (isRowBelowLastStartRow
                                          && isColumnAfterLastStartColumn)
                                      {
                                          doAddRange = true;
                                          actLoopId = cs.RepeatRanges.Last().VerticalLoopId;
                                          actCounterId = cs.RepeatRanges.Last().CounterId + 1;
                                      }
                                  }
                                  else
                                  {
                                      doAddRange = true;
                                      actLoopId = currentNeedleRangeMark == StartRepetitionRow
                                                      ? loopId : cs.RepeatRanges.Last().VerticalLoopId;

                                      // diese Prüfung ist hier gut aufgehoben : 
                                      // eine Startreihe fängt stets in der ersten Spalte eines Farbsegmentes an
                                      // die alternative Wiederhohlung fängt links, aber nicht in der ersten Spalte an
                                      // auf diese Weise kann eine alternative Wiederhohlung sowohl hinter als auch vor einem normelen Rapport legen
                                      // wird für das rechts-nach-links-Diagramm gebraucht
                                      if (currentNeedleRangeMark == EndRepetition
                                          && loopId == actLoopId)
                                      {
                                          loopId++;
                                      }
                                  }
                              }
                              else
                              {
                                  if (currentNeedleRangeMark != StartRepetitionRow)
                                  {
                                      continue;
                                  }

                                  doAddRange = true;
                              }

                              hasData = true;
                              int distanceToLastRange = currentNeedleRangeMark == StartRepetitionRow || !cs.RepeatRanges.Any()
                                                  ? 0 : j - cs.RepeatRanges[cs.RepeatRanges.Count - 1].HorizontalSpan.Start;

                              if (doAddRange)
                              {
                                  var repeatRange = new CaSegment.RepeatRange
                                                        {
                                                            RepeatRangeKind = currentNeedleRangeMark,
                                                            HorizontalSpan = new PhxSpan<int>(j, 1),
                                                            VerticalSpan = new PhxSpan<int>(i, 1),
                                                            XOffset = distanceToLastRange,
                                                            Course = CaSegment.RepeatRangesCourse.Undefined,
                                                            CounterId = actCounterId,
                                                            VerticalLoopId = actLoopId
                                                        };

                                  cs.RepeatRanges.Add(repeatRange);
                              }
                              else
                              {
                                  // Spalten und Zeilen-Span erweitern, Offset bleibt von der ersten Repetition erhalten !
                                  cs.RepeatRanges.Last().HorizontalSpan.Count = j - cs.RepeatRanges.Last().HorizontalSpan.Start + 1;
                                  cs.RepeatRanges.Last().VerticalSpan.Count = i - cs.RepeatRanges.Last().VerticalSpan.Start + 1;
                              }
                          }
                      }
                      if (hasData)
                      {
                          sbyte amountOfRelativRacking = ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).Value ?? 0;
                          CaSegment.RepeatRange lastRange = cs.RepeatRanges.Last();
                          if (this.RangeMarkType[i] == FixedDalranixRowRangeMarkKeyValues.RepetitionUntilVlVrMax)
                          {
                              if (((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingRelationInstruction == RackingRelation.Relative && amountOfRelativRacking != 0)
                              {
                                  lastRange.AmountOfRelativRacking += amountOfRelativRacking;
                              }
                          }

                          if (lastRange.RepeatRangeKind == StartRepetition)
                          {
                              if (lastRange.BindOffKind == CaSegment.BindOffKind.Undefined)
                              {
                                  if (   ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction == RackingMax.VlMax
                                      || ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction == RackingMax.VrMax)
                                  {
                                      if (this.CachesOfNeedleData[i].NaRearCache.Contains(NeedleActionId.BindOffWithHooksTransferRight))
                                      {
                                          lastRange.BindOffKind = CaSegment.BindOffKind.FastBindOffL0;
                                      }
                                      else if (this.CachesOfNeedleData[i].NaFrontCache.Contains(NeedleActionId.BindOffWithHooksTransferRight))
                                      {
                                          lastRange.BindOffKind = CaSegment.BindOffKind.FastBindOffL1;
                                      }
                                  }
                              }
                          }
                          else if (lastRange.RepeatRangeKind == EndRepetition)
                          {
                              if (lastRange.BindOffKind == CaSegment.BindOffKind.Undefined && cs.RepeatRanges.Count >= 4)
                              {
                                  CaSegment.RepeatRange prevLastRange = cs.RepeatRanges[cs.RepeatRanges.Count - 2];
                                  CaSegment.BindOffKind bindOffKind = prevLastRange.BindOffKind == CaSegment.BindOffKind.Undefined
                                                                ? CaSegment.BindOffKind.BindOffNormal
                                                                : prevLastRange.BindOffKind;
                                  CaSegment.RepeatRangesCourse course = prevLastRange.Course;
                                  if (course == CaSegment.RepeatRangesCourse.Undefined)
                                  {
                                      if (bindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                                      {
                                          if (prevLastRange.AmountOfRelativRacking < 0)
                                          {
                                              course = CaSegment.RepeatRangesCourse.LeftToRight;
                                          }
                                          else if (prevLastRange.AmountOfRelativRacking > 0)
                                          {
                                              course = CaSegment.RepeatRangesCourse.RightToLeft;
                                          }
                                      }
                                      else
                                      {
                                          if (prevLastRange.XOffset > 0)
                                          {
                                              course = CaSegment.RepeatRangesCourse.LeftToRight;
                                          }
                                          else if (prevLastRange.XOffset < 0)
                                          {
                                              course = CaSegment.RepeatRangesCourse.RightToLeft;
                                          }
                                      }
                                  }

                                  for (int k = cs.RepeatRanges.Count - 1; k >= 0; k--)
                                  {
                                      cs.RepeatRanges[k].BindOffKind = bindOffKind;
                                      cs.RepeatRanges[k].Course = course;
                                      if (bindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                                      {
                                          cs.RepeatRanges[k].XOffset = 0;
                                      }
                                      if (cs.RepeatRanges[k].RepeatRangeKind == StartRepetitionRow)
                                      {
                                          break;
                                      }
                                  }
                              }
                          }
                      }
                  }
              }
          }
          // Any repeat range still carrying VerticalLoopId -1 is rejected here;
          // CreateBindOffCloneData uses this id as an index into its per-loop array.
          if (this.Segments.SelectMany(seg => seg.RepeatRanges.Where(rr => rr.VerticalLoopId == -1)).Any())
          {
              throw new Exception("Fehler beim Ermitteln der Abkettel-Wiederholbereiche!");
          }
      }

      /// <summary>
      /// Neue Reihennummern für die Reihen des CA ermitteln und eintragen
      /// </summary>
      public void CompleteRowNumbers()
      {
          // The row count comes from the control caches, which share their row index with the
          // needle caches.
          int numOfRows = this.CachesOfControlData.Length;
          int needleCnt = this.CachesOfNeedleData[0].CurrentNeedleCnt;
          // Per-column state indexed by reference column and kept across rows. refRowNr* holds the
          // number the column carries after the current row, including substitutes from the width
          // completion; refPreviousRowNr* only follows numbers read or computed from the column
          // itself and is the base for relative steps. 0 means no number yet.
          int[] refRowNrFront = new int[needleCnt];
          int[] refRowNrRear = new int[needleCnt];
          int[] refPreviousRowNrFront = new int[needleCnt];
          int[] refPreviousRowNrRear = new int[needleCnt];
          CaSegment[] segments = this.Segments.ToArray();

          // The repeat segment's column can hold a conditional value that multiplies relative
          // steps in the same row.
          var segmentRepeatSegment = this.Segments.FirstOrDefault(segment => segment.CaSegmentKind == CaSegmentKind.RepeatSegment);

          // Rows above FirstEditRowIndex carry no row numbers and are not visited.
          for (int currentRow = this.FirstEditRowIndex; currentRow < numOfRows; currentRow++)
          {
              // Collects the layers (Front, Rear) that produced at least one number in this row;
              // it selects the columns for the width completion below.
              ExpandCaData.LayerInfo columnLayer = ExpandCaData.LayerInfo.Undefined;
              // columnsHandled lists reference columns evaluated against some shape area; the two
              // increment lists gather, per layer, columns that had neither an absolute nor a
              // relative number.
              List<int> columnsHandled = new List<int>();
              List<int> incrementColumnsLayer0 = new List<int>();
              List<int> incrementColumnsLayer1 = new List<int>();

              // Front is always evaluated; the loop runs a second time for Rear only for KW.
              var layer = ExpandCaData.LayerInfo.Front;
              while (true)
              {
                  // Front uses the L0 areas, Rear the L1 areas.
                  var shapeAreasByFabricPiece = layer == ExpandCaData.LayerInfo.Rear ? this.CaShapeAreasByFabricPieceL1 : this.CaShapeAreasByFabricPieceL0;
                  for (int shapePartIntern = 0; shapePartIntern < shapeAreasByFabricPiece.Length; shapePartIntern++)
                  {
                      List<CaShapeArea> shapeAreasOfOneFabricPiece = shapeAreasByFabricPiece[shapePartIntern];
                      for (int shapeAreaIndex = 0; shapeAreaIndex < shapeAreasOfOneFabricPiece.Count; shapeAreaIndex++)
                      {
                          CaShapeArea currentShapeArea = shapeAreasOfOneFabricPiece[shapeAreaIndex];
                          // Cleared for every row so the width completion sees only this row's
                          // results; -1 also keeps CalculateAlternativeRowNumber from taking this
                          // area as a neighbour.
                          currentShapeArea.RowNumberUsed = -1;
                          currentShapeArea.LayerUsed = ExpandCaData.LayerInfo.Undefined;

                          foreach (CaSegment segment in segments)
                          {
                              if (segment.CaSegmentKind == CaSegmentKind.ColorSegment)
                              {

                                  // && binds tighter than ||. A segment belongs to the area when
                                  // it has the same multi and form piece and its per-piece area
                                  // index on this layer equals shapeAreaIndex, or when its
                                  // form-piece number is 0 and the first fabric-piece slot is
                                  // being handled.
                                  bool basedOnSameMultiPiece = segment.CaMultiPieceNumber == currentShapeArea.CaMultiPieceNumber
                                                               && segment.CaFormPieceNumber == currentShapeArea.CaFormPieceNumber;

                                  // ein Farbsegment kann von 0 bis zu n Breitenberichten oder 
                                  // von 1 bis zu n Strickteilen gehen !
                                  if (   basedOnSameMultiPiece 
                                      && (   (layer == ExpandCaData.LayerInfo.Front && segment.CaShapeAreaIndexInFabricPieceL0 == shapeAreaIndex)
                                          || (layer == ExpandCaData.LayerInfo.Rear && segment.CaShapeAreaIndexInFabricPieceL1 == shapeAreaIndex)) 
                                      || (segment.CaFormPieceNumber == 0 && shapePartIntern == 0))
                                  {
                                      // A segment may be evaluated once for each matching area and
                                      // layer, so the list can hold duplicates; it is only used
                                      // for the Contains check further down.
                                      columnsHandled.Add(segment.CaReferenceColumn);
                                      // An absolute number in the column becomes both the current
                                      // and the previous number of the column and is recorded on
                                      // the area.
                                      if (GetNr(segment.CaReferenceColumn, currentRow, layer, out var newRowNumber, out var isCalculatedNumber, out var isAddRow))
                                      {
                                          if (layer == ExpandCaData.LayerInfo.Front)
                                          {
                                              refRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                              refPreviousRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                          }
                                          else
                                          {
                                              refRowNrRear[segment.CaReferenceColumn] = newRowNumber;
                                              refPreviousRowNrRear[segment.CaReferenceColumn] = newRowNumber;
                                          }

                                          currentShapeArea.RowNumberUsed = newRowNumber;
                                          // LayerInfo is combined as flags, so a KW row numbered
                                          // on both layers ends with both bits set.
                                          columnLayer |= layer;
                                          currentShapeArea.LayerUsed |= layer;
                                          // Remembers this row as the last CA row index for the
                                          // number.
                                          currentShapeArea.LastCaRowIndexOfNumber[newRowNumber] = currentRow;
                                      }
                                      else if (
                                              GetDiffNr(
                                                  segment.CaReferenceColumn,
                                                  currentRow,
                                                  layer,
                                                  out int diffNumber,
                                                  out bool isAdditionalRow,
                                                  out bool isLayerChange))
                                      {
                                          // Relative steps are multiplied by the conditional value
                                          // in the repeat segment's column of this row, or by 1
                                          // when there is none: value 3 with a step of 1 advances
                                          // the column by 3.
                                          int incrementToInt = 1;
                                          if (   segmentRepeatSegment != null 
                                              && CachesOfNeedleData[currentRow].SymbolIdCache[segmentRepeatSegment.CaSegmentColumns.Start] >= SymbolId.ConditionalDataItemMin 
                                              && CachesOfNeedleData[currentRow].SymbolIdCache[segmentRepeatSegment.CaSegmentColumns.Start] <= SymbolId.ConditionalDataItemMax)
                                          {
                                              incrementToInt = (ushort)CachesOfNeedleData[currentRow].SymbolIdCache[segmentRepeatSegment.CaSegmentColumns.Start] - ConditionalDataItemOffset;
                                          }

                                          // Layer-change step: the column's first step on this
                                          // layer counts 1 when the pattern starts on this layer
                                          // and 2 otherwise; later layer changes always count 2.
                                          // Front with no previous number and first row on L0
                                          // gives max(0 + 1 * 1, 1) = 1; a previous number 5 gives
                                          // 5 + 2 = 7.
                                          if (isLayerChange)
                                          {
                                              if (layer == ExpandCaData.LayerInfo.Front)
                                              {
                                                  diffNumber = refPreviousRowNrFront[segment.CaReferenceColumn] == 0 
                                                                   ? (this.FirstRowLayerInPattern == KwLayer.L0 ? 1 : 2) : 2;
                                                  // Math.Max keeps the result at 1 or above, even for
                                                  // a negative multiplier.
                                                  newRowNumber = Math.Max(refPreviousRowNrFront[segment.CaReferenceColumn] + (diffNumber * incrementToInt), 1);
                                                  // Base symbol for writing the number back:
                                                  // additional-row numbers use AdditionalRowLayer0Min,
                                                  // all others FirstNumberStitchesMin.
                                                  short segmentId = isAdditionalRow ? (short)SymbolId.AdditionalRowLayer0Min : (short)SymbolId.FirstNumberStitchesMin;
                                                  refRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                                  refPreviousRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                                  // Writing base plus number turns the relative symbol
                                                  // into an absolute one: number 7 becomes
                                                  // FirstNumberStitchesMin + 7, which GetNr reads back
                                                  // as 7 while it lies inside the FirstNumberStitches
                                                  // range.
                                                  if (this.ChangeIncrementalToRealRealNumbers)
                                                  {
                                                      SymbolId symbol = (SymbolId)((ushort)(segmentId + newRowNumber));
                                                      this.CachesOfNeedleData[currentRow].SymbolIdCache[segment.CaReferenceColumn] =
                                                          symbol;
                                                  }
                                              }
                                              else
                                              {
                                                  // Rear counterpart, with L1 as the starting layer
                                                  // that yields a first step of 1 and the second-layer
                                                  // and layer-1 additional ranges as write-back bases.
                                                  diffNumber = refPreviousRowNrRear[segment.CaReferenceColumn] == 0 
                                                                   ? (this.FirstRowLayerInPattern == KwLayer.L1 ? 1 : 2) : 2;
                                                  newRowNumber = Math.Max(refPreviousRowNrRear[segment.CaReferenceColumn] + (diffNumber * incrementToInt), 1); 
                                                  short segmentId = isAdditionalRow ? (short)SymbolId.AdditionalRowLayer1Min : (short)SymbolId.SecondNumberStitchesMin;
                                                  refRowNrRear[segment.CaReferenceColumn] = newRowNumber;
                                                  refPreviousRowNrRear[segment.CaReferenceColumn] = newRowNumber;

                                                  if (this.ChangeIncrementalToRealRealNumbers)
                                                  {
                                                      SymbolId symbol = (SymbolId)((ushort)(segmentId + newRowNumber));
                                                      this.CachesOfNeedleData[currentRow].SymbolIdCache[segment.CaReferenceColumn] =
                                                          symbol;
                                                  }
                                              }
                                          }
                                          else
                                          {
                                              // Plain relative step from the column's previous
                                              // number on this layer: previous 4, step 2 and
                                              // multiplier 1 give 6.
                                              if (layer == ExpandCaData.LayerInfo.Front)
                                              {
                                                  newRowNumber = Math.Max(refPreviousRowNrFront[segment.CaReferenceColumn] + (diffNumber * incrementToInt),1);
                                              }
                                              else
                                              {
                                                  newRowNumber = Math.Max(refPreviousRowNrRear[segment.CaReferenceColumn] + (diffNumber * incrementToInt),1); 
                                              }

                                              // The base symbol follows the increase range the old
                                              // symbol came from, so each kind of relative symbol
                                              // becomes the matching kind of absolute one:
                                              // Increase to NumberStitches, FirstIncrease to
                                              // FirstNumberStitches, SecondIncrease to
                                              // SecondNumberStitches, and the add ranges to the
                                              // matching additional-row ranges.
                                              if (this.ChangeIncrementalToRealRealNumbers)
                                              {
                                                  short tmpSegmentId = (short)SymbolId.NumberStitchesMin;
                                                  var tmpSymbol = this.CachesOfNeedleData[currentRow].SymbolIdCache[segment.CaReferenceColumn];
                                                  if (((tmpSymbol >= SymbolId.IncreaseMin) && (tmpSymbol <= SymbolId.IncreaseMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.NumberStitchesMin;
                                                  }
                                                  else if (((tmpSymbol >= SymbolId.FirstIncreaseMin) && (tmpSymbol <= SymbolId.FirstIncreaseMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.FirstNumberStitchesMin;
                                                  }
                                                  else if (((tmpSymbol >= SymbolId.SecondIncreaseMin) && (tmpSymbol <= SymbolId.SecondIncreaseMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.SecondNumberStitchesMin;
                                                  }
                                                  else if (((tmpSymbol >= SymbolId.IncreaseAddMin) && (tmpSymbol <= SymbolId.IncreaseAddMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.AdditionalRowMin;
                                                  }
                                                  else if (((tmpSymbol >= SymbolId.FirstIncreaseAddMin) && (tmpSymbol <= SymbolId.FirstIncreaseAddMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.AdditionalRowLayer0Min;
                                                  }
                                                  else if (((tmpSymbol >= SymbolId.SecondIncreaseAddMin) && (tmpSymbol <= SymbolId.SecondIncreaseAddMax)))
                                                  {
                                                      tmpSegmentId = (short)SymbolId.AdditionalRowLayer1Min;
                                                  }

                                                  SymbolId symbol = (SymbolId)((ushort)(tmpSegmentId + newRowNumber));
                                                  this.CachesOfNeedleData[currentRow].SymbolIdCache[segment.CaReferenceColumn] =
                                                      symbol;
                                              }

                                              if (layer == ExpandCaData.LayerInfo.Front)
                                              {
                                                  refRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                                  refPreviousRowNrFront[segment.CaReferenceColumn] = newRowNumber;
                                              }
                                              else
                                              {
                                                  refRowNrRear[segment.CaReferenceColumn] = newRowNumber;
                                                  refPreviousRowNrRear[segment.CaReferenceColumn] = newRowNumber;
                                              }
                                          }


                                          currentShapeArea.RowNumberUsed = newRowNumber;
                                          columnLayer |= layer;
                                          currentShapeArea.LayerUsed |= layer;
                                          currentShapeArea.LastCaRowIndexOfNumber[newRowNumber] = currentRow;
                                      }
                                      else
                                      {
                                          if (layer == ExpandCaData.LayerInfo.Front)
                                          {
                                              incrementColumnsLayer0.Add(segment.CaReferenceColumn);
                                          }
                                          else
                                          {
                                              incrementColumnsLayer1.Add(segment.CaReferenceColumn);
                                          }
                                      }

                                      // newRowNumber is -1 or 0 when no number was found, so the
                                      // maximum stays unchanged then.
                                      this.MaxRefRowNumber = Math.Max(this.MaxRefRowNumber, newRowNumber);
                                  }
                              }
                          }
                      }
                  }

                  // Only KW CAs carry a rear layer of numbers.
                  if (layer == ExpandCaData.LayerInfo.Front && this.IsKw)
                  {
                      layer = ExpandCaData.LayerInfo.Rear;
                      continue;
                  }
                  break;
              }

              // Width completion: areas that got no number in this row may take one from a
              // neighbour, on the layers that were numbered in this row.
              ExpandCaData.LayerInfo layerToCompleteWidth = ExpandCaData.LayerInfo.Undefined;

              List<int> columnNumberListToEvaluate;
              // No numbered layer means nothing is completed. One numbered layer uses that layer's
              // unnumbered columns. Both layers use the union of both lists, handling Front first
              // and then Rear.
              if (columnLayer == ExpandCaData.LayerInfo.Undefined)
              {
                  columnNumberListToEvaluate = new List<int>();
              }
              else if (columnLayer == ExpandCaData.LayerInfo.Front)
              {
                  columnNumberListToEvaluate = incrementColumnsLayer0;
                  layerToCompleteWidth = ExpandCaData.LayerInfo.Front;
              }
              else if (columnLayer == ExpandCaData.LayerInfo.Rear)
              {
                  columnNumberListToEvaluate = incrementColumnsLayer1;
                  layerToCompleteWidth = ExpandCaData.LayerInfo.Rear;
              }
              else
              {
                  columnNumberListToEvaluate = incrementColumnsLayer0.Union(incrementColumnsLayer1).ToList();
                  layerToCompleteWidth = ExpandCaData.LayerInfo.Front;
              }

              while (layerToCompleteWidth != ExpandCaData.LayerInfo.Undefined)
              {
                  var shapeAreasByFabricPiece = layerToCompleteWidth == ExpandCaData.LayerInfo.Front ? this.CaShapeAreasByFabricPieceL0 : this.CaShapeAreasByFabricPieceL1;

                  foreach (var shapeAreasOfOneFabricPiece in shapeAreasByFabricPiece)
                  {
                      foreach (CaShapeArea currentShapeArea in shapeAreasOfOneFabricPiece)
                      {
                          // Only areas without a number of their own in this row are completed.
                          if (currentShapeArea.RowNumberUsed <= 0)
                          {
                              // Candidate columns are the unnumbered reference columns that lie
                              // inside the area's column span.
                              foreach (var tmpColumn in columnNumberListToEvaluate.Where(tmpColumn => currentShapeArea.ColumnSpanInCa.Start <= tmpColumn && currentShapeArea.ColumnSpanInCa.Start + currentShapeArea.ColumnSpanInCa.Count > tmpColumn))
                              {
                                  bool isAlreadyFilled = false;
                                  // The column is used when it already has a front number while
                                  // Front is completed, a rear number while Rear is completed, or
                                  // when the area's LayerUsed lacks the Front or the Rear bit.
                                  // Only an area that used both layers, with a column lacking a
                                  // number on the completed layer, stops here without a
                                  // substitute.
                                  if (layerToCompleteWidth == ExpandCaData.LayerInfo.Front && refRowNrFront[tmpColumn] > 0
                                      || (currentShapeArea.LayerUsed & ExpandCaData.LayerInfo.Front) <= 0)
                                  {
                                      isAlreadyFilled = true;
                                  }
                                  else if (layerToCompleteWidth == ExpandCaData.LayerInfo.Rear && refRowNrRear[tmpColumn] > 0
                                           || (currentShapeArea.LayerUsed & ExpandCaData.LayerInfo.Rear) <= 0)
                                  {
                                      isAlreadyFilled = true;
                                  }

                                  if (isAlreadyFilled == false)
                                  {
                                      break;
                                  }

                                  // Asks the neighbouring areas, same fabric piece first, for a
                                  // number this column can use.
                                  this.CalculateAlternativeRowNumber(currentShapeArea, layerToCompleteWidth,
                                                                     currentRow, tmpColumn,
                                                                     layerToCompleteWidth == ExpandCaData.LayerInfo.Rear
                                                                         ? refRowNrRear[tmpColumn]
                                                                         : refRowNrFront[tmpColumn],
                                                                     out int ersatzRowNr, out var setLayer, out bool doSetRowNrZero);

                                  // An Inactive cell gets the lowest additional-row symbol of the
                                  // layer instead, so GetNr no longer stops at Inactive for this
                                  // cell; a decoded number of 0 then makes GetNr look up the
                                  // substitute in alternativeNumbers.
                                  if (doSetRowNrZero && this.CachesOfNeedleData[currentRow].SymbolIdCache[tmpColumn] == SymbolId.Inactive)
                                  {
                                      switch (setLayer)
                                      {
                                          case ExpandCaData.LayerInfo.Front:
                                              this.CachesOfNeedleData[currentRow].SymbolIdCache[tmpColumn] =
                                                  SymbolId.AdditionalRowLayer0Min;
                                              break;

                                          case ExpandCaData.LayerInfo.Rear:
                                              this.CachesOfNeedleData[currentRow].SymbolIdCache[tmpColumn] =
                                                  SymbolId.AdditionalRowLayer1Min;
                                              break;

                                          case ExpandCaData.LayerInfo.Undefined:
                                              this.CachesOfNeedleData[currentRow].SymbolIdCache[tmpColumn] =
                                                  SymbolId.AdditionalRowMin;
                                              break;

                                          default:
                                              this.CachesOfNeedleData[currentRow].SymbolIdCache[tmpColumn] =
                                                  SymbolId.AdditionalRowMin;
                                              break;
                                      }
                                  }

                                  // A positive substitute becomes the column's current number and
                                  // the area's number, but not the column's previous number, so
                                  // relative steps in later rows still count from the column's own
                                  // numbers.
                                  if (ersatzRowNr > 0)
                                  {
                                      if (layerToCompleteWidth == ExpandCaData.LayerInfo.Front)
                                      {
                                          refRowNrFront[tmpColumn] = ersatzRowNr;
                                      }
                                      else if (layerToCompleteWidth == ExpandCaData.LayerInfo.Rear)
                                      {
                                          refRowNrRear[tmpColumn] = ersatzRowNr;
                                      }

                                      currentShapeArea.RowNumberUsed = ersatzRowNr;
                                  }

                                  // Only the first candidate column of an area is used; an
                                  // Undefined layer means no neighbour was found and the area
                                  // keeps its layers.
                                  if (setLayer == ExpandCaData.LayerInfo.Undefined)
                                  {
                                      break;
                                  }

                                  currentShapeArea.LayerUsed |= setLayer;
                                  break;
                              }
                          }
                      }
                  }

                  // After Front, Rear is completed only if some rear number exists in this row.
                  if (layerToCompleteWidth == ExpandCaData.LayerInfo.Front && (columnLayer & ExpandCaData.LayerInfo.Rear) > 0)
                  {
                      layerToCompleteWidth = ExpandCaData.LayerInfo.Rear;
                  }
                  else
                  {
                      layerToCompleteWidth = ExpandCaData.LayerInfo.Undefined;
                  }
              }
              
              // Color segments not matched to any shape area still feed MaxRefRowNumber on both
              // layers, whatever IsKw says; their numbers are not stored anywhere else.
              foreach (CaSegment segment in this.Segments
                                                .Where(segment =>
                                                    segment.CaSegmentKind == CaSegmentKind.ColorSegment &&
                                                    columnsHandled.Contains(segment.CaReferenceColumn) == false))
              {
                  bool isAddRow;
                  bool isCalculatedRowNumber;
                  if (this.GetNr(segment.CaReferenceColumn, currentRow, ExpandCaData.LayerInfo.Front, out var tmpRowNumber, out bool _, out isAddRow))
                  {
                      this.MaxRefRowNumber = Math.Max(this.MaxRefRowNumber, tmpRowNumber);
                  }

                  if (this.GetNr(segment.CaReferenceColumn, currentRow, ExpandCaData.LayerInfo.Rear, out tmpRowNumber, out isCalculatedRowNumber, out isAddRow))
                  {
                      this.MaxRefRowNumber = Math.Max(this.MaxRefRowNumber, tmpRowNumber);
                  }
              }
          }

          // Once absolute numbers have been written back, the clone no longer relies on relative
          // counting.
          if (this.ChangeIncrementalToRealRealNumbers)
          {
              this.HasIncrementalNumbers = false;
          }
      }

      /// <summary>
      /// Vertikale Rapporte anhand der letzten Spalte des CA ermitteln
      /// </summary>
      public void CalcVerticalRapportData()
      {
          // Both lists are reset first, so a CA without a rapport column ends with two empty
          // lists.
          VerticalRapportsOutside = new List<VerticalRapport>();
          VerticalRapportsInside = new List<VerticalRapport>();
          // The rapport column is the last column; a BottomOpening symbol there in the repeat row
          // enables rapport evaluation.
          int rapportColumn = CachesOfNeedleData[RepeatRowIndex].CurrentNeedleCnt - 1;
          SymbolId rapportSymbol = CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[rapportColumn];
          if (rapportSymbol != SymbolId.BottomOpening)
          {
              return;
          }

          // Last number per reference column and layer across the whole CA. It is not reset at run
          // boundaries, so relative steps continue from the previous run.
          var lastNumbersL0 = new Dictionary<int, int>();
          var lastNumbersL1 = new Dictionary<int, int>();
          // Step added to the number span in the increase: 2 for KW, 1 otherwise.
          int layerStep = IsKw ? 2 : 1;
          int needleCnt = CachesOfNeedleData[RepeatRowIndex].CurrentNeedleCnt;
          // Start values for the change check, so the first visited row opens a run unless its
          // symbol is Empty and its color key is ushort.MaxValue.
          ushort prevColorKey = ushort.MaxValue;
          SymbolId prevSymbol = SymbolId.Empty;
          ExpandCaData.LayerInfo[] layers = IsKw
                                                ? new[] { ExpandCaData.LayerInfo.Front, ExpandCaData.LayerInfo.Rear }
                                                : new[] { ExpandCaData.LayerInfo.Front };
          // Per reference column, whether a layer change has already been counted on that layer;
          // the first one counts 1 when the pattern starts on that layer.
          bool[] isLayerStartedL0 = new bool[needleCnt];
          bool[] isLayerStartedL1 = new bool[needleCnt];

          for (int rowIndex = FirstEditRowIndex; rowIndex < CachesOfNeedleData.Length; rowIndex++)
          {
              int repetitionCnt = int.MinValue;
              bool isFixRepetition = false;
              Key16 rapportColor = CachesOfNeedleData[rowIndex].ColorFrontCache[rapportColumn];
              rapportSymbol = CachesOfNeedleData[rowIndex].SymbolIdCache[rapportColumn];

              List<VerticalRapport> rapports;
              // Inactive in the rapport column puts the row into the outside list and any other
              // symbol into the inside list. A conditional value gives a fixed repetition count: a
              // symbol value of 2704 gives 4.
              if (rapportSymbol == SymbolId.Inactive)
              {
                  rapports = VerticalRapportsOutside;
              }
              else
              {
                  rapports = VerticalRapportsInside;
                  if (rapportSymbol >= SymbolId.ConditionalDataItemMin && rapportSymbol <= SymbolId.ConditionalDataItemMax)
                  {
                      repetitionCnt = (ushort)rapportSymbol - ConditionalDataItemOffset;
                      isFixRepetition = true;
                  }
              }

              // A new run starts whenever the symbol or the color differs from the previous row,
              // also when the row moves between the outside and inside lists; otherwise the
              // current run grows by this row.
              if (rapportSymbol != prevSymbol || rapportColor.Key != prevColorKey)
              {
                  rapports.Add(new VerticalRapport
                                   {
                                       CaFirstKnitRowIndex = rowIndex,
                                       CaLastKnitRowIndex = rowIndex,
                                       CaRepetitionCnt = repetitionCnt,
                                       IsFixRepetition = isFixRepetition
                                   });
              }
              else
              {
                  rapports.Last().CaLastKnitRowIndex = rowIndex;
              }

              VerticalRapport currentRapport = rapports.Last();
              prevColorKey = rapportColor.Key;
              prevSymbol = rapportSymbol;

              // Visits each color segment once, from left to right, through its reference column.
              int searchPos = 0;
              while (GetNextColorSegment(ref searchPos, out CaSegment caSegment))
              {
                  int referenceColumn = caSegment.CaReferenceColumn;
                  foreach (ExpandCaData.LayerInfo layer in layers)
                  {
                      // -1 marks an absolute number from GetNr; a relative step overwrites it with
                      // 0 or more.
                      int diffNumber = -1;
                      if (!GetNr(referenceColumn, rowIndex, layer, out int number, out bool isCalculatedRowNumber, out bool isAdditionalRow))
                      {
                          if (!GetDiffNr(referenceColumn, rowIndex, layer, out diffNumber, out isAdditionalRow, out bool isLayerIncrement))
                          {
                              continue;
                          }

                          // A layer-change step counts 1 the first time in this column when the
                          // layer is the pattern's starting layer, and 2 otherwise.
                          if (isLayerIncrement)
                          {
                              bool[] isLayerStarted = layer == ExpandCaData.LayerInfo.Front ? isLayerStartedL0 : isLayerStartedL1;
                              KwLayer startLayer = layer == ExpandCaData.LayerInfo.Front ? KwLayer.L0 : KwLayer.L1;
                              diffNumber = !isLayerStarted[referenceColumn] && FirstRowLayerInPattern == startLayer ? 1 : 2;
                              isLayerStarted[referenceColumn] = true;
                          }
                      }

                      // Numbers taken from alternativeNumbers are not the column's own and are
                      // left out of the rapport.
                      if (isCalculatedRowNumber)
                      {
                          continue;
                      }

                      var rapportData = currentRapport.CaVerticalRapportData.FirstOrDefault(rapport => rapport.ReferenceColumn == referenceColumn);
                      if (rapportData == null)
                      {
                          rapportData = new VerticalRapport.VerticalRapportData { ReferenceColumn = referenceColumn };
                          currentRapport.CaVerticalRapportData.Add(rapportData);
                      }

                      var lastNumbers = layer == ExpandCaData.LayerInfo.Front ? lastNumbersL0 : lastNumbersL1;
                      // A step of 0 repeats the column's last number, or gives 1 when the column
                      // had none yet.
                      if (diffNumber == 0)
                      {
                          if (!lastNumbers.TryGetValue(referenceColumn, out number))
                          {
                              number = 1;
                              lastNumbers.Add(referenceColumn, number);
                          }
                      }
                      else if (diffNumber > 0)
                      {
                          lastNumbers.TryGetValue(referenceColumn, out int lastNumber);
                          number = lastNumber + diffNumber;
                          lastNumbers[referenceColumn] = number;
                      }
                      else
                      {
                          lastNumbers[referenceColumn] = number;
                      }

                      // Each distinct number updates min, max and increase once: numbers 3 then 5
                      // in a CA that is not KW give min 3, max 5 and increase 5 - 3 + 1 = 3.
                      if (layer == ExpandCaData.LayerInfo.Front)
                      {
                          if (!rapportData.NumbersL0.Contains(number))
                          {
                              rapportData.NumbersL0.Add(number);
                              rapportData.CaMinNumberL0 = Math.Min(rapportData.CaMinNumberL0, number);
                              rapportData.CaMaxNumberL0 = Math.Max(rapportData.CaMaxNumberL0, number);
                              rapportData.IncreaseL0 = rapportData.CaMaxNumberL0 - rapportData.CaMinNumberL0 + layerStep;
                          }
                      }
                      else
                      {
                          if (!rapportData.NumbersL1.Contains(number))
                          {
                              rapportData.NumbersL1.Add(number);
                              rapportData.CaMinNumberL1 = Math.Min(rapportData.CaMinNumberL1, number);
                              rapportData.CaMaxNumberL1 = Math.Max(rapportData.CaMaxNumberL1, number);
                              rapportData.IncreaseL1 = rapportData.CaMaxNumberL1 - rapportData.CaMinNumberL1 + layerStep;
                          }
                      }
                  }
              }
          }
      }


    /// <summary>
    /// Sind in diesem CA Zahlenspalten vorhanden?
    /// </summary>
    /// <param name="referenceColumn"></param>
    /// <param name="rowIndex">Index der Strickrow im CA</param>
    /// <param name="layerInfo">Auswahl der Schicht: front, rear</param>
    /// <param name="number">Rennummer</param>
    /// <param name="isCalculatedRowNumber">handelt es sich um eine berechnete Rennummer</param>
    /// <param name="isAdditionalRow">handelt es sich um einen Eintrag aus einer lokalen Ergänzung</param>
    /// <returns>false, wenn es keine spezifische Rennummer gibt (bei inkrementeller Zählung)</returns>
    public bool GetNr(int referenceColumn, int rowIndex, ExpandCaData.LayerInfo layerInfo, out int number,
                      out bool isCalculatedRowNumber, out bool isAdditionalRow)
      {
          // Defaults for every early return: no number, not an additional row, not calculated.
          number = -1;
          isAdditionalRow = false;
          isCalculatedRowNumber = false;
          // Only a single layer can be decoded; Undefined or combined flags give false.
          if (layerInfo != ExpandCaData.LayerInfo.Front && layerInfo != ExpandCaData.LayerInfo.Rear)
          {
              return false;
          }

          SymbolId tmpNumber = CachesOfNeedleData[rowIndex].SymbolIdCache[referenceColumn];
          // Inactive carries no number.
          if (tmpNumber == SymbolId.Inactive)
          {
              return false;
          }

          // Front decodes the plain, first-layer, additional and layer-0 additional ranges, each
          // number being the offset from its range start, so NumberStitchesMin + 12 gives 12. A
          // symbol outside these ranges leaves the number at -1.
          if (layerInfo == ExpandCaData.LayerInfo.Front)
          {
              if (tmpNumber >= SymbolId.NumberStitchesMin && tmpNumber <= SymbolId.NumberStitchesMax)
              {
                  number = tmpNumber - SymbolId.NumberStitchesMin;
              }
              else if (tmpNumber >= SymbolId.FirstNumberStitchesMin && tmpNumber <= SymbolId.FirstNumberStitchesMax)
              {
                  number = tmpNumber - SymbolId.FirstNumberStitchesMin;
              }
              else if (tmpNumber >= SymbolId.AdditionalRowMin && tmpNumber <= SymbolId.AdditionalRowMax)
              {
                  isAdditionalRow = true;
                  number = tmpNumber - SymbolId.AdditionalRowMin;
              }
              else if (tmpNumber >= SymbolId.AdditionalRowLayer0Min && tmpNumber <= SymbolId.AdditionalRowLayer0Max)
              {
                  isAdditionalRow = true;
                  number = tmpNumber - SymbolId.AdditionalRowLayer0Min;
              }
          }
          else
          {
              // Rear decodes the second-layer and layer-1 additional ranges in place of the
              // first-layer ones.
              if (tmpNumber >= SymbolId.NumberStitchesMin && tmpNumber <= SymbolId.NumberStitchesMax)
              {
                  number = tmpNumber - SymbolId.NumberStitchesMin;
              }
              else if (tmpNumber >= SymbolId.SecondNumberStitchesMin && tmpNumber <= SymbolId.SecondNumberStitchesMax)
              {
                  number = tmpNumber - SymbolId.SecondNumberStitchesMin;
              }
              else if (tmpNumber >= SymbolId.AdditionalRowMin && tmpNumber <= SymbolId.AdditionalRowMax)
              {
                  isAdditionalRow = true;
                  number = tmpNumber - SymbolId.AdditionalRowMin;
              }
              else if (tmpNumber >= SymbolId.AdditionalRowLayer1Min && tmpNumber <= SymbolId.AdditionalRowLayer1Max)
              {
                  isAdditionalRow = true;
                  number = tmpNumber - SymbolId.AdditionalRowLayer1Min;
              }
          }

          // A number of 0 defers to a substitute: if CompleteRowNumbers stored one for this
          // column, row and layer, it is returned and flagged as calculated.
          if (number == 0 && this.alternativeNumbers.TryGetValue(new PosInCa { Pos = new Position<int> { X = referenceColumn, Y = rowIndex }, Layer = layerInfo }, out int num))
          {
              number = num;
              isCalculatedRowNumber = true;
          }

          // 0 without a substitute and -1 both count as no number.
          return number > 0 ;
      }

      /// <summary>
      ///     Sind in diesem CA Zahlenspalten vorhanden?
      /// </summary>
      /// <param name="referenceColumn"></param>
      /// <param name="rowIndex">Index der Strickrow im CA</param>
      /// <param name="layerInfo">Auswahl der Schicht: front, rear</param>
      /// <param name="diffNumber"></param>
      /// <param name="isAdditionalRow">handelt es sich um einen Eintrag aus einer lokalen Ergänzung</param>
      /// <param name="isLayerIncrement"></param>
      /// <returns>false, wenn es keine spezifische Rennummer gibt (bei inkrementeller Zählung)</returns>
      public bool GetDiffNr(int referenceColumn, int rowIndex, ExpandCaData.LayerInfo layerInfo, out int diffNumber, out bool isAdditionalRow, out bool isLayerIncrement)
      {
          // Same contract as GetNr, but for relative symbols; a step of -1 means none was found.
          diffNumber = -1;
          isAdditionalRow = false;
          isLayerIncrement = false;
          if (layerInfo != ExpandCaData.LayerInfo.Front && layerInfo != ExpandCaData.LayerInfo.Rear)
          {
              return false;
          }

          SymbolId tmpNumber = CachesOfNeedleData[rowIndex].SymbolIdCache[referenceColumn];
          if (tmpNumber == SymbolId.Inactive)
          {
              return false;
          }

          if (layerInfo == ExpandCaData.LayerInfo.Front)
          {
              // The step is the offset from the range start: IncreaseMin + 2 gives 2.
              if (tmpNumber >= SymbolId.IncreaseMin && tmpNumber <= SymbolId.IncreaseMax)
              {
                  diffNumber = tmpNumber - SymbolId.IncreaseMin;
              }
              else if (tmpNumber >= SymbolId.FirstIncreaseMin && tmpNumber <= SymbolId.FirstIncreaseMax)
              {
                  // The last value of the first-layer increase range marks a layer change: step 2
                  // with isLayerIncrement set, which callers replace by 1 or 2 depending on the
                  // column's layer history.
                  if (tmpNumber == SymbolId.FirstIncreaseMax)
                  {
                      isLayerIncrement = true;
                      diffNumber = 2;
                  }
                  else
                  {
                      diffNumber = tmpNumber - SymbolId.FirstIncreaseMin;
                  }
              }
              else if (tmpNumber >= SymbolId.IncreaseAddMin && tmpNumber <= SymbolId.IncreaseAddMax)
              {
                  // The add ranges mark the step as belonging to an additional row.
                  isAdditionalRow = true;
                  diffNumber = tmpNumber - SymbolId.IncreaseAddMin;
              }
              else if (tmpNumber >= SymbolId.FirstIncreaseAddMin && tmpNumber <= SymbolId.FirstIncreaseAddMax)
              {
                  isAdditionalRow = true;
                  if (tmpNumber == SymbolId.FirstIncreaseAddMax)
                  {
                      isLayerIncrement = true;
                      diffNumber = 2;
                  }
                  else
                  {
                      diffNumber = tmpNumber - SymbolId.FirstIncreaseAddMin;
                  }
              }
          }
          else
          {
              // Rear mirrors Front with the second-layer increase ranges.
              if (tmpNumber >= SymbolId.IncreaseMin && tmpNumber <= SymbolId.IncreaseMax)
              {
                  diffNumber = tmpNumber - SymbolId.IncreaseMin;
              }
              else if (tmpNumber >= SymbolId.SecondIncreaseMin && tmpNumber <= SymbolId.SecondIncreaseMax)
              {
                  if (tmpNumber == SymbolId.SecondIncreaseMax)
                  {
                      isLayerIncrement = true;
                      diffNumber = 2;
                  }
                  else
                  {
                      diffNumber = tmpNumber - SymbolId.SecondIncreaseMin;
                  }
              }
              else if (tmpNumber >= SymbolId.IncreaseAddMin && tmpNumber <= SymbolId.IncreaseAddMax)
              {
                  isAdditionalRow = true;
                  diffNumber = tmpNumber - SymbolId.IncreaseAddMin;
              }
              else if (tmpNumber >= SymbolId.SecondIncreaseAddMin && tmpNumber <= SymbolId.SecondIncreaseAddMax)
              {
                  isAdditionalRow = true;
                  if (tmpNumber == SymbolId.SecondIncreaseAddMax)
                  {
                      isLayerIncrement = true;
                      diffNumber = 2;
                  }
                  else
                  {
                      diffNumber = tmpNumber - SymbolId.SecondIncreaseAddMin;
                  }
              }
          }

          // A step of 0 is accepted here, unlike a number of 0 in GetNr.
          return diffNumber >= 0;
      }

      /// <summary>
      ///     checke, ob im angegebenen CA ein bestimmter Attribut-Eintrag vorhanden ist
      /// </summary>
      /// <param name="attrib">Filter</param>
      /// <param name="fromPos">ab der Spalte fromPos</param>
      /// <param name="cntPos">Anzahl der zu prüfenden Spalten</param>
      /// <param name="rowIndex">Index der Reihe im CA</param>
      /// <param name="isStitchLengthSet">Maschenlänge eingegeben</param>
      /// <returns></returns>
      public bool IsDataInArea(CaAttribs attrib, int fromPos, int cntPos, int rowIndex, out bool isStitchLengthSet)
      {
          // Scans columns fromPos through fromPos + cntPos - 1 of one row. Each requested
          // attribute group is tested until the first hit; the scan stops early only once data has
          // been found and a stitch length has been seen, so isStitchLengthSet covers every column
          // scanned up to then. A cntPos of 0 returns false.
          isStitchLengthSet = false;
          bool isDataInArea = false;
          for (int j = 0; j < cntPos; j++)
          {
              int pos = fromPos + j;
              if (isDataInArea == false)
              {
                  // Begin or end of loop sinking: both beds are Inactive at this needle.
                  if (0 < (attrib & CaAttribs.BeginOrEndOfLoopSinkingData) &&
                      CachesOfNeedleData[rowIndex].NaFrontCache[pos] == NeedleActionId.Inactive &&
                      CachesOfNeedleData[rowIndex].NaRearCache[pos] == NeedleActionId.Inactive)
                  {
                      isDataInArea = true;
                  }
              }

              if (isDataInArea == false)
              {
                  // Knit data: a front color, a knitting action on either bed, or a Not action.
                  if (0 < (attrib & CaAttribs.KnitData))
                  {
                      if (CachesOfNeedleData[rowIndex].ColorFrontCache[pos].Key != 0)
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && NeedleActionIdExtensionInData.IsKnitting(CachesOfNeedleData[rowIndex].NaFrontCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && NeedleActionIdExtensionInData.IsKnitting(CachesOfNeedleData[rowIndex].NaRearCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && 
                          (   CachesOfNeedleData[rowIndex].NaFrontCache[pos] == NeedleActionId.Not
                           || CachesOfNeedleData[rowIndex].NaRearCache[pos] == NeedleActionId.Not))
                      {
                          isDataInArea = true;
                      }
                  }
              }

              if (isDataInArea == false)
              {
                  // Transfer data: a symbol listed in SymbolIdsForTransfer, a transfer action on
                  // either bed, or a Not action.
                  if (0 < (attrib & CaAttribs.TransferData))
                  {
                      if (this.SymbolIdsForTransfer.Contains(CachesOfNeedleData[rowIndex].SymbolIdCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && NeedleActionIdExtensionInData.IsTransfer(CachesOfNeedleData[rowIndex].NaFrontCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && NeedleActionIdExtensionInData.IsTransfer(CachesOfNeedleData[rowIndex].NaRearCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && 
                          (   CachesOfNeedleData[rowIndex].NaFrontCache[pos] == NeedleActionId.Not
                           || CachesOfNeedleData[rowIndex].NaRearCache[pos] == NeedleActionId.Not))
                      {
                          isDataInArea = true;
                      }

                  }
              }

              if (isDataInArea == false)
              {
                  // A cast-off or loop-sinking action on either bed.
                  if (0 < (attrib & CaAttribs.LoopSinkingAndCastOffData))
                  {
                      if (NeedleActionIdExtensionInData.IsCastOffLoopSinking(CachesOfNeedleData[rowIndex].NaFrontCache[pos]))
                      {
                          isDataInArea = true;
                      }

                      if (isDataInArea == false && NeedleActionIdExtensionInData.IsCastOffLoopSinking(CachesOfNeedleData[rowIndex].NaRearCache[pos]))
                      {
                          isDataInArea = true;
                      }
                  }
              }

              if (isDataInArea == false)
              {
                  // A RepeatRowColumn symbol counts as rapport data.
                  if (0 < (attrib & CaAttribs.RapportData) &&
                      CachesOfNeedleData[rowIndex].SymbolIdCache[pos] == SymbolId.RepeatRowColumn)
                  {
                      isDataInArea = true;
                  }
              }

              if (isDataInArea == false)
              {
                  // A hooks transfer on either bed.
                  if (0 < (attrib & CaAttribs.HooksTransferToFrontAndToRear))
                  {
                      if (CachesOfNeedleData[rowIndex].NaFrontCache[pos] == NeedleActionId.HooksTransfer)
                      {
                          isDataInArea = true;
                      }

                      if (CachesOfNeedleData[rowIndex].NaRearCache[pos] == NeedleActionId.HooksTransfer)
                      {
                          isDataInArea = true;
                      }
                  }
              }

              if (isDataInArea == false)
              {
                  // A nonzero warp yarn color key.
                  if (0 < (attrib & CaAttribs.WarpData))
                  {
                      if (this.CachesOfNeedleData[rowIndex].WarpYcColorCache[pos].Key != 0)
                      {
                          isDataInArea = true;
                      }
                  }
              }

              // != binds tighter than |, so each line ORs in whether that bed has a stitch length
              // key at this needle.
              isStitchLengthSet = isStitchLengthSet | CachesOfNeedleData[rowIndex].StitchLengthFrontCache[pos].Key != 0;
              isStitchLengthSet = isStitchLengthSet | CachesOfNeedleData[rowIndex].StitchLengthRearCache[pos].Key != 0;
              if (isDataInArea && isStitchLengthSet)
              {
                  break;
              }
          }

          return isDataInArea;
      }

      private void EvaluateIfKnitDataInRows()
      {
            // Both flag arrays get one entry per row.
            this.CacheIfKnitRow = new bool[this.CachesOfNeedleData.Length];
            this.CacheIfS0Row = new bool[this.CachesOfNeedleData.Length];

            for (int rowIndex = 0; rowIndex < this.CachesOfNeedleData.Length; rowIndex++)
            {
                // Rows up to and including the search row never count as knit or S0 rows.
                if(rowIndex <= this.SearchRowIndex)
                {
                    this.CacheIfKnitRow[rowIndex] = false;
                    this.CacheIfS0Row[rowIndex] = false;
                }
                else
                {
                    bool hasKnitData = false;
                    foreach (var colorSegment in this.Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.ColorSegment))
                    {
                        bool start;
                        // A row is a knit row as soon as one color segment has knit data and no
                        // transfer data in its color columns.
                        if (this.IsDataInArea(CaAttribs.KnitData, colorSegment.CaColorColumns.Start, colorSegment.CaColorColumns.Count, rowIndex, out start))
                        {
                            if (!this.IsDataInArea(CaAttribs.TransferData, colorSegment.CaColorColumns.Start, colorSegment.CaColorColumns.Count, rowIndex, out start))
                            {
                                // eine Zeile mit Strickvorgängen und ohne Durchwirk- oder Durchziehvorgänge
                                hasKnitData = true;
                                break;
                            }
                        }
                    }
                    this.CacheIfKnitRow[rowIndex] = hasKnitData;

                    // The knitting-system entry may be null; only a present entry with
                    // ZickZackFeeder marks the row.
                    this.CacheIfS0Row[rowIndex] =
                        this.CachesOfControlData[rowIndex].ControlDataBaseRws[KnittingSystemIndex] != null
                        && ((IControlDataKnittingSystemRw)this
                            .CachesOfControlData[rowIndex]
                            .ControlDataBaseRws[KnittingSystemIndex])
                        .KnittingSystemInstruction == IControlDataEnums.KnittingSystem.ZickZackFeeder;

                }
            }
      }

      private void GetPlaceHolderColorsInCa()
      {
          // Only the search row's front colors in the color columns are examined.
          this.PlaceHolderColors = new List<CaPlaceHolderColor>();
          int searchPos = 0;
          byte actFormPieceNumber = 0;
          byte actMultiPieceNumber = 0;
          int actShapeAreaIndexL0 = -1;
          int actShapeAreaIndexL1 = -1;
          int positionInCaShapeArea = 0;
          while (GetNextColorSegment(ref searchPos, out CaSegment caSegment))
          {
              // A color segment in another form piece, multi piece or shape area restarts the
              // position count at 0.
              if (  actFormPieceNumber != caSegment.CaFormPieceNumber 
                 || actMultiPieceNumber != caSegment.CaMultiPieceNumber 
                 || actShapeAreaIndexL0 != caSegment.CaShapeAreaIndexInFabricPieceL0 
                 || actShapeAreaIndexL1 != caSegment.CaShapeAreaIndexInFabricPieceL1)
              {
                  positionInCaShapeArea = 0;
                  actFormPieceNumber = caSegment.CaFormPieceNumber;
                  actMultiPieceNumber = caSegment.CaMultiPieceNumber;
                  actShapeAreaIndexL0 = caSegment.CaShapeAreaIndexInFabricPieceL0;
                  actShapeAreaIndexL1 = caSegment.CaShapeAreaIndexInFabricPieceL1;
              }

              for (int colorPos = caSegment.CaColorColumns.Start; colorPos < caSegment.CaColorColumns.Start + caSegment.CaColorColumns.Count; colorPos ++)
              {
                  var currentColor = CachesOfNeedleData[SearchRowIndex].ColorFrontCache[colorPos];
                  
                  // A placeholder color is recorded once per area: the same key seen again in the
                  // same area, even in another segment, is skipped and does not advance the
                  // position.
                  if (currentColor.GetTableColorType() == TableColorTypes.PlaceHolderColor && this.PlaceHolderColors.Any(placeHolderColor => placeHolderColor.FormPieceNumber == caSegment.CaFormPieceNumber && placeHolderColor.MultiPieceNumber == caSegment.CaMultiPieceNumber && placeHolderColor.ShapeAreaIndexL0 == caSegment.CaShapeAreaIndexInFabricPieceL0 && placeHolderColor.ShapeAreaIndexL1 == caSegment.CaShapeAreaIndexInFabricPieceL1 && placeHolderColor.PlaceHolderColor.Key == currentColor.Key) == false)
                  {
                      var newCaPlaceHolderColor = new CaPlaceHolderColor { FormPieceNumber = caSegment.CaFormPieceNumber, 
                                                                           MultiPieceNumber = caSegment.CaMultiPieceNumber, 
                                                                           ShapeAreaIndexL0 = caSegment.CaShapeAreaIndexInFabricPieceL0, 
                                                                           ShapeAreaIndexL1 = caSegment.CaShapeAreaIndexInFabricPieceL1, 
                                                                           PlaceHolderColor = currentColor,
                                                                           PositionInCaShapeArea = positionInCaShapeArea
                                                                                       };
                      this.PlaceHolderColors.Add(newCaPlaceHolderColor);
                      positionInCaShapeArea++;
                  }
              }

          }
      }


      private void CalculateAlternativeRowNumber(CaShapeArea currentShapeArea,
                                                         ExpandCaData.LayerInfo missedLayerInfo, 
                                                         int rowIndex, 
                                                         int column, 
                                                         int lastRowNrInColumn,
                                                         out int ersatzRowNr,
                                                         out ExpandCaData.LayerInfo setLayer,
                                                         out bool doSetRowNrZero)
      {
          // Die Zählnummern für die Spicken sind nicht voneinander unabhägig, sondern stehen in vertikalem Zusammenhang - falls runtergebrochen wird.
          // In dem Fall (Rückseite expliziter Art) soll die Spicke im selben Rapport gesucht werden - in einem anderen Muster kann die Stitzung anders gezählt sein während das bild 1:1-durchgezogen wird.
          // ersatzRowNr ist initial auf einen ungültigen Wert gesetzt, so bleibt derWert auch bei Fehler bestehen
          ersatzRowNr = -1;
          setLayer = ExpandCaData.LayerInfo.Undefined;
          doSetRowNrZero = false;

          // Two passes over the areas of the missing layer: first areas in the same fabric piece
          // (same multi and form number), then areas in other pieces. The first suitable area ends
          // the search.
          bool isSameFabricPiece = true;
          bool doLoop = true;
          while (doLoop)
          {
              // in der Formspalte enthaltenden Shape-Area
              foreach (var shapeAreasOfOneFabricPiece in missedLayerInfo == ExpandCaData.LayerInfo.Front
                                                             ? this.CaShapeAreasByFabricPieceL0
                                                             : this.CaShapeAreasByFabricPieceL1)
              {
                  foreach (var foundShapeArea in shapeAreasOfOneFabricPiece)
                  {
                      // The area being completed never serves as its own source.
                      if (foundShapeArea == currentShapeArea)
                      {
                          continue;
                      }

                      bool isMatching = (    isSameFabricPiece 
                                          && foundShapeArea.CaMultiPieceNumber == currentShapeArea.CaMultiPieceNumber
                                          && foundShapeArea.CaFormPieceNumber == currentShapeArea.CaFormPieceNumber) 
                                        || (    !isSameFabricPiece 
                                             && (   foundShapeArea.CaMultiPieceNumber != currentShapeArea.CaMultiPieceNumber
                                                 || foundShapeArea.CaFormPieceNumber != currentShapeArea.CaFormPieceNumber));
                      
                      if (isMatching)
                      {
                          // A positive number from a neighbour yields a substitute through
                          // CreateAlternativeRowNumber and asks the caller to mark the cell.
                          if (foundShapeArea.RowNumberUsed > 0)
                          {
                              PosInCa keyPosition = new PosInCa { Pos = new Position<int> { X = column, Y = rowIndex }, Layer = missedLayerInfo };
                              ersatzRowNr = CreateAlternativeRowNumber(keyPosition,
                                                                       isSameFabricPiece,
                                                                       foundShapeArea.RowNumberUsed,
                                                                       lastRowNrInColumn);
                              doSetRowNrZero = true;
                              setLayer |= missedLayerInfo;
                              doLoop = false;
                              break;
                          }

                          // A neighbour numbered 0 also ends the search and asks for the mark, but
                          // supplies no substitute; neighbours still at -1 have nothing in this
                          // row and are passed over.
                          if (foundShapeArea.RowNumberUsed == 0)
                          {
                              doSetRowNrZero = true;
                              setLayer |= missedLayerInfo;
                              doLoop = false;
                              break;
                          }
                      }
                  }

                  // Leaves the outer loop as soon as the inner one has found an area.
                  if (!doLoop)
                  {
                      break;
                  }
              }

              // After the second pass the search ends with whatever was found.
              if (!isSameFabricPiece)
              {
                  break;
              }

              isSameFabricPiece = false;
          }
      }

      private int CreateAlternativeRowNumber(PosInCa keyPosition, bool isSameFabricPiece, int lastRowNrInFabricPiece, int lastRowNrInColumn)
      {
          // A position keeps its first substitute; asking again returns -1, which the caller does
          // not store.
          if (this.alternativeNumbers.ContainsKey(keyPosition))
          {
              return -1;
          }

          int val = -1;

          // Within the same fabric piece the neighbour's number wins, then the column's own last
          // number; across pieces the column's last number wins. Neighbour 9 and column 7 give 9
          // for the same piece and 7 for another; with column 0 both give 9.
          if (isSameFabricPiece)
          {
              if (0 < lastRowNrInFabricPiece)
              {
                  val = lastRowNrInFabricPiece;
              }
              else if (0 < lastRowNrInColumn)
              {
                  val = lastRowNrInColumn;
              }
          }
          else
          {
              val = 0 < lastRowNrInColumn ? lastRowNrInColumn : lastRowNrInFabricPiece;
          }

          // Only positive values are stored, so GetNr never returns a substitute of 0 or below.
          if (0 < val)
          {
              this.alternativeNumbers.Add(keyPosition, val);
          }

          return val;
      }

      #region Segementhilfmethoden

      public bool GetNextColorSegment(ref int caSearchPos, out CaSegment nextCaSegment)
      {
          // Copied to a local because a ref parameter cannot be captured by the lambda below.
          var currentPos = caSearchPos;
          // First color segment in list order whose reference column lies at or after the search
          // position.
          nextCaSegment = this.Segments.FirstOrDefault(segment => segment.CaSegmentKind == CaSegmentKind.ColorSegment && !(segment.CaReferenceColumn < currentPos));
          if (nextCaSegment == null)
          {
              return false;
          }
          // Moves the position past the segment's color columns: reference 12 with color columns
          // 13 to 19 leaves it at 20, so the next call finds the following segment.
          caSearchPos = nextCaSegment.CaColorColumns.Start + nextCaSegment.CaColorColumns.Count;
          return true;
      }

      public bool FindColorSegment(int caSearchPos, out CaSegment caSegment)
      {
          // Takes the first segment in list order, of any kind, whose span from the reference
          // column to the end of its color columns contains the position.
          caSegment =this.Segments.FirstOrDefault(segment => segment.CaReferenceColumn <= caSearchPos && segment.CaColorColumns.Start + segment.CaColorColumns.Count > caSearchPos);
          return caSegment != null;
      }

      public HashSet<Key16> DoRefreshSearchColors(CaSegment caSegment, ITableRefJacquard tableJacquard, out JKey16 jacKey)
      {
          // Same rule as in EvaluateSegments, but against the given table and without changing the
          // segment: jacquard colors from the table entry, otherwise the search-row front colors
          // of the color columns.
          HashSet<Key16> searchColors = new HashSet<Key16>();
          jacKey = this.CachesOfNeedleData[SearchRowIndex].JacKeyCache[caSegment.CaColorColumns.Start];
          if (jacKey.Key > 0)
          {
              Key16 unFlaggedKey = jacKey.UnFlaggedKey;

              // die Kette des Jacquardmusterkorbes verwenden
              searchColors = tableJacquard[unFlaggedKey].ColorSequence1Items.Select(item => item.ColorKey).ToHashSet();
          }
          else
          {
              for (int i = caSegment.CaColorColumns.Start; i < caSegment.CaColorColumns.Start + caSegment.CaColorColumns.Count; i++)
              {
                  var currentColor = this.CachesOfNeedleData[SearchRowIndex].ColorFrontCache[i];
                  searchColors.Add(currentColor);
              }
          }

          return searchColors;
      }

      #endregion

      #region CloneData

      /// <summary>
      /// Plans a clone whose bind-off areas are widened or narrowed to the widths in bindOffOrder.
      /// The first part checks each order and computes how many extra vertical repetitions each
      /// loop needs. The second part walks every source row and emits copy spans, placing extra
      /// copies of repeat rows into rows inserted below each loop and shifting columns by the width
      /// change and the racking. destNeedleCnt returns the destination width.
      /// </summary>
      public List<List<CopySpanData>> CreateBindOffCloneData(List<BindOffChangeOrder> bindOffOrder, out int destNeedleCnt)
      {
          var caRowCnt = this.CachesOfNeedleData.Length;
          var caWidth = this.CachesOfNeedleData[0].CurrentNeedleCnt;
          // Number of distinct vertical loop ids among all repeat ranges. The array below is
          // indexed by loop id, so ids are expected to run from 0 without gaps.
          int currentCaVerticalRepetitionCnt = this.Segments.SelectMany(cs => cs.RepeatRanges).GroupBy(rr => rr.VerticalLoopId).Count();
          CaCloneData.VerticalRepeatRange[] verticalRepeatRanges = new CaCloneData.VerticalRepeatRange[currentCaVerticalRepetitionCnt];
          for (int currentLoop = 0; currentLoop < currentCaVerticalRepetitionCnt; currentLoop++)
          {
              // Per loop, the EndRepetitionRow ranges give the height of one inserted repetition
              // and the EndRepetition ranges the row where insertion starts. Both lists are sorted
              // by start row and their first entry is used, so a loop without either kind throws.
              List<CaSegment.RepeatRange> changeRanges =
                  this.Segments.SelectMany(cs =>
                                               cs.RepeatRanges.Where(rr =>
                                                                         rr.VerticalLoopId == currentLoop &&
                                                                         rr.RepeatRangeKind ==
                                                                         EndRepetitionRow)).ToList();
              List<CaSegment.RepeatRange> endRanges =
                  this.Segments.SelectMany(cs =>
                                               cs.RepeatRanges.Where(rr =>
                                                                         rr.VerticalLoopId == currentLoop &&
                                                                         rr.RepeatRangeKind ==
                                                                         EndRepetition)).ToList();
              changeRanges.Sort((a, b) => a.VerticalSpan.Start - b.VerticalSpan.Start);
              endRanges.Sort((a, b) => a.VerticalSpan.Start - b.VerticalSpan.Start);
              verticalRepeatRanges[currentLoop] = new VerticalRepeatRange
                                                      {
                                                          LowerEndRangeRowIndex = endRanges.First().VerticalSpan.Start,
                                                          PossibleChangeRowCnt = changeRanges.First().VerticalSpan.Count,
                                                          CntChangeRepeatRanges = int.MinValue
                                                      };
          }

          // Sum of all width changes, added to the source width at the end.
          int cntChangeAllColumns = 0;

          foreach (BindOffChangeOrder orderRow in bindOffOrder)
          {
              // An order whose start column lies in no segment, or in a segment without repeat
              // ranges, is ignored.
              if (this.FindColorSegment(orderRow.StartColumnInCa, out CaSegment caSegment))
              {
                  if (caSegment.RepeatRanges.Count == 0)
                  {
                      continue;
                  }

                  // cntCaColumns is what GetCntColorColumns reports for the simple repetition
                  // columns; together with the searched repeat columns it forms the current width
                  // of the area.
                  int cntCaColumns =
                      caSegment.GetCntColorColumns(
                                                  (Key16)0,
                                                  CaSegment.ColorColumnKind.SimpleRepetitionLeft |
                                                  CaSegment.ColorColumnKind.SimpleRepetitionRight);
                  int cntSearchedColumns = orderRow.RepeatSymbolSpan.Count;
                  int currentColWidth = cntCaColumns + cntSearchedColumns;
                  // The checks apply only when a target width is given; each failure turns the
                  // order off and records an error code, but later checks still run.
                  if (orderRow.DestColumnCntInPattern > 0)
                  {
                      // The target cannot be narrower than the simple repetition columns.
                      if (orderRow.DestColumnCntInPattern < cntCaColumns)
                      {
                          orderRow.DoChange = false;
                          orderRow.ErrorCodes.Add(ProcessUnitExpandCa.ErrorCodeBindOff.PatternWidthMinSimpleRepetitionCnt);
                      }

                      var rangeMarkToColor = caSegment.RepeatRanges.First(rr => rr.RepeatRangeKind == StartRepetitionRow);
                      // Nor narrower than the first StartRepetitionRow range of the segment; First
                      // throws when the segment has none.
                      if (orderRow.DestColumnCntInPattern < rangeMarkToColor.HorizontalSpan.Count)
                      {
                          orderRow.DoChange = false;
                          orderRow.ErrorCodes.Add(ProcessUnitExpandCa.ErrorCodeBindOff.PatternWidthMinStartRangeCnt);
                      }

                      // Widening needs repeat columns to copy.
                      if (cntSearchedColumns == 0 && orderRow.DestColumnCntInPattern > cntCaColumns)
                      {
                          orderRow.DoChange = false;
                          orderRow.ErrorCodes.Add(ProcessUnitExpandCa.ErrorCodeBindOff.NoRepeatColumnsFound);
                      }
                  }

                  // Width change of the area, 0 for an order that was turned off: 4 simple
                  // columns, 6 searched columns and target 16 give 16 - 10 = 6.
                  orderRow.ChangeColumnCntOfSegment = orderRow.DoChange
                                                          ? orderRow.DestColumnCntInPattern - currentColWidth : 0;
                  cntChangeAllColumns += orderRow.ChangeColumnCntOfSegment;


                  // For each loop the segment takes part in, the number of extra repetitions
                  // follows from the bind-off kind of its StartRepetition range.
                  for (int currentLoop = 0; currentLoop < currentCaVerticalRepetitionCnt; currentLoop++)
                  {
                      var hasPatternRange =
                          caSegment.RepeatRanges.FirstOrDefault(rr => rr.VerticalLoopId == currentLoop &&
                                                                      rr.RepeatRangeKind ==
                                                                      StartRepetition);
                      if (hasPatternRange != null)
                      {
                          var endRange =
                              caSegment.RepeatRanges.FirstOrDefault(rr => rr.VerticalLoopId == currentLoop &&
                                                                          rr.RepeatRangeKind ==
                                                                          EndRepetition);

                          // Rechnungen wegen XOffset checken
                          if (hasPatternRange.BindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                          {
                              // Fast bind-off widths must fill whole racking steps: target 40 with
                              // start racking 4 and end racking 4 gives (40 - 4 - 4) % 4 = 0,
                              // which passes.
                              if ((orderRow.DestColumnCntInPattern - Math.Abs(hasPatternRange.AmountOfRelativRacking) - Math.Abs(endRange.AmountOfRelativRacking)) % Math.Abs(hasPatternRange.AmountOfRelativRacking) != 0)
                              {
                                  orderRow.ErrorCodes.Add(ProcessUnitExpandCa.ErrorCodeBindOff.WidthDependsOnXOffset);
                              }
                          }
                          else
                          {
                              // Normal bind-off widths must change by whole XOffset steps; a
                              // change of 6 with XOffset 4 leaves 2 and is reported.
                              if ((orderRow.ChangeColumnCntOfSegment % hasPatternRange.XOffset) != 0)
                              {
                                  orderRow.ErrorCodes.Add(ProcessUnitExpandCa.ErrorCodeBindOff.WidthDependsOnXOffset);
                              }
                          }

                          // The StartRepetition range must span as many rows as the loop's
                          // EndRepetitionRow range, because the inserted rows are sized by that
                          // height.
                          if (hasPatternRange.VerticalSpan.Count != verticalRepeatRanges[currentLoop].PossibleChangeRowCnt)
                          {
                              throw new Exception("Fehler beim Erstellen eines Abkettel-Clones!");
                          }

                          int changeRangeCnt;
                          if (hasPatternRange.BindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                          {
                              // Fast: (40 - 4 - 4) / 4 - 2 = 6 with the numbers above. Normal:
                              // change / |XOffset|, so 6 / 2 = 3.
                              changeRangeCnt =
                                  (orderRow.DestColumnCntInPattern - Math.Abs(hasPatternRange.AmountOfRelativRacking) -
                                   Math.Abs(endRange.AmountOfRelativRacking)) /
                                  Math.Abs(hasPatternRange.AmountOfRelativRacking) - 2;
                          }
                          else
                          {
                              changeRangeCnt = (orderRow.ChangeColumnCntOfSegment) /
                                               Math.Abs(hasPatternRange.XOffset);
                          }

                          // The loop gets the largest count over all orders, since all segments
                          // share the inserted rows.
                          verticalRepeatRanges[currentLoop].CntChangeRepeatRanges = Math.Max(
                                  verticalRepeatRanges[currentLoop].CntChangeRepeatRanges, changeRangeCnt);
                      }
                  }
              }
          }

          // Destination width is the source width plus all width changes.
          destNeedleCnt = caWidth + cntChangeAllColumns;
          int destRowCnt = caRowCnt;
          foreach(var verticalRange in verticalRepeatRanges)
          {
              // Each loop adds its count times the repetition height; unset or negative counts add
              // nothing. Two extra repetitions of three rows add 6 rows.
              destRowCnt += Math.Max(0, verticalRange.CntChangeRepeatRanges) * verticalRange.PossibleChangeRowCnt;
          }

          // All destination rows exist from the start, because extra copies are written by index
          // into rows the main cursor has not reached yet.
          var copyOrders=new List<List<CopySpanData>>(destRowCnt);
          for(int i = 0; i < destRowCnt; i++)
          {
              copyOrders.Add(new List<CopySpanData>());
          }

          // destRowIndex is where the current source row goes; rowOffset is the number of rows
          // inserted by the current loop, kept so that extra copies can be placed back into the
          // gap.
          int destRowIndex = 0;
          int currentLoopId = 0;
          int rowOffset = 0;
          List<BindOffInformation> bindOffAreasCache = new List<BindOffInformation>();
          for (int srcRowIndex = 0; srcRowIndex < caRowCnt; srcRowIndex++)
          {
              // At a loop's lower end the main cursor jumps over the inserted rows, leaving them
              // to the extra copies of the repeat rows above.
              if (srcRowIndex == verticalRepeatRanges[currentLoopId].LowerEndRangeRowIndex)
              {
                  rowOffset = verticalRepeatRanges[currentLoopId].CntChangeRepeatRanges <= 0
                                  ? 0
                                  : verticalRepeatRanges[currentLoopId].CntChangeRepeatRanges *
                                    verticalRepeatRanges[currentLoopId].PossibleChangeRowCnt;
                  destRowIndex += rowOffset;
              }

              // copySpanData collects the columns between color segments, starting at column 0,
              // and is emitted when the next color segment begins.
              int currentDestNeedlePos = 0;
              CopySpanData copySpanData = new CopySpanData { SrcSpan = new PhxSpan<int>(0, 1), 
                                                             SrcRowIndex = srcRowIndex, DestNeedlePos = currentDestNeedlePos };
              foreach (CaSegment colorSegment in this.Segments.Where(segment => segment.CaSegmentKind == CaSegmentKind.ColorSegment))
              {
                  // The gap ends at the segment's reference column; an empty gap emits nothing.
                  copySpanData.SrcSpan.Count = colorSegment.CaReferenceColumn - copySpanData.SrcSpan.Start;
                  if (copySpanData.SrcSpan.Count != 0)
                  {
                      copySpanData.HasData = CheckForData(srcRowIndex, copySpanData.SrcSpan.Start, copySpanData.SrcSpan.Count);
                      if (copyOrders[destRowIndex] == null)
                      {
                          copyOrders[destRowIndex] = new List<CopySpanData>();
                      }

                      copyOrders[destRowIndex].Add(copySpanData);
                      currentDestNeedlePos += copySpanData.SrcSpan.Count;
                  }

                  // The color segment together with its reference column, copied one to one unless
                  // an order for it changes the layout below.
                  copySpanData = new CopySpanData
                                     {
                                         SrcSpan = new PhxSpan<int>(colorSegment.CaReferenceColumn,
                                                                    colorSegment.CaColorColumns.Count + 1), 
                                         SrcRowIndex = srcRowIndex, DestNeedlePos = currentDestNeedlePos
                                     };
                  copySpanData.HasData = CheckForData(srcRowIndex, copySpanData.SrcSpan.Start, copySpanData.SrcSpan.Count);
                  // The repeat range of this segment that covers the source row, if any.
                  var currentRepRange =
                      colorSegment.RepeatRanges.FirstOrDefault(
                                                              rr => rr.VerticalSpan.Start <= srcRowIndex &&
                                                                    rr.VerticalSpan.Start + rr.VerticalSpan.Count >
                                                                    srcRowIndex);
                  if (currentRepRange != null)
                  {
                      currentLoopId = currentRepRange.VerticalLoopId;
                      // Base destination column for the repetition symbol, one past the reference
                      // column's destination, before the shifts that depend on the range kind.
                      int destNeedlePosOffsetAfterSrcChange = currentDestNeedlePos + 1;
                      int destRowIndexWithoutOffset = destRowIndex;

                      // Orders are matched to segments by their first color column.
                      BindOffChangeOrder orderForCurrentAreaInCa =
                          bindOffOrder.FirstOrDefault(co => co.StartColumnInCa == colorSegment.CaColorColumns.Start);
                      if (orderForCurrentAreaInCa != null)
                      {
                          // One copy by default; the range kind may change this to 0 or to the
                          // number of extra repetitions.
                          int currentCopyCount = 1;
                          int cntChangeRange;
                          bool suppressKnitIn = false;
                          var currentBindOffAreaCache =
                              bindOffAreasCache.FirstOrDefault(bindOffInfo => bindOffInfo.RefColumn ==
                                                                              colorSegment.CaReferenceColumn &&
                                                                              bindOffInfo.LoopId ==
                                                                              currentRepRange.VerticalLoopId);
                          // The shift used for racking decisions starts every source row from the
                          // amount chosen for the last row of the start range.
                          if (currentBindOffAreaCache != null)
                          {
                              currentBindOffAreaCache.TmpRackingAmountForShifting =
                                  currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange;
                          }

                          // Left-to-right course: positions count from the order's start column
                          // without the width change, which is added only at the EndRepetition
                          // range.
                          if (currentRepRange.Course == CaSegment.RepeatRangesCourse.LeftToRight)
                          {
                              switch (currentRepRange.RepeatRangeKind)
                              {
                                  case StartRepetitionRow:
                                      // The first StartRepetitionRow row of a segment and loop
                                      // computes its bind-off information once; later rows reuse
                                      // the cached entry.
                                      if (currentBindOffAreaCache == null)
                                      {
                                          var repRangeList = colorSegment.RepeatRanges
                                                                         .Where(rr => rr.VerticalLoopId ==
                                                                                      currentRepRange.VerticalLoopId)
                                                                         .ToList();
                                          var startRanges =
                                              repRangeList.First(rr =>
                                                                     rr.RepeatRangeKind ==
                                                                     StartRepetition);
                                          int totalRackingAmount = 0;
                                          sbyte rackingAmountToUseInLastRowOfStartRange = 0;
                                          if (currentRepRange.BindOffKind ==
                                              CaSegment.BindOffKind.FastBindOffL0)
                                          {
                                              var endRanges = repRangeList.First(rr =>
                                                                                     rr.RepeatRangeKind ==
                                                                                     EndRepetition);
                                              // Fast bind-off: repetitions = (target - |start
                                              // racking| - |end racking|) / |start racking|, here
                                              // without the -2 of the check above, and total
                                              // racking = target - |start racking|. Target 40 with
                                              // racking 4 and 4 gives 8 repetitions and a total of
                                              // 36.
                                              cntChangeRange =
                                                  (orderForCurrentAreaInCa.DestColumnCntInPattern -
                                                   Math.Abs(startRanges.AmountOfRelativRacking) -
                                                   Math.Abs(endRanges.AmountOfRelativRacking)) /
                                                  Math.Abs(startRanges.AmountOfRelativRacking);
                                              totalRackingAmount = orderForCurrentAreaInCa.DestColumnCntInPattern -
                                                                   Math.Abs(
                                                                       startRanges.AmountOfRelativRacking);
                                              int tmpRackingAmountToUseInLastRowOfStartRange;
                                              // Racking for the last row of the start range: above
                                              // twice the machine maximum it is the maximum,
                                              // between one and two times the maximum it is 0,
                                              // otherwise the total; an odd result is raised to
                                              // even. With a maximum of 8, totals 20, 12 and 5
                                              // give 8, 0 and 6.
                                              if (totalRackingAmount > MaxNeedleRacking * 2)
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange =
                                                      (sbyte)MaxNeedleRacking;
                                              }
                                              else if (totalRackingAmount > MaxNeedleRacking)
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange = 0;
                                              }
                                              else
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange =
                                                      totalRackingAmount;
                                              }

                                              rackingAmountToUseInLastRowOfStartRange =
                                                  (sbyte)((tmpRackingAmountToUseInLastRowOfStartRange % 2) == 0
                                                              ? tmpRackingAmountToUseInLastRowOfStartRange
                                                              : tmpRackingAmountToUseInLastRowOfStartRange + 1);
                                          }
                                          else
                                          {
                                              // Normal bind-off: change / |XOffset| + 2, so a
                                              // change of 6 with XOffset 2 gives 5.
                                              cntChangeRange = (orderForCurrentAreaInCa.ChangeColumnCntOfSegment) /
                                                               Math.Abs(startRanges.XOffset) + 2;
                                          }
                                          currentBindOffAreaCache =
                                              new BindOffInformation
                                                  {
                                                      RefColumn = colorSegment.CaReferenceColumn,
                                                      LoopId = currentRepRange.VerticalLoopId,
                                                      CntRepetitions = cntChangeRange,
                                                      AmountOfRelativRacking =
                                                          startRanges.AmountOfRelativRacking,
                                                      TotalRackingAmount = totalRackingAmount,
                                                      RackingAmountToUseInLastRowOfStartRange =
                                                          rackingAmountToUseInLastRowOfStartRange,
                                                      TmpRackingAmountForShifting =
                                                          rackingAmountToUseInLastRowOfStartRange
                                                  };
                                          bindOffAreasCache.Add(currentBindOffAreaCache);
                                      }
                                      // The range keeps its distance from the order's start
                                      // column.
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa);
                                      suppressKnitIn = false;
                                      break;
                                  // The start range's end row is copied once when there are
                                  // repetitions at all, and it is shifted by the last-row racking.
                                  case EndRepetitionRow:
                                      if (orderForCurrentAreaInCa.DoChange)
                                      {
                                          cntChangeRange = currentBindOffAreaCache.CntRepetitions;
                                          currentCopyCount = cntChangeRange > 0 ? 1 : 0;
                                          suppressKnitIn = false;
                                      }
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa);
                                      destNeedlePosOffsetAfterSrcChange += currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange;
                                      break;
                                  // Start ranges provide the extra repetitions: count - 1 copies,
                                  // none for a count of 1 or less. From the loop's lower end
                                  // onward the row index is moved back by rowOffset so the copies
                                  // land in the inserted rows.
                                  case StartRepetition:
                                      if (orderForCurrentAreaInCa.DoChange)
                                      {
                                          cntChangeRange = currentBindOffAreaCache.CntRepetitions;
                                          currentCopyCount = cntChangeRange <= 1 ? 0 : (cntChangeRange - 1);
                                          suppressKnitIn = false;
                                      }
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa);
                                      destNeedlePosOffsetAfterSrcChange += currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange;
                                      destRowIndexWithoutOffset -= srcRowIndex >= verticalRepeatRanges[currentRepRange.VerticalLoopId].LowerEndRangeRowIndex ? rowOffset : 0;
                                      break;
                                  // The end range is placed after all repetitions: shifted by the
                                  // total racking for fast bind-off, by the width change
                                  // otherwise; suppressKnitIn then changes the edge pieces below.
                                  case EndRepetition:
                                      if (currentRepRange.BindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                                      {
                                          destNeedlePosOffsetAfterSrcChange += (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa);
                                          destNeedlePosOffsetAfterSrcChange += currentBindOffAreaCache.TotalRackingAmount;
                                      }
                                      else
                                      {
                                          destNeedlePosOffsetAfterSrcChange +=
                                              (currentRepRange.HorizontalSpan.Start -
                                               orderForCurrentAreaInCa.StartColumnInCa +
                                               orderForCurrentAreaInCa.ChangeColumnCntOfSegment);
                                      }
                                      suppressKnitIn = true;
                                      break;
                                  default:
                                      break;
                              }
                          }
                          else if (currentRepRange.Course == CaSegment.RepeatRangesCourse.RightToLeft)
                          {
                              // The right-to-left course mirrors this: positions include the width
                              // change from the start, and racking shifts are subtracted instead
                              // of added.
                              switch (currentRepRange.RepeatRangeKind)
                              {
                                  case StartRepetitionRow:
                                      if (currentBindOffAreaCache == null)
                                      {
                                          var repRangeList = colorSegment.RepeatRanges
                                                                         .Where(rr => rr.VerticalLoopId ==
                                                                                      currentRepRange.VerticalLoopId)
                                                                         .ToList();
                                          var startRanges =
                                              repRangeList.First(rr =>
                                                                     rr.RepeatRangeKind ==
                                                                     StartRepetition);
                                          int totalRackingAmount = 0;
                                          sbyte rackingAmountToUseInLastRowOfStartRange = 0;
                                          if (currentRepRange.BindOffKind ==
                                              CaSegment.BindOffKind.FastBindOffL0)
                                          {
                                              var endRanges = repRangeList.First(rr =>
                                                                                     rr.RepeatRangeKind ==
                                                                                     EndRepetition);
                                              cntChangeRange =
                                                  (orderForCurrentAreaInCa.DestColumnCntInPattern -
                                                   Math.Abs(startRanges.AmountOfRelativRacking) -
                                                   Math.Abs(endRanges.AmountOfRelativRacking)) /
                                                  Math.Abs(startRanges.AmountOfRelativRacking);
                                              totalRackingAmount = orderForCurrentAreaInCa.DestColumnCntInPattern -
                                                                   Math.Abs(
                                                                       startRanges.AmountOfRelativRacking);
                                              int tmpRackingAmountToUseInLastRowOfStartRange;
                                              if (totalRackingAmount > MaxNeedleRacking * 2)
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange =
                                                      (sbyte)MaxNeedleRacking;
                                              }
                                              else if (totalRackingAmount > MaxNeedleRacking)
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange = 0;
                                              }
                                              else
                                              {
                                                  tmpRackingAmountToUseInLastRowOfStartRange =
                                                      totalRackingAmount;
                                              }

                                              rackingAmountToUseInLastRowOfStartRange =
                                                  (sbyte)((tmpRackingAmountToUseInLastRowOfStartRange % 2) == 0
                                                              ? tmpRackingAmountToUseInLastRowOfStartRange
                                                              : tmpRackingAmountToUseInLastRowOfStartRange + 1);
                                          }
                                          else
                                          {
                                              cntChangeRange = (orderForCurrentAreaInCa.ChangeColumnCntOfSegment) /
                                                               Math.Abs(startRanges.XOffset) + 2;
                                          }
                                          currentBindOffAreaCache =
                                              new BindOffInformation
                                                  {
                                                      RefColumn = colorSegment.CaReferenceColumn,
                                                      LoopId = currentRepRange.VerticalLoopId,
                                                      CntRepetitions = cntChangeRange,
                                                      AmountOfRelativRacking =
                                                          startRanges.AmountOfRelativRacking,
                                                      TotalRackingAmount = totalRackingAmount,
                                                      RackingAmountToUseInLastRowOfStartRange =
                                                          rackingAmountToUseInLastRowOfStartRange,
                                                      TmpRackingAmountForShifting =
                                                          rackingAmountToUseInLastRowOfStartRange
                                                  };
                                          bindOffAreasCache.Add(currentBindOffAreaCache);
                                      }
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa +
                                           orderForCurrentAreaInCa.ChangeColumnCntOfSegment);
                                      suppressKnitIn = true;
                                      break;
                                  case EndRepetitionRow:
                                      if (orderForCurrentAreaInCa.DoChange)
                                      {
                                          cntChangeRange = currentBindOffAreaCache.CntRepetitions;
                                          currentCopyCount = cntChangeRange > 0 ? 1 : 0;
                                          suppressKnitIn = true;
                                      }
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa +
                                           orderForCurrentAreaInCa.ChangeColumnCntOfSegment);
                                      destNeedlePosOffsetAfterSrcChange -= currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange;
                                      break;
                                  case StartRepetition:
                                      if (orderForCurrentAreaInCa.DoChange)
                                      {
                                          cntChangeRange = currentBindOffAreaCache.CntRepetitions;
                                          currentCopyCount = cntChangeRange <= 1 ? 0 : (cntChangeRange - 1);
                                          suppressKnitIn = false;
                                      }
                                      destNeedlePosOffsetAfterSrcChange +=
                                          (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa +
                                           orderForCurrentAreaInCa.ChangeColumnCntOfSegment);
                                      destNeedlePosOffsetAfterSrcChange -=currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange;
                                      destRowIndexWithoutOffset -= srcRowIndex >= verticalRepeatRanges[currentRepRange.VerticalLoopId].LowerEndRangeRowIndex ? rowOffset : 0;
                                      break;
                                  case EndRepetition:
                                      if (currentRepRange.BindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                                      {
                                          destNeedlePosOffsetAfterSrcChange +=
                                              (currentRepRange.HorizontalSpan.Start - orderForCurrentAreaInCa.StartColumnInCa +
                                               orderForCurrentAreaInCa.ChangeColumnCntOfSegment);
                                          destNeedlePosOffsetAfterSrcChange -= currentBindOffAreaCache.TotalRackingAmount;
                                      }
                                      else
                                      {
                                          destNeedlePosOffsetAfterSrcChange +=
                                              (currentRepRange.HorizontalSpan.Start -
                                               orderForCurrentAreaInCa.StartColumnInCa);
                                      }
                                      suppressKnitIn = false;
                                      break;
                                  default:
                                      break;
                              }
                          }
                          else
                          {
                              // A course that is neither left-to-right nor right-to-left cannot be
                              // placed.
                              throw new ArgumentOutOfRangeException();
                          }

                          // Index of the last copy that received racking; later copies count from
                          // there.
                          int tmpRackingAmount = 0;
                          for (int i = 0; i < currentCopyCount; i++)
                          {
                              // Each further copy goes one repetition height lower.
                              destRowIndexWithoutOffset += i == 0 ? 0 : currentRepRange.VerticalSpan.Count;
                              if (copyOrders[destRowIndexWithoutOffset] == null)
                              {
                                  copyOrders[destRowIndexWithoutOffset] = new List<CopySpanData>();
                              }

                              // The first entry of each copy clears the widened color area (color
                              // columns plus width change), one past the reference column, so
                              // columns that no later span covers end up inactive.
                              var copyInitData = new CopySpanData
                                                     {
                                                         SrcSpan = new PhxSpan<int>(
                                                                 colorSegment.CaColorColumns.Start,
                                                                 colorSegment.CaColorColumns.Count +
                                                                 orderForCurrentAreaInCa.ChangeColumnCntOfSegment),
                                                         SrcRowIndex = srcRowIndex,
                                                         DestNeedlePos = copySpanData.DestNeedlePos +1,
                                                         HasData = true,
                                                         DoInitNeedleData = true
                                                     };


                              copyOrders[destRowIndexWithoutOffset].Add(copyInitData);

                              if (currentRepRange.BindOffKind == CaSegment.BindOffKind.FastBindOffL0)
                              {
                                  if (currentRepRange.RepeatRangeKind == StartRepetitionRow)
                                  {
                                      // Fast bind-off: the last row of the start row range gets
                                      // the precomputed last-row racking, negated for
                                      // right-to-left.
                                      if (srcRowIndex == currentRepRange.VerticalSpan.Start + currentRepRange.VerticalSpan.Count -1)
                                      {
                                          copyInitData.RackingAmount = (sbyte?)(currentRepRange.Course == CaSegment.RepeatRangesCourse.LeftToRight ? 
                                                                                    currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange :
                                                                                    -currentBindOffAreaCache.RackingAmountToUseInLastRowOfStartRange);
                                      }
                                  }
                                  else if (currentRepRange.RepeatRangeKind == StartRepetition)
                                  {
                                      // countCombinedDestRows counts the copies since the last
                                      // racked one, plus one on the range's last row when none was
                                      // racked yet. Once that many racking steps reach the machine
                                      // maximum plus the current shift, this copy gets a racking
                                      // value: with racking 4, maximum 8 and shift 0, copy 0 gives
                                      // 4 / 8 = 0 and copy 1 gives 8 / 8 = 1.
                                      int countCombinedDestRows = i;
                                      if (tmpRackingAmount > 0)
                                      {
                                          countCombinedDestRows -= tmpRackingAmount;
                                      }
                                      else
                                      {
                                          countCombinedDestRows += 1;
                                      }

                                      bool isLastRowOfResRange = false;
                                      if (srcRowIndex == currentRepRange.VerticalSpan.Start + currentRepRange.VerticalSpan.Count - 1)
                                      {
                                          if (tmpRackingAmount == 0)
                                          {
                                              countCombinedDestRows += 1;
                                          }
                                          isLastRowOfResRange = true;
                                      }
                                      if (((countCombinedDestRows * Math.Abs(currentRepRange.AmountOfRelativRacking)) / (this.MaxNeedleRacking + Math.Abs(currentBindOffAreaCache.TmpRackingAmountForShifting))) > 0)
                                      {
                                          // Remaining racking = total - (copies so far, plus one
                                          // on the last row) * |racking|; a total of 36 at copy 1
                                          // leaves 36 - 8 = 28.
                                          int tmpRackingOrder = i + 1;
                                          tmpRackingOrder += isLastRowOfResRange ? 1 : 0;
                                          tmpRackingOrder = currentBindOffAreaCache.TotalRackingAmount - (tmpRackingOrder * Math.Abs(currentRepRange.AmountOfRelativRacking));
                                          sbyte actRowRackingAmount = 0;
                                          if (currentRepRange.Course == CaSegment.RepeatRangesCourse.LeftToRight)
                                          {
                                              // The destination moves by the maximum, plus the
                                              // clamped remainder: above twice the maximum another
                                              // maximum, between one and two times nothing,
                                              // otherwise the remainder rounded up to even. With a
                                              // maximum of 8, a remainder of 28 moves the
                                              // destination by 16 and racks by 8.
                                              destNeedlePosOffsetAfterSrcChange += this.MaxNeedleRacking;
                                              if (tmpRackingOrder != 0)
                                              {
                                                  if (tmpRackingOrder > this.MaxNeedleRacking * 2)
                                                  {
                                                      destNeedlePosOffsetAfterSrcChange += this.MaxNeedleRacking;
                                                      actRowRackingAmount = (sbyte)this.MaxNeedleRacking;
                                                  }
                                                  else if (tmpRackingOrder > this.MaxNeedleRacking)
                                                  {
                                                      actRowRackingAmount = 0;
                                                  }
                                                  else
                                                  {
                                                      tmpRackingOrder = tmpRackingOrder % 2 == 0 ? tmpRackingOrder : tmpRackingOrder + 1;
                                                      destNeedlePosOffsetAfterSrcChange += tmpRackingOrder;
                                                      actRowRackingAmount = (sbyte)tmpRackingOrder;
                                                  }
                                              }
                                          }
                                          else
                                          {
                                              destNeedlePosOffsetAfterSrcChange -= this.MaxNeedleRacking;
                                              if (tmpRackingOrder != 0)
                                              {
                                                  if (tmpRackingOrder > this.MaxNeedleRacking * 2)
                                                  {
                                                      destNeedlePosOffsetAfterSrcChange -= this.MaxNeedleRacking;
                                                      actRowRackingAmount = (sbyte)-this.MaxNeedleRacking;
                                                  }
                                                  else if (tmpRackingOrder > this.MaxNeedleRacking)
                                                  {
                                                      actRowRackingAmount = 0;
                                                  }
                                                  else
                                                  {
                                                      tmpRackingOrder = tmpRackingOrder % 2 == 0 ? tmpRackingOrder : tmpRackingOrder + 1;
                                                      destNeedlePosOffsetAfterSrcChange -= tmpRackingOrder;
                                                      actRowRackingAmount = (sbyte)-tmpRackingOrder;
                                                  }
                                              }
                                          }

                                          // The racking is written into the copy only when the
                                          // source row has a VlMax or VrMax racking instruction;
                                          // the shift is remembered either way.
                                          if (((IControlDataRackingRearValueRw)this.CachesOfControlData[srcRowIndex].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction ==
                                              RackingMax.VlMax
                                              ||
                                              ((IControlDataRackingRearValueRw)this.CachesOfControlData[srcRowIndex].ControlDataBaseRws[RackingRearIndex])
                                                  .RackingMaxInstruction == RackingMax.VrMax)
                                          {
                                              copyInitData.RackingAmount = actRowRackingAmount;
                                          }
                                          currentBindOffAreaCache.TmpRackingAmountForShifting =
                                              actRowRackingAmount;
                                          tmpRackingAmount = i;
                                      }
                                  }

                                  // Left piece: from the segment start up to the range, capped by
                                  // the room in front of the range in the destination. When
                                  // narrowing with suppressKnitIn set, it ends |change| columns
                                  // earlier but keeps at least one column.
                                  int maxLeftColCntToCopy =
                                      Math.Min(
                                          (orderForCurrentAreaInCa.ChangeColumnCntOfSegment < 0 && suppressKnitIn
                                              ? Math.Max(1, (currentRepRange.HorizontalSpan.Start -
                                                 Math.Abs(orderForCurrentAreaInCa.ChangeColumnCntOfSegment)) -
                                                copySpanData.SrcSpan.Start)
                                              : currentRepRange.HorizontalSpan.Start - copySpanData.SrcSpan.Start),
                                          destNeedlePosOffsetAfterSrcChange - copySpanData.DestNeedlePos);
                                  if (maxLeftColCntToCopy > 0)
                                  {
                                      var firstAreaSpan = new CopySpanData
                                                              {
                                                                  SrcSpan = new PhxSpan<int>(
                                                                      copySpanData.SrcSpan.Start, maxLeftColCntToCopy),
                                                                  SrcRowIndex = srcRowIndex,
                                                                  DestNeedlePos = copySpanData.DestNeedlePos,
                                                                  HasData = copySpanData.HasData
                                                              };
                                      copyOrders[destRowIndexWithoutOffset].Add(firstAreaSpan);
                                  }

                                  // The repetition symbol columns themselves, at the shifted
                                  // position.
                                  var repetitionSymbol = new CopySpanData
                                                             {
                                                                 SrcSpan = new PhxSpan<int>(
                                                                     currentRepRange.HorizontalSpan.Start,
                                                                     currentRepRange.HorizontalSpan.Count),
                                                                 SrcRowIndex = srcRowIndex,
                                                                 DestNeedlePos = destNeedlePosOffsetAfterSrcChange,
                                                                 HasData = copySpanData.HasData
                                                             };
                                  copyOrders[destRowIndexWithoutOffset].Add(repetitionSymbol);
                                  // The right piece starts after the range; when narrowing without
                                  // suppressKnitIn it skips |change| more columns.
                                  int rightEndArea = orderForCurrentAreaInCa.ChangeColumnCntOfSegment < 0
                                                         ? (suppressKnitIn
                                                                ? currentRepRange.HorizontalSpan.Start +
                                                                  currentRepRange.HorizontalSpan.Count
                                                                : currentRepRange.HorizontalSpan.Start +
                                                                  currentRepRange.HorizontalSpan.Count +
                                                                  Math.Abs(
                                                                      orderForCurrentAreaInCa
                                                                          .ChangeColumnCntOfSegment))
                                                         : currentRepRange.HorizontalSpan.Start +
                                                           currentRepRange.HorizontalSpan.Count;
                                  // Right piece length: what remains of the order's area in the
                                  // source, capped by the room left after the range in the
                                  // destination. An area starting at 20 with 30 columns and a
                                  // right end at 40 gives 10 columns.
                                  int maxRightColCntToCopy = (orderForCurrentAreaInCa.StartColumnInCa +
                                                              orderForCurrentAreaInCa.ColumnCntInCa - rightEndArea);
                                  maxRightColCntToCopy = Math.Min(maxRightColCntToCopy,
                                                                  currentDestNeedlePos +
                                                                  orderForCurrentAreaInCa.ColumnCntInCa + 1 +
                                                                  orderForCurrentAreaInCa.ChangeColumnCntOfSegment -
                                                                  (destNeedlePosOffsetAfterSrcChange +
                                                                   currentRepRange.HorizontalSpan.Count));
                                  if (maxRightColCntToCopy > 0)
                                  {
                                      // Destination start = segment destination start + area
                                      // columns + 1 + change - length, so the piece ends flush
                                      // with the widened segment.
                                      int secondAreaDestPos = currentDestNeedlePos +
                                                              orderForCurrentAreaInCa.ColumnCntInCa + 1 +
                                                              orderForCurrentAreaInCa.ChangeColumnCntOfSegment -
                                                              maxRightColCntToCopy;
                                      var secondAreaSpan = new CopySpanData
                                                               {
                                                                   SrcSpan = new PhxSpan<int>(rightEndArea,
                                                                           maxRightColCntToCopy),
                                                                   SrcRowIndex = srcRowIndex,
                                                                   DestNeedlePos = secondAreaDestPos,
                                                                   HasData = copySpanData.HasData
                                                               };
                                      copyOrders[destRowIndexWithoutOffset].Add(secondAreaSpan);
                                  }
                              }
                              else
                              {
                                  // Normal bind-off: every copy after the first moves one XOffset
                                  // further, and the edge pieces use the same source bounds as
                                  // above without the destination caps.
                                  destNeedlePosOffsetAfterSrcChange += (i == 0 ? 0 : currentRepRange.XOffset);
                                  int maxLeftColCntToCopy = ((orderForCurrentAreaInCa.ChangeColumnCntOfSegment < 0 && suppressKnitIn
                                                                 ? (currentRepRange.HorizontalSpan.Start -
                                                                    Math.Abs(
                                                                        orderForCurrentAreaInCa
                                                                            .ChangeColumnCntOfSegment))
                                                                 : currentRepRange.HorizontalSpan.Start) -
                                                             copySpanData.SrcSpan.Start);
                                  var firstAreaSpan = new CopySpanData
                                                          {
                                                              SrcSpan = new PhxSpan<int>(copySpanData.SrcSpan.Start,
                                                                                         maxLeftColCntToCopy),
                                                              SrcRowIndex = srcRowIndex,
                                                              DestNeedlePos = copySpanData.DestNeedlePos,
                                                              HasData = copySpanData.HasData
                                                          };
                                  copyOrders[destRowIndexWithoutOffset].Add(firstAreaSpan);
                                  var repetitionSymbol = new CopySpanData
                                                             {
                                                                 SrcSpan = new PhxSpan<int>(
                                                                     currentRepRange.HorizontalSpan.Start,
                                                                     currentRepRange.HorizontalSpan.Count),
                                                                 SrcRowIndex = srcRowIndex,
                                                                 DestNeedlePos = destNeedlePosOffsetAfterSrcChange,
                                                                 HasData = copySpanData.HasData
                                                             };
                                  copyOrders[destRowIndexWithoutOffset].Add(repetitionSymbol);
                                  int rightEndArea = orderForCurrentAreaInCa.ChangeColumnCntOfSegment < 0
                                                         ? (suppressKnitIn
                                                                ? currentRepRange.HorizontalSpan.Start +
                                                                  currentRepRange.HorizontalSpan.Count
                                                                : currentRepRange.HorizontalSpan.Start +
                                                                  currentRepRange.HorizontalSpan.Count +
                                                                  Math.Abs(
                                                                      orderForCurrentAreaInCa
                                                                          .ChangeColumnCntOfSegment))
                                                         : currentRepRange.HorizontalSpan.Start +
                                                           currentRepRange.HorizontalSpan.Count;
                                  int maxRightColCntToCopy = (orderForCurrentAreaInCa.StartColumnInCa +
                                                              orderForCurrentAreaInCa.ColumnCntInCa - rightEndArea);
                                  if (maxRightColCntToCopy > 0)
                                  {
                                      int secondAreaDestPos = currentDestNeedlePos +
                                                              orderForCurrentAreaInCa.ColumnCntInCa + 1 +
                                                              orderForCurrentAreaInCa.ChangeColumnCntOfSegment -
                                                              maxRightColCntToCopy;
                                      var secondAreaSpan = new CopySpanData
                                                               {
                                            SrcSpan = new PhxSpan<int>(rightEndArea, maxRightColCntToCopy),
                                            SrcRowIndex = srcRowIndex,
                                            DestNeedlePos = secondAreaDestPos, HasData = copySpanData.HasData
                                                               };
                                      copyOrders[destRowIndexWithoutOffset].Add(secondAreaSpan);
                                  }
                              }
                          }

                          // The next gap begins after the widened segment in the destination and
                          // after the segment's color columns in the source.
                          currentDestNeedlePos += colorSegment.CaColorColumns.Count + 1 +
                                                  orderForCurrentAreaInCa.ChangeColumnCntOfSegment;
                          int nextColumn = colorSegment.CaColorColumns.Start + colorSegment.CaColorColumns.Count;
                          copySpanData = new CopySpanData
                                             {
                                                 SrcSpan = new PhxSpan<int>(nextColumn, 1), SrcRowIndex = srcRowIndex,
                                                 DestNeedlePos = currentDestNeedlePos
                                             };
                      }
                  }
                  else
                  {
                      // Rows outside the repeat ranges: a segment with an order that changes the
                      // width is widened by copying its repeat symbol columns. Without such an
                      // order the segment stays in copySpanData and is emitted with the next gap.
                      BindOffChangeOrder nextOrderAfterMultiRepetitionRow =
                          bindOffOrder.FirstOrDefault(co =>
                                                          co.StartColumnInCa == colorSegment.CaColorColumns.Start);
                      if ((nextOrderAfterMultiRepetitionRow == null) ||
                          (nextOrderAfterMultiRepetitionRow.DoChange == false))
                      {
                          continue;
                      }

                      // Everything from the gap start up to the repeat symbol columns is copied
                      // unchanged.
                      copySpanData.SrcSpan.Count = nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Start - copySpanData.SrcSpan.Start;
                      if (copySpanData.SrcSpan.Count != 0)
                      {
                          if (copyOrders[destRowIndex] == null)
                          {
                              copyOrders[destRowIndex] = new List<CopySpanData>();
                          }

                          copyOrders[destRowIndex].Add(copySpanData);
                          currentDestNeedlePos += copySpanData.SrcSpan.Count;
                      }

                      // Whole copies and remainder of the widened repeat: a span of 4 with a
                      // change of 6 gives 10 / 4 = 2 copies and 10 % 4 = 2 columns left over.
                      int cntCopy = ((nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count +
                                      nextOrderAfterMultiRepetitionRow.ChangeColumnCntOfSegment) /
                                      nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count);
                      int resCntCopy = ((nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count +
                                         nextOrderAfterMultiRepetitionRow.ChangeColumnCntOfSegment) %
                                        nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count);
                      bool hasDataInActSegment = copySpanData.HasData;
                      // Copying right to left puts the remainder first, taken from the right end
                      // of the repeat span; left to right puts it after the copies, taken from the
                      // span's left end.
                      if ((nextOrderAfterMultiRepetitionRow.DoCopyLeftToRight == false) && (resCntCopy > 0))
                      {
                          var residualArea = new CopySpanData
                                                 {
                                                     SrcSpan = new PhxSpan<int>(
                                                             (nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan
                                                                                              .Start +
                                                              (nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan
                                                                                               .Count - resCntCopy)),
                                                             resCntCopy), SrcRowIndex = srcRowIndex,
                                                     DestNeedlePos = currentDestNeedlePos, HasData = hasDataInActSegment
                                                 };
                          if (copyOrders[destRowIndex] == null)
                          {
                              copyOrders[destRowIndex] = new List<CopySpanData>();
                          }

                          copyOrders[destRowIndex].Add(residualArea);
                          currentDestNeedlePos += residualArea.SrcSpan.Count;
                      }

                      for (int i = 0; i < cntCopy; i++)
                      {
                          var repeatArea = new CopySpanData
                                               {
                                                   SrcSpan = new PhxSpan<int>(
                                                           nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Start,
                                                           nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count),
                                                   SrcRowIndex = srcRowIndex, DestNeedlePos = currentDestNeedlePos,
                                                   HasData = hasDataInActSegment
                                               };
                          if (copyOrders[destRowIndex] == null)
                          {
                              copyOrders[destRowIndex] = new List<CopySpanData>();
                          }

                          copyOrders[destRowIndex].Add(repeatArea);
                          currentDestNeedlePos += repeatArea.SrcSpan.Count;
                      }

                      if ((nextOrderAfterMultiRepetitionRow.DoCopyLeftToRight) && (resCntCopy > 0))
                      {
                          var residualArea = new CopySpanData
                                                 {
                                                     SrcSpan = new PhxSpan<int>(nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Start, resCntCopy),
                                                     SrcRowIndex = srcRowIndex, DestNeedlePos = currentDestNeedlePos,
                                                     HasData = hasDataInActSegment
                                                 };
                          if (copyOrders[destRowIndex] == null)
                          {
                              copyOrders[destRowIndex] = new List<CopySpanData>();
                          }

                          copyOrders[destRowIndex].Add(residualArea);
                          currentDestNeedlePos += residualArea.SrcSpan.Count;
                      }

                      // Columns after the repeat span up to the end of the order's area.
                      int repeatEndRow = nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Start + nextOrderAfterMultiRepetitionRow.RepeatSymbolSpan.Count;
                      int remainingRowArea = nextOrderAfterMultiRepetitionRow.StartColumnInCa +
                                             nextOrderAfterMultiRepetitionRow.ColumnCntInCa - repeatEndRow;
                      CopySpanData remainingSpanData = new CopySpanData
                                                           {
                                                               SrcSpan = new PhxSpan<int>(repeatEndRow, remainingRowArea), 
                                                               SrcRowIndex = srcRowIndex, DestNeedlePos = currentDestNeedlePos, 
                                                               HasData = hasDataInActSegment
                                                           };

                      if (copyOrders[destRowIndex] == null)
                      {
                          copyOrders[destRowIndex] = new List<CopySpanData>();
                      }

                      copyOrders[destRowIndex].Add(remainingSpanData);
                      currentDestNeedlePos += remainingSpanData.SrcSpan.Count;

                      int nextColumn = remainingSpanData.SrcSpan.Start + remainingSpanData.SrcSpan.Count;
                      copySpanData = new CopySpanData
                                         {
                                             SrcSpan = new PhxSpan<int>(nextColumn, 1), SrcRowIndex = srcRowIndex,
                                             DestNeedlePos = currentDestNeedlePos
                                         };
                  }
              }



              // Whatever follows the last handled segment, up to the source width.
              copySpanData.SrcSpan.Count = caWidth - copySpanData.SrcSpan.Start;
              if (copySpanData.SrcSpan.Count > 0)
              {
                  copySpanData.HasData = CheckForData(srcRowIndex, copySpanData.SrcSpan.Start, copySpanData.SrcSpan.Count);
                  if (copyOrders[destRowIndex] == null)
                  {
                      copyOrders[destRowIndex] = new List<CopySpanData>();
                  }

                  copyOrders[destRowIndex].Add(copySpanData);
              }
              // Rows without a repeat range always go to the main cursor.
              destRowIndex++;
          }
          // Rows where nothing carries data are dropped, including inserted rows that received no
          // copies.
          return copyOrders.Where(co => co.Any(data => data.HasData)).ToList();
      }

      public List<List<CopySpanData>> CreateRepetitionColumnCloneData()
      {
          // Width from the symbol cache; the last column is the rapport column.
          var caWidth = this.CachesOfNeedleData[0].SymbolIdCache.Length;
          var caRowCnt = this.CachesOfNeedleData.Length;
          int destRowIndex = 0;
          var copyOrders = new List<List<CopySpanData>>();
          for (int srcRowIndex = 0; srcRowIndex < caRowCnt; srcRowIndex++)
          {
              copyOrders.Add(new List<CopySpanData>());
              // Rows above the first editable row, and rows whose rapport column is Inactive, are
              // copied whole.
              if (srcRowIndex < FirstEditRowIndex ||
                  CachesOfNeedleData[srcRowIndex].SymbolIdCache[caWidth - 1] == SymbolId.Inactive)
              {
                  var srcData = new CopySpanData { SrcSpan = new PhxSpan<int>(0, caWidth), SrcRowIndex = srcRowIndex, DestNeedlePos = 0, HasData = true };
                  copyOrders[destRowIndex].Add(srcData);
              }
              else
              {
                  // A row that starts an inside rapport expands it; any other row is copied whole.
                  var currentRapport = this.VerticalRapportsInside.FirstOrDefault(rapport => rapport.CaFirstKnitRowIndex == srcRowIndex);
                  if (currentRapport == null)
                  {
                      var srcData = new CopySpanData { SrcSpan = new PhxSpan<int>(0, caWidth), SrcRowIndex = srcRowIndex, DestNeedlePos = 0, HasData = true };
                      copyOrders[destRowIndex].Add(srcData);
                  }
                  else
                  {
                      // firstEntry keeps the first emitted row in the list already added for this
                      // source row; each later row gets a new list.
                      bool firstEntry = false;
                      // All rows of the rapport are emitted CaRepetitionCnt times in order: rows
                      // 10 and 11 with a count of 3 give 10, 11, 10, 11, 10, 11.
                      for (int j = 0; j < currentRapport.CaRepetitionCnt; j++)
                      {
                          for (int row = currentRapport.CaFirstKnitRowIndex; row <= currentRapport.CaLastKnitRowIndex; row++)
                          {
                              if (firstEntry)
                              {
                                  copyOrders.Add(new List<CopySpanData>());
                                  destRowIndex++;
                              }
                              // All columns but the last are copied as they are; the last column
                              // is copied with its symbol replaced by ConditionalDataItemMin.
                              var srcData1 = new CopySpanData { SrcSpan = new PhxSpan<int>(0, caWidth-1), SrcRowIndex = row, DestNeedlePos = 0, HasData = true };
                              copyOrders[destRowIndex].Add(srcData1);
                              var srcData2 = new CopySpanData
                                                 {
                                                     SrcSpan = new PhxSpan<int>(caWidth - 1,1), 
                                                     SrcRowIndex = row,
                                                     DestNeedlePos = caWidth - 1, 
                                                     ChangeSymbol = SymbolId.ConditionalDataItemMin, 
                                                     HasData = true
                                                 };
                              copyOrders[destRowIndex].Add(srcData2);
                              firstEntry = true;
                          }
                      }
                      // The loop continues after the rapport's last row.
                      srcRowIndex = currentRapport.CaLastKnitRowIndex;
                  }
              }

              destRowIndex++;
          }
          return copyOrders.Where(co => co.Any(data => data.HasData)).ToList();
      }

      public List<List<CopySpanData>> CreateCopyCloneData()
      {
          // Every row is copied whole to the same index, so the clone keeps the source's rows and
          // width.
          var caWidth = this.CachesOfNeedleData[0].SymbolIdCache.Length;
          var caRowCnt = this.CachesOfNeedleData.Length;
          int destRowIndex = 0;
          var copyOrders = new List<List<CopySpanData>>();
          for (int srcRowIndex = 0; srcRowIndex < caRowCnt; srcRowIndex++)
          {
              copyOrders.Add(new List<CopySpanData>());
              var srcData = new CopySpanData { SrcSpan = new PhxSpan<int>(0, caWidth), SrcRowIndex = srcRowIndex, DestNeedlePos = 0, HasData = true };
              copyOrders[destRowIndex].Add(srcData);
              destRowIndex++;
          }
          return copyOrders.Where(co => co.Any(data => data.HasData)).ToList();
      }

      public List<List<CopySpanData>> CreateInsertSegmentsCloneData(out List<int> insertRefRowColumns)
      {
          var copyOrders = new List<List<CopySpanData>>();
          insertRefRowColumns = new List<int>();
          // Collects inactive shape marks that directly follow an active one with no other segment
          // between them; the clone gets two extra columns in front of each such mark.
          bool lastRowWasKnitAreaBorder = false;
          foreach (var segment in this.Segments)
          {
              // Kinds are tested as flags; any segment that is not a shape mark breaks the
              // sequence.
              if ((segment.CaSegmentKind & CaSegmentKind.KnitAreaBorderSegment) == 0)
              {
                  lastRowWasKnitAreaBorder = false;
                  continue;
              }

              if (this.CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.ActiveLeftShapeMark
                  || this.CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.ActiveRightShapeMark)
              {
                  lastRowWasKnitAreaBorder = true;
              }
              else if (this.CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.InactiveLeftShapeMark
                       || this.CachesOfNeedleData[RepeatRowIndex].SymbolIdCache[segment.CaSegmentColumns.Start] == SymbolId.InactiveRightShapeMark)
              {
                  if (lastRowWasKnitAreaBorder)
                  {
                      insertRefRowColumns.Add(segment.CaSegmentColumns.Start);
                      lastRowWasKnitAreaBorder = false;
                  }
              }
          }

          // Without such a mark, an empty plan is returned.
          if (insertRefRowColumns.Count == 0)
          {
              return copyOrders;
          }

          int caWidth = this.CachesOfNeedleData[0].SymbolIdCache.Length;
          int caRowCnt = this.CachesOfNeedleData.Length;
          int destRowIndex = 0;
          for (int srcRowIndex = 0; srcRowIndex < caRowCnt; srcRowIndex++)
          {
              var posInCa = 0;
              var cntInsertRefs = 0;
              copyOrders.Add(new List<CopySpanData>());
              // Each column range up to the next mark moves right by two columns per mark before
              // it: marks at 20 and 35 place source columns 0 to 19 at 0, 20 to 34 at 22, and 35
              // onward at 39. The two-column gaps keep FillCloneWithData's defaults, and the
              // destination width must be the source width plus twice the mark count.
              foreach (var currentPos in insertRefRowColumns)
              {
                  // Bereiche bloß in der Breite zusammenfügen
                 var srcData = new CopySpanData {SrcSpan = new PhxSpan<int>(posInCa, currentPos - posInCa), 
                                                 SrcRowIndex = srcRowIndex, DestNeedlePos = (posInCa + (cntInsertRefs * 2)), HasData = true};
                  copyOrders[destRowIndex].Add(srcData);
                  posInCa = currentPos;
                  cntInsertRefs++;
              }

              var lastSrcData = new CopySpanData
                                {
                                    SrcSpan = new PhxSpan<int>(posInCa, caWidth - posInCa), 
                                    SrcRowIndex = srcRowIndex,
                                    DestNeedlePos = (posInCa + (cntInsertRefs * 2)), HasData = true
                                };
              copyOrders[destRowIndex].Add(lastSrcData);
              destRowIndex++;
          }
          return copyOrders.Where(co => co.Any(data => data.HasData)).ToList();
      }

      /// <summary>
      /// Clon der Strickdaten für die Mehrbreitenmuster, diese klont die einzelnen Spalten des CA's um Platz für die Mehrbreitenklone zu schaffen
      /// </summary>
      /// <param name="multipleCnt"></param>
      /// <returns></returns>
      public List<List<CopySpanData>> CreateMultipleCloneData(int multipleCnt, Dictionary<Key16, Key16[]> substitutionColorsForMts)
      {
          // First and last columns are copied once; the columns between them are repeated
          // multipleCnt times side by side. A width of 10 with multipleCnt 3 gives 1 + 3 * 8 + 1 =
          // 26 columns.
          var caWidth = this.CachesOfNeedleData[0].SymbolIdCache.Length;
          var caRowCnt = this.CachesOfNeedleData.Length;
          int destRowIndex = 0;
          var copyOrders = new List<List<CopySpanData>>();

          for (int srcRowIndex = 0; srcRowIndex < caRowCnt; srcRowIndex++)
          {
              copyOrders.Add(new List<CopySpanData>());
              var firstAreaSpan = new CopySpanData { SrcSpan = new PhxSpan<int>(0, 1), SrcRowIndex = srcRowIndex, DestNeedlePos = 0, HasData = true };
              copyOrders[destRowIndex].Add(firstAreaSpan);
              int actNeedlePos = 1;
              for (int i = 0; i < multipleCnt; i++)
              {
                  Dictionary<Key16, Key16> changeColors = null;
                  // The first copy keeps its colors; copy i uses the (i - 1)th substitute of every
                  // color, so each substitute array needs at least multipleCnt - 1 entries.
                  if (i > 0 && substitutionColorsForMts != null && substitutionColorsForMts.Any())
                  {
                      changeColors = new Dictionary<Key16, Key16>();
                      foreach (var keyValPair in substitutionColorsForMts)
                      {
                          changeColors.Add(keyValPair.Key, keyValPair.Value[i - 1]);
                      }
                  }
                  var middleAreaSpan = new CopySpanData { SrcSpan = new PhxSpan<int>(1, caWidth-2), SrcRowIndex = srcRowIndex, DestNeedlePos = actNeedlePos, HasData = true, ChangeColors = changeColors };
                  copyOrders[destRowIndex].Add(middleAreaSpan);
                  actNeedlePos += (caWidth-2);
              }
              var lastAreaSpan = new CopySpanData { SrcSpan = new PhxSpan<int>(caWidth - 1,1), SrcRowIndex = srcRowIndex, DestNeedlePos = actNeedlePos, HasData = true };
              copyOrders[destRowIndex].Add(lastAreaSpan);
              destRowIndex++;
          }
          return copyOrders.Where(co => co.Any(data => data.HasData)).ToList();
      }

      public void FillCloneWithData(CaCloneData srcClone, 
                                    int destNeedleCnt, 
                                    List<List<CopySpanData>> copyOrders)
      {
          // An empty plan leaves the caches of this instance as they were.
          if (copyOrders.Count == 0)
          {
              return;
          }

          var needleDataKinds = (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));
          var controlDataKinds = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
          // Templates for each destination row, with actions Undefined and symbols Empty; each row
          // gets its own copy of the arrays.
          NeedleActionId[] naSequenceFront = new NeedleActionId[destNeedleCnt];
          NeedleActionId[] naSequenceRear = new NeedleActionId[destNeedleCnt];
          SymbolId[] symbolIdSequence = new SymbolId[destNeedleCnt];
          for (int i = 0; i < destNeedleCnt; i++)
          {
              naSequenceFront[i] = NeedleActionId.Undefined;
              naSequenceRear[i] = NeedleActionId.Undefined;
              symbolIdSequence[i] = SymbolId.Empty;
          }
          
          int countCloneRows = copyOrders.Count;
          // Visual row number of the previous destination row; int.MinValue lets the first row
          // take its source number.
          int nrOffset = int.MinValue;
          this.CachesOfNeedleData = new CacheNeedleData[countCloneRows];
          this.CachesOfControlData = new CacheControlData[countCloneRows];
          this.CacheDoSuppressKnitIn = new bool[countCloneRows];
          this.RangeMarkType = new FixedDalranixRowRangeMarkKeyValues[countCloneRows];

          for (int destRowIndex = 0; destRowIndex < countCloneRows; destRowIndex++)
          {
              // Control data, stitch lengths and the range mark of a destination row come from the
              // source row of its first copy span.
              var srcRowIndex = copyOrders[destRowIndex].First().SrcRowIndex;
              this.CachesOfControlData[destRowIndex] =
                  new CacheControlData(null, srcClone.CachesOfControlData[srcRowIndex].AvailableControlData);
              this.CachesOfNeedleData[destRowIndex] = new CacheNeedleData(null, destNeedleCnt)
                                                          {
                                                              UsedNeedleDataKind =
                                                                  new HashSet<NeedleDataKind>[
                                                                          destNeedleCnt],
                                                              NaFrontCache = naSequenceFront.Clone() as NeedleActionId[],
                                                              NaRearCache = naSequenceRear.Clone() as NeedleActionId[],
                                                              SymbolIdCache = symbolIdSequence.Clone() as SymbolId[],
                                                              StitchLengthFrontCache = new Key16[destNeedleCnt],
                                                              StitchLengthRearCache = new Key16[destNeedleCnt],
                                                              StitchLengthFrontFromControlColumnCache = new bool[destNeedleCnt],
                                                              StitchLengthRearFromControlColumnCache = new bool[destNeedleCnt]
                                                          };
              // Stitch lengths from the control columns are spread over every needle of the row;
              // the flag arrays are set where the key is positive.
              var stitchLengthColumnFront = (IControlDataStitchLengthFrontRw)srcClone.CachesOfControlData[srcRowIndex].ControlDataBaseRws[StitchLengthFrontIndex];
              var stitchLengthColumnRear = (IControlDataStitchLengthRearRw)srcClone.CachesOfControlData[srcRowIndex].ControlDataBaseRws[StitchLengthRearIndex];

              for (int n = 0; n < destNeedleCnt; n++)
              {
                  this.CachesOfNeedleData[destRowIndex].UsedNeedleDataKind[n] =
                      new HashSet<NeedleDataKind>();
                  if (stitchLengthColumnFront != null)
                  {
                    this.CachesOfNeedleData[destRowIndex].StitchLengthFrontCache[n] =
                        stitchLengthColumnFront.Key.IsKeyValid() ? stitchLengthColumnFront.Key.Value : (Key16)0;
                    this.CachesOfNeedleData[destRowIndex].StitchLengthFrontFromControlColumnCache[n] =
                        this.CachesOfNeedleData[destRowIndex].StitchLengthFrontCache[n].Key > 0;
                  }

                  if (stitchLengthColumnRear != null)
                  {
                    this.CachesOfNeedleData[destRowIndex].StitchLengthRearCache[n] =
                        stitchLengthColumnRear.Key.IsKeyValid() ? stitchLengthColumnRear.Key.Value : (Key16)0;
                    this.CachesOfNeedleData[destRowIndex].StitchLengthRearFromControlColumnCache[n] =
                        this.CachesOfNeedleData[destRowIndex].StitchLengthRearCache[n].Key > 0;
                  }
              }

              // Source numbers that keep rising, or stay equal, are taken as they are. A lower
              // number, as for a repeated row, continues from the previous destination number by
              // the source row's own step: after 12, a repeated row numbered 10 that follows 9 in
              // the source becomes 13.
              if (nrOffset <= srcClone.CachesOfControlData[srcRowIndex].RowNumberVisualCache)
              {
                  this.CachesOfControlData[destRowIndex].RowNumberVisualCache =
                      srcClone.CachesOfControlData[srcRowIndex].RowNumberVisualCache;
              }
              else
              {
                  var nrFullOffset = srcRowIndex > 0
                                         ? srcClone.CachesOfControlData[srcRowIndex].RowNumberVisualCache -
                                           srcClone.CachesOfControlData[srcRowIndex - 1].RowNumberVisualCache
                                         : 1;
                  this.CachesOfControlData[destRowIndex].RowNumberVisualCache = nrOffset + nrFullOffset;
              }

              nrOffset = this.CachesOfControlData[destRowIndex].RowNumberVisualCache;
              // Copies the control data of the chosen source row.
              this.CachesOfControlData[destRowIndex].CopyDirectData(srcClone.CachesOfControlData[srcRowIndex], controlDataKinds);

              // Remembers which source row was loaded last, so consecutive spans from the same row
              // load it only once.
              int currentLoadedNeedleSequenceRow = -1;
              foreach (var copySpan in copyOrders[destRowIndex])
              {
                  // Init spans clear their destination range before later spans of the same row
                  // copy over it.
                  if (copySpan.DoInitNeedleData)
                  {
                      for (int destPos = copySpan.DestNeedlePos; destPos < copySpan.DestNeedlePos + copySpan.SrcSpan.Count; destPos++)
                      {
                          this.CachesOfNeedleData[destRowIndex].NaFrontCache[destPos] = NeedleActionId.Inactive;
                          this.CachesOfNeedleData[destRowIndex].NaRearCache[destPos] = NeedleActionId.Inactive;
                          this.CachesOfNeedleData[destRowIndex].SymbolIdCache[destPos] = SymbolId.Undefined;
                      }

                      // Racking is only applied where the destination control row has VlMax or
                      // VrMax: the value becomes absolute, the max instruction is turned off and
                      // the row is flagged for knit-in suppression.
                      if (copySpan.RackingAmount.HasValue)
                      {
                          if (((IControlDataRackingRearValueRw)this.CachesOfControlData[destRowIndex].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction ==
                              RackingMax.VlMax
                              ||
                              ((IControlDataRackingRearValueRw)this.CachesOfControlData[destRowIndex].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction ==
                              RackingMax.VrMax)
                          {
                              this.CacheDoSuppressKnitIn[destRowIndex] = true;
                              ((IControlDataRackingRearValueRw)this.CachesOfControlData[destRowIndex].ControlDataBaseRws[RackingRearIndex]).SetRackingRelationInstruction(RackingRelation.Absolute);
                              ((IControlDataRackingRearValueRw)this.CachesOfControlData[destRowIndex].ControlDataBaseRws[RackingRearIndex]).SetValue(copySpan.RackingAmount.Value);
                              ((IControlDataRackingRearValueRw)this.CachesOfControlData[destRowIndex].ControlDataBaseRws[RackingRearIndex]).SetRackingMaxInstruction(RackingMax.Off);
                          }
                      }
                  }
                  else
                  {
                      if (currentLoadedNeedleSequenceRow != copySpan.SrcRowIndex)
                      {
                          // FillCacheData is called on the source row with all needle data kinds
                          // before its first copy.
                          srcClone.CachesOfNeedleData[copySpan.SrcRowIndex].FillCacheData(needleDataKinds);
                          currentLoadedNeedleSequenceRow = copySpan.SrcRowIndex;
                      }

                      // Copies every needle data kind of the span. The UsedNeedleDataKind sets
                      // below are assigned by reference, so source and destination share them.
                      this.CachesOfNeedleData[destRowIndex].CopyDirectData(srcClone.CachesOfNeedleData[copySpan.SrcRowIndex],
                                                                     copySpan.SrcSpan.Start, copySpan.DestNeedlePos,
                                                                     copySpan.SrcSpan.Count, needleDataKinds,
                                                                     new Key16(0), ExpandCaData.LayerInfo.Undefined);
                      for (int j = 0; j < copySpan.SrcSpan.Count; j++)
                      {
                          this.CachesOfNeedleData[destRowIndex].UsedNeedleDataKind[copySpan.DestNeedlePos + j] =
                              srcClone.CachesOfNeedleData[copySpan.SrcRowIndex].UsedNeedleDataKind[copySpan.SrcSpan.Start + j 
                              ];
                      }

                      // A replacement symbol affects only the span's first destination column.
                      if (copySpan.ChangeSymbol.HasValue)
                      {
                          this.CachesOfNeedleData[destRowIndex].SymbolIdCache[copySpan.DestNeedlePos] = copySpan.ChangeSymbol.Value;
                          if (copySpan.ChangeSymbol == SymbolId.Undefined)
                          {
                              this.CachesOfNeedleData[destRowIndex].ColorFrontCache[copySpan.DestNeedlePos] = (Key16)0;
                              this.CachesOfNeedleData[destRowIndex].ColorRearCache[copySpan.DestNeedlePos] = (Key16)0;
                          }
                      }
                      // Colors are replaced after copying, per bed, where they occur as keys of
                      // the map.
                      if (copySpan.ChangeColors != null)
                      {
                          for (int i = copySpan.DestNeedlePos; i < copySpan.DestNeedlePos + copySpan.SrcSpan.Count; i++)
                          {
                              if (copySpan.ChangeColors.ContainsKey(this.CachesOfNeedleData[destRowIndex].ColorFrontCache[i]))
                              {
                                  this.CachesOfNeedleData[destRowIndex].ColorFrontCache[i] = copySpan.ChangeColors[this.CachesOfNeedleData[destRowIndex].ColorFrontCache[i]];
                              }

                              if (copySpan.ChangeColors.ContainsKey(this.CachesOfNeedleData[destRowIndex].ColorRearCache[i]))
                              {
                                  this.CachesOfNeedleData[destRowIndex].ColorRearCache[i] = copySpan.ChangeColors[this.CachesOfNeedleData[destRowIndex].ColorRearCache[i]];
                              }
                          }
                      }
                  }
              }

              this.RangeMarkType[destRowIndex] = srcClone.RangeMarkType[srcRowIndex];
              // When the repeat row is copied, its shape marks and openings switch the template
              // symbol to Inactive at those destination columns, so every later destination row
              // starts with Inactive there instead of Empty.
              if (srcRowIndex == this.RepeatRowIndex)
              {
                  for (int j = 0; j < destNeedleCnt; j++)
                  {
                      if (CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.ActiveLeftShapeMark ||
                          CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.ActiveRightShapeMark ||
                          CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.InactiveLeftShapeMark ||
                          CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.InactiveRightShapeMark ||
                          CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.TopOpening ||
                          CachesOfNeedleData[destRowIndex].SymbolIdCache[j] == SymbolId.BottomOpening)
                      {
                          symbolIdSequence[j] = SymbolId.Inactive;
                      }
                  }
              }
          }
      }

      /// <summary>
      /// BindOffs-Attribut s42 auswerten
      /// </summary>
      private void EvaluateFastBindOff()
      {
            // Only clones are processed.
            if (IsFirstClone)
            {
                return;
            }

            if (HasIncrementalNumbers)
            {
                // die Zählung für m.-Nadeln der eigentlichen Check von Zeilen in einer Stricken-Steuerung geht nicht gut
                return;
            }

            // Nothing to do when no row carries a range mark.
            if (this.RangeMarkType.All(rm => rm == NoRangeMark))
            {
                return;
            }

            // nextAmountRange is the absolute racking to write for the row; prevAmountRange is the
            // racking value the previous row ended with; obsoleteRowList gathers rows to remove;
            // hasRackingOffsetUpdate carries a pending knit-in suppression to the next knit row.
            sbyte nextAmountRange = 0;
            List<int> obsoleteRowList = new List<int>();
            sbyte prevAmountRange = 0;
            bool hasRackingOffsetUpdate = false;
            for (int i = this.FirstEditRowIndex; i < this.CachesOfControlData.Length; i++)
            {
                bool skipAdd = false;
                int tmpRowIndex = i;
                // At the start of a FollowUpRacking run, while the pending racking is below the
                // machine maximum, the whole run is queued for removal and the loop continues
                // after it. Otherwise the run stays, its marks are cleared and a suppression
                // becomes pending.
                if (this.RangeMarkType[i] == FixedDalranixRowRangeMarkKeyValues.FollowUpRacking)
                {
                    if (this.RangeMarkType[i] != this.RangeMarkType[i - 1] && Math.Abs(nextAmountRange) < MaxNeedleRacking)
                    {
                        hasRackingOffsetUpdate = false;
                        while (tmpRowIndex < this.CachesOfControlData.Length &&
                               this.RangeMarkType[tmpRowIndex] == FixedDalranixRowRangeMarkKeyValues.FollowUpRacking)
                        {
                            obsoleteRowList.Add(tmpRowIndex);
                            tmpRowIndex++;
                        }

                        i = tmpRowIndex - 1;
                        continue;
                    }

                    while (tmpRowIndex < this.CachesOfControlData.Length &&
                           this.RangeMarkType[tmpRowIndex] == FixedDalranixRowRangeMarkKeyValues.FollowUpRacking)
                    {
                        this.RangeMarkType[tmpRowIndex] = NoRangeMark;
                        tmpRowIndex++;
                    }
                    hasRackingOffsetUpdate = true;
                }
                else if (this.RangeMarkType[i] == FixedDalranixRowRangeMarkKeyValues.RepetitionUntilVlVrMax)
                {
                    // RepetitionUntilVlVrMax runs only lose their marks.
                    while (tmpRowIndex < this.CachesOfControlData.Length && this.RangeMarkType[tmpRowIndex] == FixedDalranixRowRangeMarkKeyValues.RepetitionUntilVlVrMax)
                    {
                        this.RangeMarkType[tmpRowIndex] = NoRangeMark;
                        tmpRowIndex++;
                    }
                }

                // A suppression flagged on a row without knit data moves to the next knit row.
                if (this.CacheIfKnitRow[i] == false && this.CacheDoSuppressKnitIn[i])
                {
                    hasRackingOffsetUpdate = true;
                    this.CacheDoSuppressKnitIn[i] = false;
                }

                if (hasRackingOffsetUpdate && this.CacheIfKnitRow[i])
                {
                    this.CacheDoSuppressKnitIn[i] = true;
                    hasRackingOffsetUpdate = false;
                }
                // VlMax and VrMax rows get a concrete racking. Without repeat ranges in the row it
                // is the full maximum, negative for VlMax. For normal bind-off it is half the
                // columns still to transfer, rounded up to a multiple of 4 for KW or 2 otherwise
                // and capped at the maximum. The max instruction is then turned off; fast bind-off
                // rows keep their value.
                if (((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction == RackingMax.VlMax
                    ||
                    ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction == RackingMax.VrMax)
                {
                    // (Vr) max oder (VL) max, erkenne den Attribut s42
                    hasRackingOffsetUpdate = true;
                    tmpRowIndex = i;
                    var hasRackingMin = ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingMaxInstruction ==
                        RackingMax.VlMax;
                    int maxColumnsToTransfer = 0;
                    var shapeAreasInRow =
                        this.Segments.Where(
                                           cs =>
                                           cs.RepeatRanges.Any(
                                                               rr =>
                                                               rr.VerticalSpan.Start <= tmpRowIndex &&
                                                               rr.VerticalSpan.Start +
                                                               rr.VerticalSpan.Count >
                                                               tmpRowIndex))
                                       .ToList();
                    bool hasFastBindOff = false;
                    foreach (var shapeArea in shapeAreasInRow)
                    {
                        // Wiederhohlungsbereiche sind pro Zeile durch Farbe gehalten, deshalb kann es pro Zeile nicht mehrere große Abketteleiden geben
                        var rangeToHandle =
                            shapeArea.RepeatRanges.First(
                                                         rr =>
                                                         rr.VerticalSpan.Start <= tmpRowIndex &&
                                                         rr.VerticalSpan.Start +
                                                         rr.VerticalSpan.Count > tmpRowIndex);
                        // Columns to transfer: for left-to-right the columns to the right of the
                        // range, for right-to-left those to its left; the largest count over all
                        // segments is kept.
                        if (rangeToHandle.Course == CaSegment.RepeatRangesCourse.LeftToRight)
                        {
                            int colCnt = shapeArea.CaColorColumns.Start +
                                               shapeArea.CaColorColumns.Count -
                                               (rangeToHandle.HorizontalSpan.Start +
                                                rangeToHandle.HorizontalSpan.Count);
                            maxColumnsToTransfer =
                                Math.Max(maxColumnsToTransfer, colCnt);
                        }
                        else if (rangeToHandle.Course == CaSegment.RepeatRangesCourse.RightToLeft)
                        {
                            int colCnt = rangeToHandle.HorizontalSpan.Start -
                                               shapeArea.CaColorColumns.Start;
                            maxColumnsToTransfer =
                                Math.Max(maxColumnsToTransfer, colCnt);
                        }
                        // The last segment visited decides whether the row counts as a fast
                        // bind-off row.
                        hasFastBindOff = rangeToHandle.BindOffKind == CaSegment.BindOffKind.FastBindOffL0;
                    }

                    if (shapeAreasInRow.Count == 0)
                    {
                        nextAmountRange = hasRackingMin
                            ? (sbyte)-this.MaxNeedleRacking
                            : (sbyte)this.MaxNeedleRacking;
                        skipAdd = true;
                    }
                    else if(hasFastBindOff == false)
                    {
                        // With a maximum of 8, 16 or more columns give the maximum. Otherwise, 7
                        // columns give 8 and a racking of 4 when not KW, and 9 columns with KW
                        // give 12 and a racking of 6.
                        if (maxColumnsToTransfer >= (this.MaxNeedleRacking * 2))
                        {
                            nextAmountRange = hasRackingMin
                                ? (sbyte)-this.MaxNeedleRacking
                                : (sbyte)this.MaxNeedleRacking;
                        }
                        else
                        {
                            // Nadelwiederholungen müssen durch 2 teilbar sein (Wenden der Fadenumführung)
                            if (this.IsKw)
                            {
                                var restOnDividing = (maxColumnsToTransfer % 4);
                                if (restOnDividing != 0)
                                {
                                    maxColumnsToTransfer += 4 - restOnDividing;
                                }
                            }
                            else
                            {
                                maxColumnsToTransfer = maxColumnsToTransfer % 2 == 0
                                                           ? maxColumnsToTransfer
                                                           : maxColumnsToTransfer + 1;
                            }
                            nextAmountRange = hasRackingMin
                                ? (sbyte)-(maxColumnsToTransfer / 2)
                                : (sbyte)(maxColumnsToTransfer / 2);
                        }
                        skipAdd = true;
                    }

                    ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).SetRackingMaxInstruction(RackingMax.Off);
                }
                else if (((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).RackingRelationInstruction == RackingRelation.Relative)
                {
                    // Relative racking is added to the previous row's value and written back as
                    // absolute: previous 4 and relative -2 give 2, while a missing or zero value
                    // keeps 4.
                    nextAmountRange = prevAmountRange;
                    var amount = ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex])?.Value;
                    if (amount.HasValue)
                    {
                        if (amount.Value != 0)
                        {
                            nextAmountRange = (sbyte)(prevAmountRange + amount.Value);
                        }
                    }

                    skipAdd = true;
                }

                // Rows with a computed amount are switched to absolute racking.
                if (skipAdd)
                {
                    ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).SetRackingRelationInstruction(RackingRelation.Absolute);
                    ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).SetValue(nextAmountRange);
                }

                // Whatever value the row ends with becomes the base for the next relative row.
                var endAmount = ((IControlDataRackingRearValueRw)this.CachesOfControlData[i].ControlDataBaseRws[RackingRearIndex]).Value;
                if (endAmount.HasValue)
                {
                    prevAmountRange = endAmount.Value;
                }
            }
            if (obsoleteRowList.Count == 0)
            {
                return;
            }

            // Removing rows rebuilds every per-row array in step, so indices stay aligned and rows
            // keep their order.
            var newControlCaches = this.CachesOfControlData.Length - obsoleteRowList.Count;
            var newCachesOfControlData = new CacheControlData[newControlCaches];
            var newCachesOfNeedleData = new CacheNeedleData[newControlCaches];
            var newRangeMarkType = new FixedDalranixRowRangeMarkKeyValues[newControlCaches];
            var newCacheIfKnitRow = new bool[newControlCaches];
            var newCacheIfS0Row = new bool[newControlCaches];
            var newCacheDoSuppressKnitIn = new bool[newControlCaches];

            int newCachePos = 0;
            for (int actRow = 0; actRow < this.CachesOfControlData.Length; actRow++)
            {
                if (obsoleteRowList.Contains(actRow))
                {
                    continue;
                }

                newCachesOfControlData[newCachePos] = this.CachesOfControlData[actRow];
                newCachesOfNeedleData[newCachePos] = this.CachesOfNeedleData[actRow];
                newRangeMarkType[newCachePos] = this.RangeMarkType[actRow];
                newCacheIfKnitRow[newCachePos] = this.CacheIfKnitRow[actRow];
                newCacheIfS0Row[newCachePos] = this.CacheIfS0Row[actRow];
                newCacheDoSuppressKnitIn[newCachePos] = this.CacheDoSuppressKnitIn[actRow];
                newCachePos++;
            }

            this.CachesOfControlData = newCachesOfControlData;
            this.CachesOfNeedleData = newCachesOfNeedleData;
            this.RangeMarkType = newRangeMarkType;
            this.CacheIfKnitRow = newCacheIfKnitRow;
            this.CacheIfS0Row = newCacheIfS0Row;
            this.CacheDoSuppressKnitIn = newCacheDoSuppressKnitIn;
      }

      private bool CheckForData(int srcRowIndex, int fromPos, int cntPos)
      {
          // A column holds data when it has a front color, a front action other than DontCare or
          // the zero value, or a symbol other than Undefined; the first such column ends the scan.
          for (int pos = fromPos; pos < fromPos + cntPos; pos++)
          {
              if (CachesOfNeedleData[srcRowIndex].ColorFrontCache[pos].Key != 0 ||
                  (CachesOfNeedleData[srcRowIndex].NaFrontCache[pos] != NeedleActionId.DontCare &&
                   CachesOfNeedleData[srcRowIndex].NaFrontCache[pos] != 0) ||
                  CachesOfNeedleData[srcRowIndex].SymbolIdCache[pos] != SymbolId.Undefined)
              {
                  return true;
              }
          }
          return false;
      }

        #endregion

        #region Validierungen

        internal bool CheckShapeColumns(IReadOnlyList<(PhxSpan<int> actKnitArea, byte actMultiPieceNumber, byte actKwPieceNumber)> knitAreaSpans, ExpandCaData.LayerInfo currentLayer)
        {
            // Flattens the shape areas of the given layer into one list.
            var shapeAreasOfOneFabricPieces =
                (currentLayer == ExpandCaData.LayerInfo.Rear
                     ? this.CaShapeAreasByFabricPieceL1
                     : this.CaShapeAreasByFabricPieceL0)
                .SelectMany(shapeArea => shapeArea)
                .ToList();

            // Knit areas are grouped by multi-piece number (Item2) and then by KW piece number
            // (Item3), and each group must hold as many entries as there are shape areas with the
            // same two numbers. A group without matching areas fails, areas without a group are
            // not checked, and an empty input passes.
            var fabricPieceGroups = knitAreaSpans.GroupBy(knitArea => knitArea.Item2).ToList();
            foreach (var fabricPieceGroup in fabricPieceGroups)
            {
                byte actMultiPieceNumber = fabricPieceGroup.Key;
                var kwPieceGroups = fabricPieceGroup.GroupBy(knitArea => knitArea.Item3).ToList();
                foreach (var kwPieceGroup in kwPieceGroups)
                {
                    byte actKwPieceNumber = kwPieceGroup.Key;
                    var fabricPieces = kwPieceGroup.Select(knitArea => knitArea ).ToList();
                    if (shapeAreasOfOneFabricPieces
                            .Where(shapeArea => shapeArea.CaMultiPieceNumber == actMultiPieceNumber && shapeArea.CaFormPieceNumber == actKwPieceNumber)
                            .ToList().Count != fabricPieces.Count)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion Validierungen

        #endregion Methoden
    }

}
