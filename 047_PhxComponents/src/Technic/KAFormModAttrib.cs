using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Hilfsklasse für Pufferung von Attributen &lt Formmodul Tiles &gt
    /// </summary>
    public class KAFormModAttrib
    {
        private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Hilfsklasse für Pufferung von Attributen &lt Sub Formmodul Tiles &gt
        /// </summary>
        public class KAFormModSubAttrib
        {
            public int BorderPositionOffset { get; set; }
            public IRowData IRowInsert { get; set; }
            /// <summary>
            /// Einfügeposition für Formschild
            /// </summary>
            public int XInsertPos { get; set; } = -1;
            /// <summary>
            /// Breite der 'Einnahme/Zunahme'
            /// </summary>
            public int NarrowWideningWidth { get; set; }
            public byte CoverWidth { get; set; }
            public int CompleteWidth { get; set; }
            /// <summary>
            /// Wichtig: Randposition für 'Normal' Attribute.
            /// Für Shape + VL Attribute wird Randposition auch aus Attribute gelesen
            /// Fallback: -1
            /// </summary>
            public int BorderPosition { get; set; } = -1;
            /// <summary>
            /// Ergänzung: Other-Randposition 
            /// Wird für das Bestimmen der Einfügeposition hilfreich sein
            /// </summary>
            public int OtherBorderPosition { get; set; } = -1;
            public Phx.Components.Data.PatternData.FormFlags FormFlags { get; set; }
            public AttribSide Side { get; set; } = AttribSide.Undefined;
            /// <summary>
            /// Falleswert: JacquardPictureSide.FrontAndBack
            /// </summary>
            public JacquardPictureSide JacquardPictureSide { get; set; } = JacquardPictureSide.FrontAndBack;
            public ShapeNarrowingLook LyingType { get; set; }
            /// <summary>
            /// Randnadeln unterscheiden sich
            /// </summary>
            public int RackStep { get; set; }
            public int RackStepOffset { get; set; }
            public ShapeSteppingDirection ShapeStepDirection { get; set; }
            public ShapeEntryDirection EntryDirection { get; set; }
            /// <summary>
            /// Modulart-Key: - ein Repeat kann 2 Module besitzen
            ///                 0 undefiniert
            ///                 6 Narrowing Modul
            ///                 8 Widening Modul
            /// </summary>
            public ModuleTypes FormModKeyKind { get; set; }
            public ModuleSubTypes FormModKeySubKind { get; set; }
            /// <summary>
            /// Key der Nadeln in FormModul
            /// </summary>
            public Data.KeKey16 MainKey { get; set; } = Data.KeKey16.Empty;
            /// <summary>
            /// Key der Nadeln im anderem FormModul, das auch die gleiche Randnadel hat.
            /// </summary>
            public Data.KeKey16 FModulKey { get; set; } = Data.KeKey16.Empty;
            /// <summary>
            /// Tile in LCC produziert.
            /// </summary>
            public FormKeTile FKeTile { get; set; }
            /// <summary>
            /// Arbeitszone
            /// </summary>
            public KwLayer Layer { get; set; } = NoLayer;
            public int ColumnMark { get; set; } = -1;
            public uint ColumnMarkUid { get; set; }
            public KwLayer ColumnMarkLayer { get; set; }
            public int SubIndex { get; set; }

            /// <summary>
            /// Jacquardtabellen Id
            /// </summary>
            public JKey16 JacquardKey { get; set; } = JKey16.Empty;
            public bool IsJacquardRow { get; set; } = false;

            public AttribSide GetAttributeSide()
            {
                return Side;
            }

            /// <summary>
            /// Gibt den Index in der zugehörigen Attributelist zurück
            /// </summary>
            public int GetSubIndex()
            {
                return SubIndex;
            }

            public int GetKeTileSearchWidth()
            {
                // Inclusive needle range, so needles 5..9 give 5. FKeTile must be set.
                return FKeTile.ToNeedleFm - FKeTile.FromNeedleFm + 1;
            }

            /// <summary>
            /// Die aktuellen Einnahme- und Zunahmebreitendifferenzen werden berücksichtigt
            /// </summary>
            public int GetRealRepeatNarrowingWideningWidth(bool isFirst)
            {
                // FKeTile must be non-null here even though the helper tolerates null, because the
                // second term dereferences it.
                return GetShapeExcessNarrowingWideningWidth() - FKeTile.GetRepeatNarrowWideningWidthReduce(Layer, isFirst);
            }

            /// <summary>
            /// Überschüssige Einnahmebreite im linken oder rechten Bereich der Einnahme wird berücksichtigt
            /// </summary>
            public int GetShapeExcessNarrowingWideningWidth()
            {  // Form Einnahmenbreite + Überschüssige Breite links bzw. rechts
                if (FKeTile == null)
                    return NarrowWideningWidth;

                KeTileVRow firstVRow = FKeTile.KeTileVRowList.FirstOrDefault();
                if (firstVRow == null)
                    return NarrowWideningWidth;

                // The excess width on the attribute's own side is taken from the first visual row
                // only. Any side other than RightSide uses the left excess.
                return NarrowWideningWidth + (AttribSide.RightSide == Side ? firstVRow.ShapeExcessWidthRight : firstVRow.ShapeExcessWidthLeft);
            }

            /// <summary>
            /// Prüft, ob es ein 1x1 Schlüssel ist.
            /// Gibt für 1x1 Schlüssel = true zurück, ansonsten false. 
            /// Wenn Schlüssel aus 'FM-Feld' keine 1x1 Schlüssel enthalten ist, dann immer false.
            /// </summary>
            public bool Is1x1AttributKey()
            {
                ModuleRegionKind nType = MainKey.ModuleRegionKind;
                return false /* other version: ModuleRegionKind.NarrowingReengPart2 == nType || ModuleRegionKind.NarrowingReengPart3 == nType */;
            }

            public bool IsWideningKwStandard()
            {
                return ModuleSubTypes.WideningKwStandard == FormModKeySubKind;
            }

            public bool IsWideningKwPlug()
            {
                return ModuleSubTypes.WideningKwPlug == FormModKeySubKind;
            }

            /// <summary>
            /// Prüft, ob Kennung für Zunahme "KAOP::eWideningModule" entspricht.
            /// </summary>
            public bool IsWidening()
            {
                return ModuleTypes.WideningFormModule == FormModKeyKind;
            }

            /// <summary>
            /// Korrektur der Einnahme-/Zunahmebreite um 1 bei 1x1 Schlüssel auf der linken Seite.
            /// </summary>
            public int Get1X1NarrowWideningWidthCorrection()
            {
                if (AttribSide.LeftSide == Side && Is1x1AttributKey())
                    return 1;

                return 0;
            }


            /// <summary>
            /// NadelAttribute ist 1X1 oder 2x1 Schlüssel.
            /// Randnadel ohne ModulKey gilt 1X1 Schlüssel
            /// </summary>
            /// <param name="key">Nadelnschlüssel</param>
            /// <param name="borderRackStep">Nadelzwischenraum am Rande</param>
            public int GetCoverWidthByKey(KeKey16 key, int borderRackStep)
            {
                // An attribute with Undefined kind stands for an empty border needle and covers
                // nothing.
                if (ModuleTypes.Undefined == FormModKeyKind)
                    return 0;   // hier ist eine leere randnadel

                // A border needle without a module key is treated as 1x1 and covers the full rack
                // step.
                if (key.Key == 0)
                    return borderRackStep;

                switch (key.ModuleRegionKind)
                {
                    // other version: case ModuleRegionKind.NarrowingReengPart2:
                    // case ModuleRegionKind.NarrowingReengPart3:
                    // case ModuleRegionKind.WideningPart2:
                    // case ModuleRegionKind.WideningPart3:
                    // case ModuleRegionKind.WideningProductionPointPart2:
                    // case ModuleRegionKind.WideningProductionPointPart3:
                        // // 2x1 region kinds cover half the rack step using integer division, so a
                        // // step of 3 gives 1.
                        // return borderRackStep / 2;
                    default:
                        return borderRackStep;
                }
            }
        };

        /// <summary>
        /// Comparer
        /// </summary>
        internal class KAFormModAttribComparer : IComparer<KAFormModAttrib>
        {
            public int Compare(KAFormModAttrib a1, KAFormModAttrib a2)
            {
                KAFormModAttrib.KAFormModSubAttrib subkfma1 = a1.ListModSubAttribs?.FirstOrDefault();
                KAFormModAttrib.KAFormModSubAttrib subkfma2 = a2.ListModSubAttribs?.FirstOrDefault();

                if (subkfma1 == null && subkfma2 == null)
                    return 0;

                // An attribute without sub-attributes (null or empty list) sorts before one that
                // has them.
                if (subkfma1 == null)
                    return -1;

                if (subkfma2 == null)
                    return 1;

                if (subkfma1.FormModKeyKind != subkfma2.FormModKeyKind)
                {   // Modul der Randnadel
                    // When the kinds differ, the narrowing form-module kinds and Undefined sort
                    // before every other kind. Two different kinds from this group both return -1,
                    // so the order between them depends on which one is passed first.
                    if (ModuleTypes.NarrowingFormModule == subkfma1.FormModKeyKind ||
                        ModuleTypes.MultiNarrowingFormModule == subkfma1.FormModKeyKind ||
                        ModuleTypes.Undefined == subkfma1.FormModKeyKind)
                        return -1;

                    return 1;
                }

                // When the kinds are equal, attributes are ordered by the ColumnMark of their
                // first sub-attribute, ascending.
                if (subkfma1.ColumnMark == subkfma2.ColumnMark)
                    return 0;

                if (subkfma1.ColumnMark < subkfma2.ColumnMark)
                    return -1;

                return 1;
            }
        };

        #region  Properties

        private IList<KAFormModSubAttrib> listModSubAttribs = new List<KAFormModSubAttrib>();
        /// <summary>
        /// Enthält keine validation. Direktzugriff auf Liste
        /// </summary>
        public IList<KAFormModSubAttrib> ListModSubAttribs
        {
            get { return listModSubAttribs; }
            set { listModSubAttribs = value; }
        }

        public Key16 MaArrangementNr { get; set; } = Key16.Empty;
        public Key16 CaArrangementNr { get; set; } = Key16.Empty;

        public bool EntryDone { get; set; } = false;

        public IRowData IRow { get; set; }
        public IRowData IRowInsert { get; set; }
        public IRowData IRowUpperBorder { get; set; }
        public int VisualRow { get; set; } = 0;

        /// <summary>
        /// Falls andere Produktionsmittel wie: Formkamm wird verwendet, dann von BufferKeTile
        /// zugehörigen Wert in Arbeitszone aus definierten Wert zuordnen.
        /// </summary>
        public IRegionizedModuleData IKeElemData { get; set; }

        /// <summary>
        /// Linker Randposition
        /// Wichtig: Einnahmebreite + Zunahmebreite -> inklusive
        /// VomShape wird der linke oder rechte Border geliefert gegen der Laufrichtung.
        /// Kann Position im Block oder im Repeat
        /// Positionen 'VodN', 'VbkN' und 'RBik' muss von außerhalb extra gesetzt werden.
        /// </summary>
        public int BorderPositionLeft { get; set; }
        /// <summary>
        /// Rechter Randposition
        /// Wichtig: Einnahmebreite + Zunahmebreite -> inklusive
        /// VomShape wird der linke oder rechte Border geliefert gegen der Laufrichtung.
        /// Kann Position im Block oder im Repeat
        /// </summary>
        public int BorderPositionRight { get; set; }

        public int GetBorderPosition()
        {
            // ToRight reads the left values and every other direction (including Undefined) reads
            // the right ones. GetOtherBorderPosition and GetBorderRackStep follow the same rule.
            return (ShapeEntryDirection.ToRight != EntryDirection) ? BorderPositionRight : BorderPositionLeft;
        }

        public int GetOtherBorderPosition()
        {
            return (ShapeEntryDirection.ToRight != EntryDirection) ? BorderPositionLeft : BorderPositionRight;
        }

        public ushort DistanceAttributeValue { get; set; }

        public CompareAttribut Comparison { get; set; }
        public byte AttributeInsideSpanWithinOutside { get; set; }
        public KwMasterAndDocking KwMasterDocking { get; set; }
        public KwMasterAndDocking KwMasterDockingBase { get; set; }
        /// <summary>
        /// Benachbartes, bereits generiertes Attribut (versetztes Modul).
        /// </summary>
        public KAFormModAttrib KaFmDocking { get; set; }
        /// <summary>
        /// Collectiver Attribut muss in zugehörigem Layer keine Attribute im Attributlist befinden.
        /// </summary>
        public KAFormModAttrib KaFmLayerC { get; set; }
        /// <summary>
        /// Linker an- oder freizulegender Span.
        /// </summary>
        public Nullable<ValueTuple<PhxSpan<int>, byte, byte>> SpanDockingL { get; set; }
        /// <summary>
        /// Rechter an- oder freizulegender Span.
        /// </summary>
        public Nullable<ValueTuple<PhxSpan<int>, byte, byte>> SpanDockingR { get; set; }

        public ShapeSteppingDirection ShapeStepDirection { get; set; }
        public ShapeEntryDirection EntryDirection { get; set; }
        public FormFlags FSymbolFormFlags { get; set; }
        public FormFlags BorderFormFlagsLeft { get; set; }
        public FormFlags BorderFormFlagsRight { get; set; }
        public int BorderRackStepLeft { get; set; }
        public int BorderRackStepRight { get; set; }
        public byte KwFormNr { get; set; }
        public byte MultiFormNr { get; set; }

        public int GetBorderRackStep()
        {
            return (ShapeEntryDirection.ToRight != EntryDirection) ? BorderRackStepRight : BorderRackStepLeft;
        }

        public uint PostTransferNr { get; set; }
        public bool IsShapeFlagsOut { get; set; }

        public bool IsKwMasterPieceBase()
        {
            // The bits in KwMasterDockingBase are tested directly: 1 master, 2 docking left, 4
            // docking right.
            return (1 & (byte)KwMasterDockingBase) != 0;
        }

        public bool IsKwDockingToLeftBase()
        {
            return (2 & (byte)KwMasterDockingBase) != 0;
        }

        public bool IsKwDockingToRightBase()
        {
            return (4 & (byte)KwMasterDockingBase) != 0;
        }

        public bool IsFirstSymbolEntry()
        {
            // Only a collective attribute whose base is exactly the master piece is not a first
            // entry.
            if (KwMasterDockingBase != KwMasterDocking && KwMasterAndDocking.KwMasterPiece == KwMasterDockingBase)
                return false;

            return true;
        }

        public bool IsCollective()
        {
            return KwMasterDockingBase != KwMasterDocking;
        }

        /// <summary>
        /// Prüft, ob das Tile des ersten Attributs keinem bestimmten Layer zugeordnet ist.
        /// </summary>
        public bool HasFormModulCollectiveLayer()
        {
            // The index access throws on an empty list. Only a null first entry or a null tile
            // return false.
            FormKeTile ktFM = ListModSubAttribs[0]?.FKeTile;
            if (ktFM == null)
                return false;

            KwLayer rKwLayer = ktFM.GetLayer();
            return NoLayer == rKwLayer;
        }

        private bool? _hasOnlyTransferInVisualRows;
        /// <summary>
        /// Prüft, ob die Visual Rows aller Tiles ausschließlich Umhängen enthalten
        /// (kein Abwerfen und kein Stricken).
        /// </summary>
        public bool HasOnlyTransferInVisualRows()
        {
            // The result is cached on first call and is not recomputed when the list or the tiles
            // change later.
            if (_hasOnlyTransferInVisualRows.HasValue)
                return _hasOnlyTransferInVisualRows.Value;
            // An empty list counts as transfer-only.
            if (!ListModSubAttribs.Any())
            {
                _hasOnlyTransferInVisualRows = true;
                return _hasOnlyTransferInVisualRows.Value;
            }
            bool hasOnlyTransferRows = true;
            foreach (var subAttr in ListModSubAttribs)
            {
                var kte = subAttr?.FKeTile;
                if (kte != null)
                {   // Muss pro Attribut geprüft werden
                    // Each tile overwrites the flag, so the result comes from the tiles up to the
                    // first failing one. Tiles that are null are skipped. A tile with no visual
                    // rows counts as transfer-only, because All on an empty sequence is true.
                    hasOnlyTransferRows = kte.KeTileVRowList.All(
                        i => i.IsTransferInVRow && !i.IsCastOffLoopSinkingInVRow && !i.IsKnittingInVRow);
                    if (!hasOnlyTransferRows)
                        break;
                }
            }
            _hasOnlyTransferInVisualRows = hasOnlyTransferRows;
            return _hasOnlyTransferInVisualRows.Value;
        }

        /// <summary>
        /// Prüft, ob Modulart im Attribut 'WideningKwStandard' ist.
        /// </summary>
        public bool IsWideningKwStandard()
        {
            if (listModSubAttribs == null || listModSubAttribs.Count <= 0)
                return false;

            return ModuleSubTypes.WideningKwStandard == ListModSubAttribs[0].FormModKeySubKind ||
                   false /* other version: ModuleSubTypes.WideningKwStandardMultiStep == ListModSubAttribs[0].FormModKeySubKind */;
        }

        /// <summary>
        /// Prüft, ob Modul multiple step Einnahme ist.
        /// </summary>
        public bool IsMultiStepNarrowing()
        {   // Aus LCC.cs entnommen.
            if (listModSubAttribs == null || listModSubAttribs.Count <= 0)
                return false;

            return ModuleTypes.MultiNarrowingFormModule == ListModSubAttribs[0].FormModKeyKind;
        }

        /// <summary>
        /// Prüft, ob Modul multiple step Zunahme ist.
        /// </summary>
        public bool IsMultiStepWidening()
        {   // Aus LCC.cs entnommen.
            if (listModSubAttribs == null || listModSubAttribs.Count <= 0)
                return false;

            return ModuleTypes.MultiWideningFormModule == ListModSubAttribs[0].FormModKeyKind;
        }

        public bool HasCollectiveLayer()
        {
            return null != KaFmLayerC;
        }

        public IRowData GetInsertRowConsiderCollectiveLayer()
        {
            if (null == KaFmLayerC)
                return null;

            // The later of the two insert rows (the higher RowIndex) wins. IRowInsert on both
            // attributes must be set.
            return (IRowInsert.RowIndex >= KaFmLayerC.IRowInsert.RowIndex) ? IRowInsert : KaFmLayerC.IRowInsert;
        }

        /// <summary>
        /// Prüft ob aktuelle Attribute logisch neben die schon generierte Attr ist.
        /// Daher mit das aktuelle Modul ein versetztes Modul ist.
        /// </summary>
        /// <param name="isFirst">
        /// Prüfung, ob aktuell ist = ListKAOP[0]
        /// </param>
        /// <param name="segmentColumnFromLeftOrRight">
        /// Kante der Aktuellen Aufrufsimulation.
        /// </param>
        /// <param name="side">Linksversetzt oder Rechtsversetzt</param>
        public int GetInsertOffset(bool isFirst, int segmentColumnFromLeftOrRight, AttribSide side)
        {
            // The first attribute, or one with no docked neighbour, has no offset.
            if (isFirst || null == KaFmDocking)
                return 0;

            KAFormModSubAttrib subKfmaPrevious = KaFmDocking.ListModSubAttribs[0];
            var prevTile = subKfmaPrevious?.FKeTile;
            if (prevTile == null)
                return 0;

            var curLayer = ListModSubAttribs[0].Layer;
            var width = prevTile.GetXPositionSymbolCoverWidth(curLayer, true);
            var searchWidth = prevTile.ToNeedleFm - prevTile.FromNeedleFm + 1;

            // A negative cover width, or a column outside 0..searchWidth, gives no offset.
            // searchWidth itself is still accepted.
            if (width < 0 || segmentColumnFromLeftOrRight < 0 || segmentColumnFromLeftOrRight > searchWidth)
                return 0;

            if (AttribSide.RightSide == side)
            {
                // The cover width is mirrored onto the right edge of the tile. Example:
                // searchWidth 10 and width 3 give 6, so column 8 yields an offset of 2.
                int rightWidth = searchWidth - 1 - width;
                return Math.Abs(segmentColumnFromLeftOrRight - rightWidth);
            }

            return Math.Abs(segmentColumnFromLeftOrRight - width);
        }
        #endregion

        /// <summary>
        /// Kehrt die Attributliste um, kürzt sie auf den Randversatz und berechnet Einfügeposition
        /// und Breite neu. Gibt true zurück, wenn Einträge entfernt wurden.
        /// </summary>
        public bool RecalculateModSubAttribsList()
        {
            if (listModSubAttribs == null)
                return false;

            int nAttribListCount = listModSubAttribs.Count;
            // An empty list or a single entry is left untouched and reported as unchanged.
            if (1 >= nAttribListCount)
                return false;

            ModuleTypes nFormModKey = listModSubAttribs.FirstOrDefault()?.FormModKeyKind ?? ModuleTypes.Undefined;
            // Reverse produces a new List, so the field is replaced and any caller still holding
            // the old ListModSubAttribs reference keeps the untrimmed, unreversed list.
            // nFormModKey is read before the reversal, so it comes from the original first entry.
            listModSubAttribs = listModSubAttribs.Reverse().ToList();
            int step = 0;

            if (ModuleTypes.NarrowingFormModule == nFormModKey || ModuleTypes.MultiNarrowingFormModule == nFormModKey)
            {
                if (ShapeEntryDirection.ToRight == EntryDirection)
                {   // Beispiel: --> Gestellung mit slope + edge repeat
                    // The list has just been reversed, so the entry that was last is now processed
                    // first. TakeWhile keeps entries while the running sum of RackStep stays
                    // within BorderRackStepLeft and stops at the first entry that would exceed it.
                    // Example: steps 2, 2, 3 with a border step of 5 keep two entries (2, then 4),
                    // and the third is dropped because the sum would reach 7.
                    listModSubAttribs = listModSubAttribs.TakeWhile(i => (step += i.RackStep) <= BorderRackStepLeft).ToList();

                    // The step counter is reused by the TakeWhile above and has to be reset here.
                    // Without the reset, the insert positions would start from the trimmed total
                    // instead of zero.
                    step = 0;
                    listModSubAttribs.ForEach(i => 
                    { 
                        // The offset is added before the step grows, so the first kept entry
                        // inserts exactly at its BorderPosition. Example: borders 10, 10 with
                        // steps 2, 3 give insert positions 10 and 12.
                        i.XInsertPos = i.BorderPosition + step; 
                        step += i.RackStep;
                        // The width counts both ends inclusively, so a mark at 14 and a border at
                        // 10 give 5. Abs makes the result independent of which side the mark lies
                        // on.
                        i.NarrowWideningWidth = Math.Abs(i.ColumnMark - i.BorderPosition) + 1;
                    });
                    return listModSubAttribs.Count < nAttribListCount;
                }

                // This is the ToLeft (or any non-ToRight) narrowing case. It is bounded by the
                // right border rack step and walks the insert position downward.
                listModSubAttribs = listModSubAttribs.TakeWhile(i => (step += i.RackStep) <= BorderRackStepRight).ToList();

                step = 0;
                listModSubAttribs.ForEach(i => 
                {
                    i.XInsertPos = i.BorderPosition - step;
                    step += i.RackStep;
                    i.NarrowWideningWidth = Math.Abs(i.ColumnMark - i.BorderPosition) + 1;
                });
                return listModSubAttribs.Count < nAttribListCount;
            }

            // Widening mirrors narrowing. Here ToRight moves the insert position downward and the
            // other direction moves it upward, which is the reverse of the narrowing branches
            // above.
            if (ModuleTypes.WideningFormModule == nFormModKey || ModuleTypes.MultiWideningFormModule == nFormModKey)
            { 
                if (ShapeEntryDirection.ToRight == EntryDirection)
                {   // Beispiel: <-- Gestellung mit slope + edge repeat
                    listModSubAttribs = listModSubAttribs.TakeWhile(i => (step += i.RackStep) <= BorderRackStepLeft).ToList();

                    step = 0;
                    listModSubAttribs.ForEach(i => 
                    { 
                        i.XInsertPos = i.BorderPosition - step;
                        step += i.RackStep;
                        i.NarrowWideningWidth = Math.Abs(i.ColumnMark - i.BorderPosition) + 1;
                    });
                    return listModSubAttribs.Count < nAttribListCount;
                }

                listModSubAttribs = listModSubAttribs.TakeWhile(i => (step += i.RackStep) <= BorderRackStepRight).ToList();

                step = 0;
                listModSubAttribs.ForEach(i => 
                {
                    i.XInsertPos = i.BorderPosition + step;
                    step += i.RackStep;
                    i.NarrowWideningWidth = Math.Abs(i.ColumnMark - i.BorderPosition) + 1; 
                });
                return listModSubAttribs.Count < nAttribListCount;
            }

            // For any other module kind, the list stays reversed but is not trimmed, and the
            // method still returns false.
            return false;
        }

        #region Getter + Setter

        public int GetCompleteNarrWidWidth()
        {
            if (listModSubAttribs == null || !listModSubAttribs.Any())
                return 0;

            return listModSubAttribs.Sum(i => i.NarrowWideningWidth);
        }

        public int GetRestNarrWidWidthAtIndex(int nModSubIndex)
        {
            if (listModSubAttribs == null || !listModSubAttribs.Any())
                return 0;

            // Sums the widths from the given index to the end. An index past the end yields 0.
            return listModSubAttribs.Where((l, i) => nModSubIndex <= i).Sum(n => n.NarrowWideningWidth);
        }

        public int GetMinRackingStep()
        {
            if (listModSubAttribs == null || !listModSubAttribs.Any())
                return 0;

            // Without the empty check, Min and Max would throw on an empty sequence. The 0
            // returned here matches a real step of zero.
            return listModSubAttribs.Min(i => i.RackStep);
        }

        public int GetMaxRackingStep()
        {
            if (listModSubAttribs == null || !listModSubAttribs.Any())
                return 0;

            return listModSubAttribs.Max(i => i.RackStep);
        }

        public bool IsRowUpperRangeValid(KAFormModAttrib kaFmAttrib)
        {
            if (null == kaFmAttrib)
                return false;

            if (IRowUpperBorder == null || kaFmAttrib.IRowUpperBorder == null)
                return false;

            // The two row ranges must overlap strictly. Each start row has to lie below the
            // other's upper border, and IRow must be set on both attributes.
            return IRow.RowIndex < kaFmAttrib.IRowUpperBorder.RowIndex && kaFmAttrib.IRow.RowIndex < IRowUpperBorder.RowIndex;
        }

        public int GetInsertPosition(int nModSubIndex)
        {
            // The indexed getters return a sentinel for an out-of-range index (-1, 0, Automatic,
            // Undefined) instead of throwing. The setters silently ignore such an index.
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].XInsertPos;

            return -1;
        }

        public int GetNarrWidWidth(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].NarrowWideningWidth;

            return -1;
        }

        public int GetRackingStep(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].RackStep;

            return -1;
        }

        public ShapeSteppingDirection GetShapeStepDirection(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].ShapeStepDirection;

            return ShapeSteppingDirection.Automatic;
        }

        public ShapeEntryDirection GetEntryDirection(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].EntryDirection;

            return ShapeEntryDirection.Undefined;
        }

        public int GetMarkPosition(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].ColumnMark;

            return -1;
        }

        public uint GetMarkPositionUid(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].ColumnMarkUid;

            return 0;
        }

        public ModuleTypes GetFormModKeyKind(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].FormModKeyKind;

            return ModuleTypes.Undefined;
        }

        public KwLayer GetLayer(int nModSubIndex)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                return listModSubAttribs[nModSubIndex].Layer;

            return NoLayer;
        }

        public bool GetNextBorderColRowPosition(KAFormModSubAttrib kaFMS, ref int nx)
        {
            int x = nx;
            int subIndex = kaFMS.GetSubIndex();
            if (subIndex < 0 || subIndex >= listModSubAttribs.Count)
                return false;

            // Widening moves the border opposite to narrowing for the same entry direction. Only
            // Widening_Module counts as widening here, so the multi-step widening kind takes the
            // narrowing branch.
            if (ModuleTypes.WideningFormModule == listModSubAttribs[subIndex].FormModKeyKind)
            {
                if (ShapeEntryDirection.ToLeft == GetEntryDirection(subIndex))
                    x += GetRackingStep(subIndex);
                else
                    x -= GetRackingStep(subIndex);
            }
            else
            {   
                if (ShapeEntryDirection.ToLeft == GetEntryDirection(subIndex))
                    x -= GetRackingStep(subIndex);
                else
                    x += GetRackingStep(subIndex);
            }

            // Returns true only if the position actually moved. A zero rack step leaves nx as it
            // was and returns false.
            if (x != nx)
            {
                nx = x;
                return true;
            }

            return false;
        }

        public void SetInsertPosition(int nModSubIndex, int xInsertPos)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                listModSubAttribs[nModSubIndex].XInsertPos = xInsertPos;
        }

        public void SetNarrWidWidth(int nModSubIndex, int nNarrWidWidth)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                listModSubAttribs[nModSubIndex].NarrowWideningWidth = nNarrWidWidth;
        }

        public void SetRackingStep(int nModSubIndex, int nRackStep)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                listModSubAttribs[nModSubIndex].RackStep = nRackStep;
        }

        public void SetShapeStepDirection(int nModSubIndex, ShapeSteppingDirection nShapeStepDirection)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                listModSubAttribs[nModSubIndex].ShapeStepDirection = nShapeStepDirection;
        }

        public void SetEntryDirection(int nModSubIndex, ShapeEntryDirection nEntryDirection)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
                listModSubAttribs[nModSubIndex].EntryDirection = nEntryDirection;
        }

        public void SetMarkPosition(int nModSubIndex, int nColumnMark, uint nColumnMarkUid)
        {
            if (0 <= nModSubIndex && nModSubIndex < listModSubAttribs.Count)
            {
                listModSubAttribs[nModSubIndex].ColumnMark = nColumnMark;
                listModSubAttribs[nModSubIndex].ColumnMarkUid = nColumnMarkUid;
            }
        }
        #endregion

        /// <summary>
        /// Markiert bei sich überschneidenden, gegenläufigen Kanten abwechselnd ein Attribut für Nachumhängen.
        /// </summary>
        /// <param name="listKAFormModAttrib"></param>
        public static void CheckForPostTransfer(IList<KAFormModAttrib> listKAFormModAttrib)
        {
            bool isFirst = false;
            if (listKAFormModAttrib == null || listKAFormModAttrib.Count < 2)
                return;

            using (var kAOLGenl = listKAFormModAttrib.GetEnumerator())
            {
                // The guard above ensures at least two items, so this first MoveNext always
                // succeeds.
                kAOLGenl.MoveNext();
                KAFormModAttrib kaFMText = kAOLGenl.Current;

                while (kAOLGenl.MoveNext())
                {
                    // Only a ToRight attribute that is directly followed by a ToLeft attribute is
                    // checked. The opposite order is never marked.
                    if (ShapeEntryDirection.ToRight == kaFMText.EntryDirection &&
                        ShapeEntryDirection.ToLeft == kAOLGenl.Current.EntryDirection &&
                        kaFMText.ListModSubAttribs.Any() &&
                        kAOLGenl.Current.listModSubAttribs.Any())
                    {   // Rechte Kante Ziel
                        KAFormModAttrib.KAFormModSubAttrib kfmRightEntry = kaFMText.ListModSubAttribs[0];
                        KAFormModAttrib.KAFormModSubAttrib kfmLeftEntry = kAOLGenl.Current.listModSubAttribs[0];
                        // The two edges overlap when the right end of the ToRight edge (start +
                        // width - 1) reaches the left end of the ToLeft edge (start - width + 1).
                        // Example: 10 + 4 - 1 = 13 and 15 - 3 + 1 = 13 overlap. Only the first
                        // sub-attribute of each attribute is compared.
                        if ((kfmRightEntry.XInsertPos + kfmRightEntry.CompleteWidth - 1) >=
                            (kfmLeftEntry.XInsertPos - kfmLeftEntry.CompleteWidth + 1))
                        {   // Bei Post-Überweisung gibt es immer 2 Attribute
                            // isFirst alternates between hits. The first overlap marks the later
                            // attribute, and the next overlap marks the earlier one. It is not
                            // reset when pairs do not overlap, so the alternation runs across the
                            // whole list.
                            if (!isFirst)
                            {
                                kAOLGenl.Current.PostTransferNr = 1;
                                isFirst = true;
                            }
                            else
                            {
                                kaFMText.PostTransferNr = 1;
                                isFirst = false;
                            }
                        }
                    }
                    // The window advances one step at a time, so each attribute is compared with
                    // its direct successor only.
                    kaFMText = kAOLGenl.Current;
                }
            }
        }
    }   // end class KAFormModAttrib
}
