/*
 * Builds, for one knitting-element tile, the visual rows (KeTileVRow) and the cover,
 * narrowing/widening and layer values that a form display reads back through the getters.
 * Assigning KeTile runs CalculateFormData, so KeData has to be set first. If KeData or its element
 * data is missing, the call returns at once and changes nothing. CalculateFormData reads the tile
 * attributes and searches the FM row's needle symbols for cover symbols: one cover on non-KW
 * machines, up to two per layer on KW machines. From these it derives tile-relative cover
 * positions and narrowing widths, then turns the execute and needle-allocation rows into entries
 * of keTileVRowList. Each VRow then gets its needle range, layer, match row, spans and insert
 * offset. Drawing modules take a separate path that yields a single VRow over the whole needle
 * bed.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    using System.Drawing;

    /// <summary>
    /// Enthält Informationen für die Visualisierung einer KE; Form/Matrize
    /// </summary>
	public partial class FormKeTile
	{
		/// <summary>
		/// Sentinel layer. It is the initial value of Layer and Layer2, and the fallback when a
		/// row's KwLayer control data carries no knitting layer.
		/// </summary>
		private const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// Liefert/Setzt KEData
        /// </summary>
		public IKeData KeData { get; set; }

		/// <summary>
		/// KeTile. Wenn ein Wert gesetzt wird, werden die VisualRows ermittelt.
		/// </summary>
		private KeTile keTile;

		/// <summary>
		/// Every assignment, including re-assigning the same tile, rebuilds all derived data
		/// through CalculateFormData, which reads KeData. If KeData is assigned after KeTile, the
		/// rebuild returns immediately and the derived values stay as they were.
		/// </summary>
		public KeTile KeTile
		{
			get { return this.keTile; }
			set
			{
				// The backing field must be stored before the rebuild. CalculateFormData and the
				// drawing-module path read keTile directly, and the drawing path also writes
				// FromNeedle and ToNeedle back into it.
				this.keTile = value;
				this.CalculateFormData();
			}
		}


		/// <summary>
		/// Liefert/Setzt die VisualRows anhand des KeTile
		/// </summary>
		public List<KeTileVRow> KeTileVRowList
		{
			get
			{
				// Returns the live list, not a copy, so its contents change whenever
				// CalculateFormData runs again.
				return this.keTileVRowList;
			}

			set
			{
				// After replacing the list, the next CalculateFormData clears and refills the new
				// object; a reference taken earlier from the getter no longer changes.
				this.keTileVRowList = value;
			}
		}

        /// <summary>
        /// Liefert/Setzt den Abstands-Attributwert
        /// </summary>
        public ushort MinDistanceAttributeValue { get; set; }

        /// <summary>
        /// Liefert/Setzt den Attribut Vergleich
        /// </summary>
        public CompareAttribut Comparison { get; set; }

        /// <summary>
        /// Liefert/Setzt den Attribut Halskante (FrontsPictureSide)
        /// </summary>
        public byte AttributeNeck { get; set; }

        /// <summary>
        /// Liefert/Setzt den Rapportteiler Wert
        /// </summary>
        public KwMasterAndDocking KwMasterDocking { get; set; }

        /// <summary>
        /// Inclusive needle range of the form area. CalculateFormData first copies it from the
        /// tile. It then replaces it with the coloured search-row range when one exists and no
        /// RepeatRange1 mark decides the rectangle. The drawing-module path sets it to the whole
        /// needle bed. Tile widths are derived as ToNeedleFm - FromNeedleFm + 1.
        /// </summary>
        public int FromNeedleFm { get; set; }

        public int ToNeedleFm { get; set; }

        /// <summary>
        /// Inclusive needle range of the search-row ranges that carry a non-zero colour key. It is
        /// only written when such ranges exist; otherwise it keeps the values of an earlier
        /// calculation.
        /// </summary>
        public int FromNeedleColor { get; set; }

        public int ToNeedleColor { get; set; }

        /// <summary>
        /// Knitting layer of the column at FromNeedleFm, set at the end of CalculateFormData. It is
        /// L1 when that column has no layer; the drawing-module path does not set it.
        /// </summary>
        public KwLayer? FromNeedleKwLayer { get; set; }

        /// <summary>
        /// Liefert/Setzt FormModulKey
        /// </summary>
        public KeKey16 FormModulKey { get; set; }

        /// <summary>
        /// Liefert/Setzt CoverWidth
        /// </summary>
        private byte CoverWidth { get; set; }

        /// <summary>
        /// Liefert/Setzt CoverWidth (für linke Lage)
        /// </summary>
        private byte CoverWidthL1 { get; set; }

        /// <summary>
        /// Liefert/Setzt CoverWidth2
        /// </summary>
        private byte CoverWidth2 { get; set; }

        /// <summary>
        /// Liefert/Setzt CoverWidth2 (für linke Lage)
        /// </summary>
        private byte CoverWidth2L1 { get; set; }

        /// <summary>
        /// Liefert/Setzt XPositionSymbolCoverWidth
        /// </summary>
        private int XPositionSymbolCoverWidth { get; set; }

        /// <summary>
        /// Liefert/Setzt XPositionSymbolCoverWidth (für linke Lage)
        /// </summary>
        private int XPositionSymbolCoverWidthL1 { get; set; }

        /// <summary>
        /// Liefert/Setzt XPositionSymbolCoverWidth2
        /// </summary>
        private int XPositionSymbolCoverWidth2 { get; set; }

        /// <summary>
        /// Liefert/Setzt XPositionSymbolCoverWidth2 (für linke Lage)
        /// </summary>
        private int XPositionSymbolCoverWidth2L1 { get; set; }


        /// <summary>
        /// Liefert/Setzt RepeatNarrowWideningWidthReduce
        /// </summary>
        private int RepeatNarrowWideningWidthReduce { get; set; }

        /// <summary>
        /// Liefert/Setzt RepeatNarrowWideningWidthReduce (für linke Lage)
        /// </summary>
        private int RepeatNarrowWideningWidthReduceL1 { get; set; }

        /// <summary>
        /// Liefert/Setzt RepeatNarrowWideningWidthReduce2
        /// </summary>
        private int RepeatNarrowWideningWidthReduce2 { get; set; }

        /// <summary>
        /// Liefert/Setzt RepeatNarrowWideningWidthReduce2 (für linke Lage)
        /// </summary>
        private int RepeatNarrowWideningWidthReduce2L1 { get; set; }

        /// <summary>
        /// Liefert/Setzt StartNarrowWideningWidthReduce
        /// </summary>
        private int StartNarrowWideningWidthReduce { get; set; }

        /// <summary>
        /// Liefert/Setzt StartNarrowWideningWidthReduce (für linke Lage)
        /// </summary>
        private int StartNarrowWideningWidthReduceL1 { get; set; }

        /// <summary>
        /// Liefert/Setzt StartNarrowWideningWidthReduce2
        /// </summary>
        private int StartNarrowWideningWidthReduce2 { get; set; }

        /// <summary>
        /// Liefert/Setzt StartNarrowWideningWidthReduce2 (für linke Lage)
        /// </summary>
        private int StartNarrowWideningWidthReduce2L1 { get; set; }

        /// <summary>
        /// Liefert/Setzt NarrowWideningWidth
        /// </summary>
        private int NarrowWideningWidth { get; set; }

        /// <summary>
        /// Liefert/Setzt NarrowWideningWidth (für linke Lage)
        /// </summary>
        private int NarrowWideningWidthL1 { get; set; }

        /// <summary>
        /// Liefert/Setzt NarrowWideningWidth2
        /// </summary>
        private int NarrowWideningWidth2 { get; set; }

        /// <summary>
        /// Liefert/Setzt NarrowWideningWidth2 (für linke Lage)
        /// </summary>
        private int NarrowWideningWidth2L1 { get; set; }

        /// <summary>
        /// Liefert/Setzt das Gruppierungs-Attribut
        /// </summary>
        private AttribGroup Group { get; set; }

        /// <summary>
        /// Ermittelt den Werten für den letztenCoverWidth/CoverWidth2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für CoverWidth</returns>
        public byte GetCoverWidth(KwLayer layer, bool isFirst)
        {
            // Only L1 selects the left-layer values; L0, L0L1, the NoLayer sentinel and any other
            // layer fall through to the base values. isFirst picks the first cover found in scan
            // order, false picks the second. On non-KW machines CalculateFormData fills only the
            // first slot.
            if(KwLayer.L1 == layer)
            {
                return isFirst ? this.CoverWidthL1 : this.CoverWidth2L1;
            }
            else
            {
                return isFirst ? this.CoverWidth : this.CoverWidth2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für den letztenXPositionSymbolCoverWidth/XPositionSymbolCoverWidth2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für XPositionSymbolCoverWidth</returns>
        public int GetXPositionSymbolCoverWidth(KwLayer layer, bool isFirst)
        {
            // After a full CalculateFormData run the value is relative to FromNeedleFm; -1 means
            // no cover symbol was found for that layer and slot. Example: a cover symbol at needle
            // 109 with FromNeedleFm 100 gives 9.
            if (KwLayer.L1 == layer)
            {
                return isFirst ? this.XPositionSymbolCoverWidthL1 : this.XPositionSymbolCoverWidth2L1;
            }
            else
            {
                return isFirst ? this.XPositionSymbolCoverWidth : this.XPositionSymbolCoverWidth2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für den letztenRepeatNarrowWideningWidthReduce/RepeatNarrowWideningWidthReduce2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für RepeatNarrowWideningWidthReduce</returns>
        public int GetRepeatNarrowWideningWidthReduce(KwLayer layer, bool isFirst)
        {
            // Filled only from the execute VRow by SetNarrowingWideningWidthReduceValues. It is 0
            // when the cover lies inside the repeat span, when there is no repeat span, or when no
            // execute VRow was built.
            if (KwLayer.L1 == layer)
            {
                return isFirst ? this.RepeatNarrowWideningWidthReduceL1 : this.RepeatNarrowWideningWidthReduce2L1;
            }
            else
            {
                return isFirst ? this.RepeatNarrowWideningWidthReduce : this.RepeatNarrowWideningWidthReduce2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für den letztenStartNarrowWideningWidthReduce/StartNarrowWideningWidthReduce2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für StartNarrowWideningWidthReduce</returns>
        public int GetStartNarrowWideningWidthReduce(KwLayer layer, bool isFirst)
        {
            // Same layer and slot selection as GetCoverWidth. The value is the start-span
            // reduction computed in SetNarrowingWideningWidthReduceValues, including the side's
            // shape excess width. It is 0 where no start span or cover was found.
            if (KwLayer.L1 == layer)
            {
                return isFirst ? this.StartNarrowWideningWidthReduceL1 : this.StartNarrowWideningWidthReduce2L1;
            }
            else
            {
                return isFirst ? this.StartNarrowWideningWidthReduce : this.StartNarrowWideningWidthReduce2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für den letztenNarrowWideningWidth/NarrowWideningWidth2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für NarrowWideningWidth</returns>
        public int GetNarrowWideningWidth(KwLayer layer, bool isFirst)
        {
            // For the first slot this is the number of needles from the tile edge on the Side
            // through the cover needle. For the second slot it is only the needles between the
            // first and second cover, as computed in CalculateFormData.
            if (KwLayer.L1 == layer)
            {
                return isFirst ? this.NarrowWideningWidthL1 : this.NarrowWideningWidth2L1;
            }
            else
            {
                return isFirst ? this.NarrowWideningWidth : this.NarrowWideningWidth2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für den letztenIsBelow/IsBelow2
        /// </summary>
        /// <param name="layer"> aktuelle Lage</param>
        /// <param name="isFirst">Erste letzte Überlappung?</param>
        /// <returns>Letzer Werten für IsBelow</returns>
        public bool GetIsBelow(KwLayer layer, bool isFirst)
        {
            // The IsBelow values default to true and are only replaced when a cover symbol is
            // found and passed to GetShapeBorderParameter.
            if (KwLayer.L1 == layer)
            {
                return isFirst ? this.IsBelowL1 : this.IsBelow2L1;
            }
            else
            {
                return isFirst ? this.IsBelow : this.IsBelow2;
            }
        }

        /// <summary>
        /// Ermittelt den Werten für Layer
        /// </summary>
        /// <returns>Werten für Layer</returns>
        public KwLayer GetLayer()
        {
            // On KW machines this is L0 when a right-layer cover was found, L1 for a left-layer
            // cover alone, and L0L1 for both. Otherwise it is the tile's KwLayer attribute when
            // present, else the previous value or NoLayer.
            return this.Layer;
        }

        /// <summary>
        /// Ermittelt den Werten für Layer2
        /// </summary>
        /// <returns>Werten für Layer2</returns>
        public KwLayer GetLayer2()
        {
            // Same rule as GetLayer, but driven by the second cover symbol of each layer.
            return this.Layer2;
        }

        /// <summary>
        /// Ermittelt den Werten für Group
        /// </summary>
        /// <returns>Werten für Group</returns>
        public AttribGroup GetGroup()
        {
            // Undefined when the tile attributes carry no group; the drawing-module path leaves
            // the previous value in place.
            return this.Group;
        }

        /// <summary>
        /// Liefert die Anzahl der einzufügenden VisualRows
        /// </summary>
        public int CountInsertVRows { get; set; }

        /// <summary>
        /// Liefert die Anzahl der einzufügenden ExecVRows
        /// </summary>
        public int CountInsertExecVRows { get; set; }

        /// <summary>
        /// Liefert die Anzahl der einzufügenden AdditionalVRows
        /// </summary>
        public int CountInsertAdditionalVRows { get; set; }

        /// <summary>
        /// Liefert den Wert ob die VRows mit NeedleAllocations enthalten sind
        /// </summary>
        public bool HasAdditionalVRowsHaveNeedleAllocs { get; set; }

        /// <summary>
        /// Liefert den Wert ob die IncludeRangeMarkRange enthalten sind
        /// </summary>
        public bool HasIncludeRangeMarkRanges { get; set; }

        /// <summary>
        /// Liefert/Setzt ob diese KE ein Muster/Rapport ohne Rapport-Spalten ist.
        /// </summary>
        public bool HasTileNoRepeatColumns { get; set; }

        /// <summary>
        /// Muster/Rapport ohne alle Zeilen mit RangeMark == NeedleRangeMark.RepeatRange1 oder NeedleRangeMark.RepeatRange2 sind gesetzt?
        /// </summary>
        public bool HasFilteredRepeatRowRanges { get; set; }

        /// <summary>
        /// Liefert die Row mit Attributdaten
        /// </summary>
        public IRowData AttributRow { get; set; }

        /// <summary>
        /// Liefert true wenn die Maschine KW ist, ansonsten false.
        /// </summary>
        /// <returns>
        /// Return True wenn die Maschine KW ist, ansonsten false.
        /// </returns>
        public bool IsKw()
        {
            // A missing KeData, element data or state data reads as a non-KW machine, which makes
            // CalculateFormData take the single-cover path.
            if (this.KeData?.KeElemData?.StateData == null)
            {
                return false;
            }

            return this.KeData.KeElemData.StateData.IsStateKw;
        }

        ///<summary>
        ///  Prüft ob die Seite <paramref name="side"/> ist, gebendenfalls true, ansonsten false.
        ///</summary>
        /// <param name="side">The side.</param>
        /// <returns>
        ///   <c>true</c> Seite ist <paramref name="side"/>, ansonsten false.
        /// </returns>
        public bool HasSameSide(AttribSide side)
        {
            // Side is Undefined until CalculateFormData finds a side attribute, and the
            // drawing-module path forces it back to Undefined, so no concrete side matches there.
            return this.Side == side;
        }

        /// <summary>
        /// Liefert die Breite der VisualRow nach der Cover-Verarbeitung.
        /// </summary>
        /// <param name="isWithShapeExcessWidth">
        /// Wenn whar, gehen die Shape-Excess-Breitenteile mit ein.
        /// </param>
        /// <returns>
        /// Breite der VieualRow oder 0 wenn es die VisualRow nicht gibt.
        /// </returns>
        public int GetFirstVisualRowStartWidht(bool isWithShapeExcessWidth)
        {
            // The width is cached in FirstVisualRowStartWidht, which CalculateFormData resets to
            // -1; once computed, later calls return the cached value.
            if (-1 != FirstVisualRowStartWidht)
            {
                return FirstVisualRowStartWidht;
            }

            // Only the first VRow counts, which is the execute VRow when one was built.
            KeTileVRow keVRow = keTileVRowList.FirstOrDefault();
            if (null == keVRow)
            {
                FirstVisualRowStartWidht = 0;
                return FirstVisualRowStartWidht;
            }

            // Without shape excess the start-span reduction is subtracted. Example: tile width 40
            // and StartNarrowWideningWidthReduce 9 give 31.
            FirstVisualRowStartWidht = isWithShapeExcessWidth ? keVRow.VisualRowTileWidth : keVRow.VisualRowTileWidth - StartNarrowWideningWidthReduce;
            return FirstVisualRowStartWidht;
        }

        /// <summary>
        /// Liefert die Breite der aktuellen Form anhand des KnittingProcessingWidth
        /// </summary>
        /// <param name="isWithShapeExcessWidth">
        /// Wenn wahr, gehen die Shape-Excess-Breitenteile mit ein, anhand der Datenzeilenabarbeitung mit der Datenzeile "Fig" - Figur bei KE's "KEFO" und "KEFG" oder der ersten Datenzeile.
        /// </param>
        /// <returns>
        /// Die Breite der aktuellen Form anhand des KnittingProcessingWidth
        /// </returns>
        public int GetKeTileProcessingWidth(bool isWithShapeExcessWidth)
        {
            // Starts from the ProcessingWidth attribute, or 0 when the attributes or the value are
            // missing. KeTile itself is dereferenced here and must be set.
            int result = this.KeTile.AttribValues?.ProcessingWidth ?? 0;
            if (!isWithShapeExcessWidth)
            {
                return result;
            }
            
            KeTileVRow keVRow = keTileVRowList.FirstOrDefault();
            if (null == keVRow)
            {
                return result;
            }

            // Only the excess on the tile's own side is added; an Undefined or other side adds
            // nothing. Example: ProcessingWidth 30 on the left side with ShapeExcessWidthLeft 3
            // gives 33.
            if (KeTile?.AttribValues?.Side == AttribSide.LeftSide)
            {
                result += keVRow.ShapeExcessWidthLeft;
            }
            else if (KeTile?.AttribValues?.Side == AttribSide.RightSide)
            {
                result += keVRow.ShapeExcessWidthRight;
            }

            return result;
        }

        /// <summary>
        /// Ermittelt den den ersten VisualRow Index eins KE (KeTile).
        /// </summary>
        /// <param name="layer">
        /// Lage anhand dessen der erste VisualRowIndex ermittelt wird.
        /// </param>
        /// <returns>
        /// Den VisualRowIndex anhand der Lage; -1 wenn nicht vorhanden
        /// </returns>
        public int GetFirstVisualRowIndexInTile(KwLayer layer)
        {
            // Without VRows, the first raw row of the tile stands in. The result is therefore a
            // row index either way, or -1 when the tile has no rows.
            if (keTileVRowList == null || !keTileVRowList.Any())
            {
                return this.KeTile?.RowList?.FirstOrDefault()?.RowIndex ?? -1;
            }

            // VisualRowLayer is set per VRow in the last loop of CalculateFormData. VRows given
            // NoLayer there never match a real layer and fall back to the first raw row.
            var vrt = keTileVRowList.FirstOrDefault(i => i.VisualRowLayer == layer);
            if (vrt == null)
            {
                return this.KeTile?.RowList?.FirstOrDefault()?.RowIndex ?? -1;
            }
            else
            {
                return vrt.VisualRowIndex;
            }
        }

        /// <summary>
        /// Ermittelt die Summe der am meisten "matched" VisualRows
        /// </summary>
        /// <returns>
        /// Die Summe der am meisten "matched" VisualRows
        /// </returns>
        public int GetMaxCountVisualRowMatchingGroup()
        {
            // The count is cached in maxCountVisualRowMatchingGroup, which starts at -1.
            if (-1 != this.maxCountVisualRowMatchingGroup)
            {
                return this.maxCountVisualRowMatchingGroup;
            }

            if (this.keTileVRowList == null || !this.keTileVRowList.Any())
            {
                this.maxCountVisualRowMatchingGroup = 0;
                return this.maxCountVisualRowMatchingGroup;
            }

            // -1 marks a VRow without a needle-allocation row above it; such VRows are left out of
            // the grouping.
            List<KeTileVRow> matchVRows = this.KeTileVRowList.Where(vrt => -1 != vrt.VisualRowMatchRow).ToList();
            if (!matchVRows.Any())
            {
                this.maxCountVisualRowMatchingGroup = 0;
                return this.maxCountVisualRowMatchingGroup;
            }

            // Groups by match row index regardless of adjacency. Example: match rows 40, 40, 55,
            // 40 give groups of 3 and 1, so the result is 3.
            this.maxCountVisualRowMatchingGroup = matchVRows.GroupBy<KeTileVRow, int>(c => c.VisualRowMatchRow)
                .Max(g => g.Count());
            return this.maxCountVisualRowMatchingGroup;
        }

		/// <summary>
		/// Ermittelt und Füllt die Row-Daten.
		/// </summary>
		public void CalculateFormData()
		{
			// Without element data nothing is reset; this is also what happens when KeTile is
			// assigned before KeData.
			if (KeData == null || KeData.KeElemData == null)
			{
				return;
			}

            // Reset here so that both the drawing-module path and the early returns below leave
            // these flags false instead of carrying values from an earlier tile.
            this.HasTileNoRepeatColumns = false;
            this.HasFilteredRepeatRowRanges = false;

			// Drawing modules ignore the tile's rows and attributes and get one VRow over the
			// whole needle bed.
			if (ModuleTypes.DrawingModule == this.KeData.KeElemData.ModuleType)
			{
				this.CalculateFormDataForDrawingModul();
				return;
			}

			// From here keTile must be non-null. A tile without rows ends the calculation with the
			// previous VRows and values left in place.
			KeTile.RowData firstRow = keTile.RowList.FirstOrDefault();
			if (null == firstRow)
			{
				return;
			}

			// AttributRow is assigned before the check, so it can end up null while the
			// calculation stops.
			AttributRow = KeData.KeElemData.StateData.GetRowByIndex(firstRow.RowIndex);
			if (null == AttributRow)
			{
				return;
			}

            // The first FM, FM1 or FM2 row supplies the per-needle symbols in which cover symbols
            // are searched; a tile without such a row stops here.
            KeTile.RowData fmRow = keTile.RowList.FirstOrDefault(i => SymbolId.FM == i.SymbolId || SymbolId.FM1 == i.SymbolId || SymbolId.FM2 == i.SymbolId);
            if(null == fmRow)
            {
                return;
            }

            IRowData fmAttrRow = KeData.KeElemData.StateData.GetRowByIndex(fmRow.RowIndex);
            if(null == fmAttrRow)
            {
                return;
            }

            // Side is only overwritten when the attribute exists; otherwise it keeps its current
            // value, which is Undefined for a fresh instance.
            if (null != KeTile.AttribValues?.Side)
            {
                Side = (AttribSide)KeTile.AttribValues.Side;
            }

            if (null == KeTile.AttribValues?.Comparison)
			{
                Comparison = CompareAttribut.Undefined;
			}
			else
			{
                Comparison = (CompareAttribut)KeTile.AttribValues.Comparison;
                // When both Lower and Greater are set, the Equal bit is removed. Example:
                // Lower|Greater|Equal becomes Lower|Greater, while Lower|Equal stays as it is.
                if (0 != (CompareAttribut.Lower & Comparison) && 0 != (CompareAttribut.Greater & Comparison))
                {
                    Comparison &= ~CompareAttribut.Equal;
                }
			}

            // Missing attribute values fall back to 0 for both the distance and the neck byte.
            this.MinDistanceAttributeValue = this.keTile.AttribValues?.CompareAttributValue ?? 0;
            this.AttributeNeck = null != keTile.AttribValues?.FrontsPictureSide ? (byte)keTile.AttribValues.FrontsPictureSide : (byte)0;

            byte coverWidth = 0;
            KwLayer lastLayer;
            bool isBelow;

            // KwMasterDocking and Group fall back to Undefined when their attribute is missing, so
            // values from an earlier tile do not survive.
            if (null != KeTile.AttribValues?.KwMasterAndDocking)
            {
                this.KwMasterDocking = (KwMasterAndDocking)KeTile.AttribValues.KwMasterAndDocking;
            }
            else
            {
                this.KwMasterDocking = KwMasterAndDocking.Undefined;
            }

            if (null != keTile.AttribValues?.Group)
            {
                Group = (AttribGroup)keTile.AttribValues.Group;
            }
            else
            {
                Group = AttribGroup.Undefined;
            }

            // Both layers start from the KwLayer attribute, and the KW cover scan below may
            // overwrite them with L0, L1 or L0L1. Without the attribute they keep their previous
            // values.
            if (null != keTile.AttribValues?.KwLayer)
            {
                lastLayer = (KwLayer)keTile.AttribValues.KwLayer;
                this.Layer = lastLayer;
                this.Layer2 = lastLayer;
            }

            FromNeedleFm = keTile.FromNeedle;
            ToNeedleFm = keTile.ToNeedle;
            // -1 means no cover symbol found. Each later width step checks for it before
            // converting positions to tile-relative ones.
            this.XPositionSymbolCoverWidth = -1;
            this.XPositionSymbolCoverWidthL1 = -1;
            this.XPositionSymbolCoverWidth2 = -1;
            this.XPositionSymbolCoverWidth2L1 = -1;

            // The symbol data is indexed by needle number, both through the index n of the Where
            // overloads and through the indexer in the loops below.
            INeedleDataSymbolId needleSymbolData = fmAttrRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;

            // Daten für Abdecken ermitteln
            if (false == this.IsKw())
            {
                // DF
                SymbolId symbolIdShapeBorder = needleSymbolData.Where((i, n) => i >= SymbolId.Cover9 && i <= SymbolId.Cover1R && i != SymbolId.CoverInactive && n >= keTile.FromNeedle && n <= keTile.ToNeedle).Select(s => s).FirstOrDefault();
                // Non-KW machines use one cover only: the first active Cover9..Cover1R symbol
                // inside the tile's needle range. When none exists, FirstOrDefault yields
                // default(SymbolId), which is still passed to GetShapeBorderParameter.
                this.GetShapeBorderParameter(symbolIdShapeBorder, out ModuleTypes moduleType, out coverWidth, out isBelow);
                this.IsBelow = isBelow;
                this.CoverWidth = coverWidth;

                // The same symbol test is repeated per needle, so the first matching needle from
                // the left becomes the absolute cover position. FromNeedleFm..ToNeedleFm still
                // equal the tile's range at this point.
                List<int> needleNumbers = new List<int>();
                for (int nd = FromNeedleFm; nd <= ToNeedleFm; nd++)
                {
                    SymbolId symbolId = needleSymbolData[nd];
                    if (symbolId >= SymbolId.Cover9 && symbolId <= SymbolId.Cover1R && needleSymbolData[nd] != SymbolId.CoverInactive)
                    {
                        needleNumbers.Add(nd);
                    }
                }

                if (needleNumbers.Any())
                {
                    this.XPositionSymbolCoverWidth = needleNumbers.FirstOrDefault();
                }
            }
            else
            {
	            // KW machines: right-layer cover symbols from both ranges feed the L0 values. On
	            // the right side the list is reversed, so the cover nearest the right edge counts
	            // as the first one.
	            List<SymbolId> shapeBorderSymbolIds = needleSymbolData.Where((i, n) => ((i >= SymbolId.CoverRightLayerFirst && i <= SymbolId.CoverRightLayerLast) ||
		            (i >= SymbolId.CoverRightLayerExtraFirst && i <= SymbolId.CoverRightLayerExtraLast)) &&
		            n >= keTile.FromNeedle && n <= keTile.ToNeedle).Select(s => s).ToList();

	            bool isFirstBorder = true;
	            if (AttribSide.RightSide == this.Side)
	            {
		            shapeBorderSymbolIds.Reverse(); 
	            }

	            // Only the first two symbols are used: the first sets CoverWidth and IsBelow, the
	            // second CoverWidth2 and IsBelow2. The break ignores any further symbols.
	            foreach (SymbolId symbolIdShapeBorder in shapeBorderSymbolIds)
	            {
		            if (isFirstBorder)
		            {
			            this.GetShapeBorderParameter(symbolIdShapeBorder, out ModuleTypes moduleType, out coverWidth, out isBelow);
			            this.IsBelow = isBelow;
			            this.CoverWidth = coverWidth;
			            isFirstBorder = false;
		            }
		            else
		            {
			            byte coverWidth2;
			            this.GetShapeBorderParameter(symbolIdShapeBorder, out ModuleTypes moduleType, out coverWidth2, out bool isBelow2);
			            this.IsBelow2 = isBelow2;
			            this.CoverWidth2 = coverWidth2;
			            break;
		            }
	            }

                // Positions are collected with the same test and reversed the same way, so the
                // first and second positions belong to the same needles as the first and second
                // symbols above. The first position sets Layer to L0, the second sets Layer2.
                List<int> needleNumbers = new List<int>();
                for (int nd = FromNeedleFm; nd <= ToNeedleFm; nd++)
                {
                    SymbolId symbolId = needleSymbolData[nd];
                    if ((symbolId >= SymbolId.CoverRightLayerFirst && symbolId <= SymbolId.CoverRightLayerLast) ||
                        (symbolId >= SymbolId.CoverRightLayerExtraFirst && symbolId <= SymbolId.CoverRightLayerExtraLast))
                    {
                        needleNumbers.Add(nd);
                    }
                }

                isFirstBorder = true;
                if(AttribSide.RightSide == this.Side)
                {
                    needleNumbers.Reverse();
                }

                foreach (int nd in needleNumbers)
                {
                    if (isFirstBorder)
                    {
                        this.XPositionSymbolCoverWidth = nd;
                        this.Layer = KwLayer.L0;
                        isFirstBorder = false;
                    }
                    else
                    {
                        this.XPositionSymbolCoverWidth2 = nd;
                        this.Layer2 = KwLayer.L0;
                        break;
                    }
                }

                // Left-layer cover symbols repeat the scan to fill the L1 variants of the cover
                // width and IsBelow values.
                shapeBorderSymbolIds = needleSymbolData.Where((i, n) => ((i >= SymbolId.CoverLeftLayerFirst && i <= SymbolId.CoverLeftLayerLast) ||
                                                                     (i >= SymbolId.CoverLeftLayerExtraFirst && i <= SymbolId.CoverLeftLayerExtraLast)) &&
                                                                     n >= keTile.FromNeedle && n <= keTile.ToNeedle).Select(s => s).ToList();

	            isFirstBorder = true;
	            if (AttribSide.RightSide == this.Side)
	            {
		            shapeBorderSymbolIds.Reverse();
	            }

	            foreach (SymbolId symbolIdShapeBorder in shapeBorderSymbolIds)
	            {
		            if (isFirstBorder)
		            {
			            this.GetShapeBorderParameter(symbolIdShapeBorder, out ModuleTypes moduleType, out coverWidth, out isBelow);
			            this.IsBelowL1 = isBelow;
			            this.CoverWidthL1 = coverWidth;
			            isFirstBorder = false;
		            }
		            else
		            {
			            byte coverWidth2;
			            this.GetShapeBorderParameter(symbolIdShapeBorder, out ModuleTypes moduleType, out coverWidth2, out bool isBelow2);
			            this.IsBelow2L1 = isBelow2;
			            this.CoverWidth2L1 = coverWidth2;
			            break;
		            }
	            }

	            // Needle positions of the left-layer covers, collected and ordered like the
	            // right-layer ones.
	            needleNumbers = new List<int>();
	            for (int nd = FromNeedleFm; nd <= ToNeedleFm; nd++)
	            {
		            SymbolId symbolId = needleSymbolData[nd];
		            if ((symbolId >= SymbolId.CoverLeftLayerFirst && symbolId <= SymbolId.CoverLeftLayerLast) ||
		                (symbolId >= SymbolId.CoverLeftLayerExtraFirst && symbolId <= SymbolId.CoverLeftLayerExtraLast))
		            {
			            needleNumbers.Add(nd);
		            }
	            }

	            isFirstBorder = true;
	            if (AttribSide.RightSide == this.Side)
	            {
		            needleNumbers.Reverse();
	            }

                // The first left-layer position turns Layer into L0L1 when a right-layer cover was
                // already found, otherwise into L1; the second does the same for Layer2. Example:
                // a right cover at 112 and a left cover at 118 give Layer L0L1, while a left cover
                // alone gives L1.
                foreach (int nd in needleNumbers)
                {
                    if (isFirstBorder)
                    {
                        this.XPositionSymbolCoverWidthL1 = nd;
                        this.Layer = KwLayer.L0 == this.Layer ? KwLayer.L0L1 : KwLayer.L1;
                        isFirstBorder = false;
                    }
                    else
                    {
                        this.XPositionSymbolCoverWidth2L1 = nd;
                        this.Layer2 = KwLayer.L0 == this.Layer2 ? KwLayer.L0L1 : KwLayer.L1;
                        break;
                    }
                }
            }

            // hasRectValuesFromRangeMarks decides below whether the coloured search-row range may
            // replace the form's needle range.
            bool hasRectValuesFromRangeMarks = false;
            this.HasIncludeRangeMarkRanges = false;

			// Bereiche aus RangeMarks ermitteln
            KeTile.RowData includeRowRM = this.keTile.RowList.FirstOrDefault(i => i.RangeMarkRanges != null && i.RangeMarkRanges.Any());
            // Range marks are taken from the first tile row that has any. Include ranges are
            // active only when a StartRange mark exists and the marks are in non-decreasing enum
            // order; one out-of-order pair switches them off.
            if (null != includeRowRM && null != includeRowRM.RangeMarkRanges)
            {
	            KeTile.NeedleRangeMarkItem[] rmKeTileRowRanges = includeRowRM.RangeMarkRanges.ToArray();
                this.HasIncludeRangeMarkRanges = rmKeTileRowRanges.Any(i => NeedleRangeMark.StartRange == i.RangeMark);
                if (this.HasIncludeRangeMarkRanges && rmKeTileRowRanges.Length > 1)
                {
                    for (int n = 1; n < rmKeTileRowRanges.Length; n++)
                    {
                        if(rmKeTileRowRanges[n - 1].RangeMark > rmKeTileRowRanges[n].RangeMark)
                        {
                            this.HasIncludeRangeMarkRanges = false;
                            break;
                        }
                    }
                }

                // Without include ranges, a RepeatRange1 mark keeps the needle range from the tile
                // instead of the coloured search-row range below.
                if (false == this.HasIncludeRangeMarkRanges)
                {
                    hasRectValuesFromRangeMarks = includeRowRM.RangeMarkRanges.Any(i => NeedleRangeMark.RepeatRange1 == i.RangeMark);
                }
            }

            // All insert counts and reduction values are reset before the rows are examined, so an
            // early return below leaves zeros rather than values of a previous tile.
            this.CountInsertVRows = 0;
            this.CountInsertExecVRows = 0;
            this.CountInsertAdditionalVRows = 0;
            this.RepeatNarrowWideningWidthReduce = 0;
            this.RepeatNarrowWideningWidthReduceL1 = 0;
            this.StartNarrowWideningWidthReduce = 0;
            this.StartNarrowWideningWidthReduceL1 = 0;
            this.RepeatNarrowWideningWidthReduce2 = 0;
            this.RepeatNarrowWideningWidthReduce2L1 = 0;
            this.StartNarrowWideningWidthReduce2 = 0;
            this.StartNarrowWideningWidthReduce2L1 = 0;
            this.HasAdditionalVRowsHaveNeedleAllocs = false;

            // Only execute rows and needle-allocation search rows become VRows. Without them the
            // calculation stops before keTileVRowList is cleared, so its previous entries remain.
            KeTile.RowData[] rows = this.keTile.RowList.Where(i => i.SymbolId.IsExecuteRowSymbol() || i.SymbolId.IsSearchRowNeedleAllocation()).ToArray();
            if (false == rows.Any())
            {
                return;
            }

            // Needle-allocation search rows in RowList order. Their row indexes are later scanned
            // from the end to find the nearest one above each VRow.
            KeTile.RowData[] rowsSr = this.keTile.RowList.Where(i => i.SymbolId.IsSearchRowNeedleAllocation()).ToArray();
            int[] rowsIndexesSr = rowsSr.Select(s => s.RowIndex).ToArray();

            int visualIndexWithoutExecs = -1;
            // At most one execute VRow is inserted, and only when some row is an insert or
            // overwrite-ref execute row.
            this.CountInsertExecVRows = rows.Any(i => i.SymbolId.IsExecuteRowInsertOrRowOverwriteRef()) ? 1 : 0;

            // Gruppierung für Farbauswahl ist aktiv wenn wahr
            int fromNeedle = -1;
            int countNeedlesFrColors = 0;
            // The coloured ranges are treated as one block: the start of the first coloured range
            // plus the sum of all coloured counts. Example: ranges at 10 with 4 needles and at 14
            // with 3 give 10..16. Ranges at 10 (4) and 20 (3) also give 10..16, since gaps are not
            // counted.
            foreach (SearchRowRange isw in this.keTile.SearchRowRanges)
            {
                if (0 != isw.Color.Key)
                {
                    if (fromNeedle == -1)
                    {
                        fromNeedle = isw.Span.Start;
                    }
                    countNeedlesFrColors += isw.Span.Count;
                }
            }

            if (0 < countNeedlesFrColors)
            {
                this.FromNeedleColor = fromNeedle;
                this.ToNeedleColor = fromNeedle + countNeedlesFrColors - 1;

                if (false == hasRectValuesFromRangeMarks)
                {
                    this.FromNeedleFm = fromNeedle;
                    this.ToNeedleFm = this.FromNeedleFm + countNeedlesFrColors - 1;
                }
            }

            // Ermittlung Visuelle Zeile für die Datenzeilen
            List<int> visRows = new List<int>();
            // Visual numbers start at 4 for design technic modules and at 1 otherwise. For each
            // row not covered by an earlier range, GetVisRowRange returns the rows of one visual
            // row and the last covered row index. Each returned row adds an entry with the current
            // number, and the number advances once per non-empty range.
            if (null != this.KeTile)
            {
                // Einsetzung
                visualIndexWithoutExecs = this.KeData.IsDesignTechnicModule() ? 4 : 1;

                int lastVisRowIndex = -1;
                RowDataType rowDataType = this.KeData.IsDesignTechnicModule() ? RowDataType.DesignRowType : RowDataType.TechnicRowType;
                for (int nd = 0; nd < rows.Length; nd++)
                {
                    if (rows[nd].RowIndex > lastVisRowIndex)
                    {
                        var visRowRange = ik.GetVisRowRange(this.KeData.KeElemData.StateData, this.KeTile, rows[nd].RowIndex, rowDataType, out int lastRowIndex);
                        IRowData[] irdArr = visRowRange as IRowData[] ?? visRowRange.ToArray();
                        // visRows is paired with rows by position, not by row index; the data-row
                        // loop checks ind against visRows.Count before reading it.
                        foreach (IRowData ird in irdArr)
                        {
                            visRows.Add(visualIndexWithoutExecs);
                        }

                        if (irdArr.Any())
                        {
                            visualIndexWithoutExecs++;
                        }
                        if (lastRowIndex > lastVisRowIndex)
                        {
                            lastVisRowIndex = lastRowIndex;
                        }
                    }
                }
            }

            // Einsetzung nicht in Ausführung und z.B. Reinzeichnung
            else
            {
                for (int nd = 0; nd < rows.Length; nd++)
                {
                    // This branch takes the visual row numbers already stored on the rows.
                    visRows.Add(this.KeData.KeElemData.StateData.GetRowByIndex(rows[nd].RowIndex).VisualRowNumber);
                }
            }

            int[] visrows = visRows.ToArray();
            // With no visual rows there is nothing to show, and the cover positions stay absolute
            // needle numbers.
            if (!visrows.Any())
            {
                return;
            }

            // Cover positions become relative to FromNeedleFm, which may already be the coloured
            // range. Example: FromNeedleFm 100 and ToNeedleFm 139 (width 40). On the left side,
            // covers at 109 and 119 give positions 9 and 19 and widths 10 and 10. On the right
            // side, where the first cover is the rightmost, 119 and then 109 give widths 21 and 31
            // - 21 = 10.
            if (-1 != this.XPositionSymbolCoverWidth)
            {
                this.XPositionSymbolCoverWidth -= this.FromNeedleFm;
                this.NarrowWideningWidth = AttribSide.RightSide == Side ? ToNeedleFm - FromNeedleFm + 1 - this.XPositionSymbolCoverWidth : this.XPositionSymbolCoverWidth + 1;
                if (-1 != this.XPositionSymbolCoverWidth2)
                {
                    this.XPositionSymbolCoverWidth2 -= this.FromNeedleFm;
                    this.NarrowWideningWidth2 = AttribSide.RightSide == Side ? ToNeedleFm - FromNeedleFm + 1 - this.XPositionSymbolCoverWidth2 : this.XPositionSymbolCoverWidth2 + 1;
                    this.NarrowWideningWidth2 -= this.NarrowWideningWidth;
                }
            }
            else
            {
                // Without a cover the whole form width narrows, and the second width is 0.
                this.NarrowWideningWidth = ToNeedleFm - FromNeedleFm + 1;
                this.NarrowWideningWidth2 = 0;
            }

            // Same conversion and widths for the left-layer (L1) covers.
            if (-1 != this.XPositionSymbolCoverWidthL1)
            {
                this.XPositionSymbolCoverWidthL1 -= this.FromNeedleFm;
                this.NarrowWideningWidthL1 = AttribSide.RightSide == Side ? ToNeedleFm - FromNeedleFm + 1 - this.XPositionSymbolCoverWidthL1 : this.XPositionSymbolCoverWidthL1 + 1;
                if (-1 != this.XPositionSymbolCoverWidth2L1)
                {
                    this.XPositionSymbolCoverWidth2L1 -= this.FromNeedleFm;
                    this.NarrowWideningWidth2L1 = AttribSide.RightSide == Side ? ToNeedleFm - FromNeedleFm + 1 - this.XPositionSymbolCoverWidth2L1 : this.XPositionSymbolCoverWidth2L1 + 1;
                    this.NarrowWideningWidth2L1 -= this.NarrowWideningWidthL1;
                }
            }
            else
            {
                this.NarrowWideningWidthL1 = ToNeedleFm - FromNeedleFm + 1;
                this.NarrowWideningWidth2L1 = 0;
            }

            // VisualRows einfügen
            this.keTileVRowList.Clear();
            // This first KeTileVRow object is only added to the list when an execute VRow is
            // inserted.
            KeTileVRow keVRow = new KeTileVRow(this, this.KeData.KeElemData);
            // The execute VRow takes the visual number of the first row.
            visualIndexWithoutExecs = visrows[0];

            // ExecRows
            if (0 < CountInsertExecVRows)
            {
                keVRow.VisualRow = visualIndexWithoutExecs;
                // The execute VRow stands for the first execute row. Its flags OR together all
                // following rows that share its visual number, and its knit direction comes from
                // the first knitting row among them.
                int indexExec = Array.FindIndex(rows, i => i.SymbolId.IsExecuteRowSymbol());
                if (-1 == indexExec)
                {
                    return;
                }

                keVRow.VisualRowIndex = rows[indexExec].RowIndex;
                keVRow.VisualRowTileWidth = ToNeedleFm - FromNeedleFm + 1;
                keVRow.SymbolId = rows[indexExec].SymbolId;
                for (int i = indexExec; i < rows.Length; i++)
                {
                    if (keVRow.VisualRow != visrows[i])
                    {
                        break;
                    }

                    keVRow.IsKnittingInVRow |= rows[i].IsKnittingInRow;
                    keVRow.IsCastOffLoopSinkingInVRow |= rows[i].IsCastOffLoopSinkingInRow;
                    keVRow.IsTransferInVRow |= rows[i].IsTransferInRow;
                    if (rows[i].IsKnittingInRow && !keVRow.VisualRowKnitDirection.HasValue)
                    {
                        IRowData knittingInRow = keTile.StateData.GetRowByIndex(rows[i].RowIndex);
                        keVRow.VisualRowKnitDirection = knittingInRow?.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)?.CarriageDirectionInstruction;
                    }
                }

                // Spans and shape excess widths come from the tile's repeat row ranges over the
                // full form width. Without any span the calculation stops, leaving an empty list.
                keVRow.GetRealVRowSpans(this.keTile.RepeatRowRanges, this.FromNeedleFm, keVRow.VisualRowTileWidth, this.Side, out keVRow.SpansSRE, ref keVRow.ShapeExcessWidthLeft, ref keVRow.ShapeExcessWidthRight);
                if (!keVRow.SpansSRE.Any())
                {
                    return;
                }

                // Only the execute VRow feeds the narrowing reduction values, so without one they
                // stay 0.
                this.SetNarrowingWideningWidthReduceValues(keVRow);
                this.keTileVRowList.Add(keVRow);
            }

            // Datenzeilen
            int visualIndex = 0;
            bool insertedExecInsertOrOverwriteRefRow = false; // Einsetzung Verzeichnis wurde eingesetzt
            CarriageDirection? previewCarriageDirection = null;
            // firstVisRowIndexDataRows holds the visual number of the last VRow started. With an
            // execute VRow it starts at that VRow's number, so data rows sharing it merge into it.
            // Otherwise it starts one below visrows[0], so the first data row opens a new VRow.
            int firstVisRowIndexDataRows = 0 < CountInsertExecVRows ? visualIndexWithoutExecs : visualIndexWithoutExecs - 1;
            for (int ind = 0; ind < rows.Length; ind++)
            {
                if (ind < visRows.Count)
                {
                    // visualIndex is assigned inside the condition. Once ind is past visRows it
                    // keeps its last value and no new VRow is started. Needle-allocation rows
                    // never open a VRow.
                    if ((visualIndex = visRows[ind]) != firstVisRowIndexDataRows)
                    {
                        // NA-Rows werden im KeVVRowItem gesetzet
                        if (false == rows[ind].SymbolId.IsSearchRowNeedleAllocation())
                        {
                            // A new VRow starts at each change of the visual number and collects
                            // the flags of the consecutive rows with that number. Its knit
                            // direction is the first one any of those rows carries, falling back
                            // to the direction of a needle-allocation row seen just before.
                            keVRow = new KeTileVRow(this, this.KeData.KeElemData) { VisualRow = visualIndex, VisualRowIndex = rows[ind].RowIndex };
                            firstVisRowIndexDataRows = visualIndex;
                            keVRow.SymbolId = rows[ind].SymbolId;
                            for (int n = ind; n < rows.Length; n++)
                            {
                                if (visualIndex != visRows[n])
                                {
                                    break;
                                }

                                keVRow.IsKnittingInVRow |= rows[n].IsKnittingInRow;
                                keVRow.IsCastOffLoopSinkingInVRow |= rows[n].IsCastOffLoopSinkingInRow;
                                keVRow.IsTransferInVRow |= rows[n].IsTransferInRow;
                                if (!keVRow.VisualRowKnitDirection.HasValue)
                                {
                                    IRowData knittingInRow = keTile.StateData.GetRowByIndex(rows[n].RowIndex);
                                    keVRow.VisualRowKnitDirection = knittingInRow?.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)?.CarriageDirectionInstruction;
                                    if (!keVRow.VisualRowKnitDirection.HasValue && previewCarriageDirection.HasValue)
                                    {
                                        keVRow.VisualRowKnitDirection = previewCarriageDirection.Value;
                                    }
                                }
                            }

                            // wenn Nachverzeichnis kommt setze den "Ausführungszeile-Überschreiben" ein, außer NK
                            if (rows[ind].SymbolId.IsExecuteRowOverwrite() || (false == insertedExecInsertOrOverwriteRefRow && rows[ind].SymbolId.IsExecuteRowOverwriteRef()))
                            {
                                // An overwrite execute row counts as an additional insert each
                                // time, an overwrite-ref row only the first time. The lookup at
                                // RowIndex - 1 only finds a search row directly above the VRow's
                                // first row.
                                var datenZeile = rowsSr.FirstOrDefault(i => keVRow.VisualRowIndex - 1 == i.RowIndex);
                                if (null == datenZeile || (null != datenZeile && datenZeile.SymbolId.IsSearchRowNeedleAllocation()))
                                {
                                    this.CountInsertAdditionalVRows++;
                                    if (rows[ind].SymbolId.IsExecuteRowOverwriteRef())
                                    {
                                        insertedExecInsertOrOverwriteRefRow = true;
                                    }
                                }
                            }

                            this.keTileVRowList.Add(keVRow);
                            // The carried-over carriage direction applies to one VRow only.
                            previewCarriageDirection = null;
                        }
                    }
                }

                // A needle-allocation row whose visual number differs from the current VRow stores
                // its carriage direction for the next VRow; the value is null when the row has
                // none.
                if (visualIndex != firstVisRowIndexDataRows && rows[ind].SymbolId.IsSearchRowNeedleAllocation())
                {
                    previewCarriageDirection = keTile.StateData.GetRowByIndex(rows[ind].RowIndex)?.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection)?.CarriageDirectionInstruction;
                }

                // Rechteck-Markierungsbereiche ermitteln
                if (null != rows[ind].RangeMarkRanges)
                {
                    // Marks of every row, needle-allocation rows included, enlarge the rectangles
                    // of keVRow as it stands, that is, the VRow most recently started.
                    foreach (KeTile.NeedleRangeMarkItem rmItem in rows[ind].RangeMarkRanges)
                    {
                        switch (rmItem.RangeMark)
                        {
                            case NeedleRangeMark.StartRange:
                                this.SetRectValues(ref keVRow.rectStartRange, rows[ind].RowIndex, rmItem);
                                break;
                            case NeedleRangeMark.RepeatRange1:
                                this.SetRectValues(ref keVRow.rectRepeat1Range, rows[ind].RowIndex, rmItem);
                                break;
                            case NeedleRangeMark.RepeatRange2:
                                this.SetRectValues(ref keVRow.rectRepeat2Range, rows[ind].RowIndex, rmItem);
                                break;
                            case NeedleRangeMark.EndRange:
                                this.SetRectValues(ref keVRow.rectEndRange, rows[ind].RowIndex, rmItem);
                                break;
                            // Empty and any other mark leave the rectangles unchanged.
                            case NeedleRangeMark.Empty:
                            // other version: case NeedleRangeMark.Common:
                            default:
                                break;
                        }
                    }
                }
            }

            // HasAdditionalVRowsHaveNeedleAllocs needs both an additional insert and at least one
            // needle-allocation search row in the tile.
            if (0 < CountInsertAdditionalVRows)
            {
                if (rowsIndexesSr.Any())
                {
                    this.HasAdditionalVRowsHaveNeedleAllocs = true;
                }
            }


            // Einsetzung Verzeichnis wurde eingesetzt
            // Versetze  Einsetzung Logic
            int idOffset = 0;
            // LogicInsertOffset numbers the VRows relative to the first overwrite-ref VRow.
            // Example: five VRows with the ref at index 2 get -2, -1, 0, 1, 2. A later ref VRow
            // restarts at 0. Without a ref VRow the offsets run 0, 1, 2 and so on.
            int indexRef = keTileVRowList.FindIndex(i => i.SymbolId.IsExecuteRowOverwriteRef());
            
            if (-1 != indexRef)
            {
	            idOffset = -indexRef;
	            int n = 0;
	            keTileVRowList.ForEach(i =>
	            {
		            if (n < indexRef)
		            {
			            i.LogicInsertOffset = idOffset++;
		            }
		            else if (i.SymbolId.IsExecuteRowOverwriteRef())
		            {
			            idOffset = 0;
			            i.LogicInsertOffset = idOffset;
		            }
		            else
		            {
			            i.LogicInsertOffset = ++idOffset;
		            }

		            n++;
	            });
            }
            else
            {
	            keTileVRowList.ForEach(i => { i.LogicInsertOffset = idOffset++; });
            }

            // Einsetzung
            this.CountInsertVRows = this.CountInsertExecVRows + this.CountInsertAdditionalVRows;

            // isFirst marks the first VRow, which keeps the full form width when no
            // needle-allocation row lies above it. CountInsertVRows, set just before, is the
            // execute VRow (0 or 1) plus the additional overwrite inserts.
            bool isFirst = true;
            // ToArray iterates a snapshot of the list, while the VRow objects themselves are
            // modified in place.
            foreach (KeTileVRow vri in this.keTileVRowList.ToArray())
            {
                int idMatchingRow = -1;
                // Scanning rowsIndexesSr from the end picks the last search row whose index is
                // below the VRow's row. With ascending row order that is the nearest one above;
                // the result is -1 when there is none.
                for (int n = rowsIndexesSr.Length - 1; 0 <= n; n--)
                {
                    if (rowsIndexesSr[n] < vri.VisualRowIndex)
                    {
                        idMatchingRow = rowsIndexesSr[n];
                        break;
                    }
                }

                // Defaults: the whole form range and no needle-allocation symbols.
                vri.VisualRowFromNeedle = FromNeedleFm;
                vri.VisualRowTileWidth = ToNeedleFm - FromNeedleFm + 1;
                vri.NaSymbolId = null;

                if (0 <= idMatchingRow)
                {
                    IRowData row = this.KeData.KeElemData.StateData.GetRowByIndex(idMatchingRow);

                    INeedleDataSymbolId naDataRow = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;

                    // Erste Nadelern finden
                    int nd = this.KeTile.FromNeedle;
                    // The VRow's needle range is the first contiguous run of needle-allocation
                    // symbols in the matched row. Example: such symbols on needles 104..111 of a
                    // 100..139 tile give VisualRowFromNeedle 104 and width 8. Without any, the
                    // first loop runs past ToNeedle and the width is 0.
                    while (nd >= this.KeTile.FromNeedle && nd <= this.KeTile.ToNeedle
                                                        && !naDataRow[nd].IsNeedleAllocationSymbol())
                    {
                        nd++;
                    }

                    int tileWidth = 0;
                    vri.VisualRowFromNeedle = nd;
                    while (nd <= this.KeTile.ToNeedle && naDataRow[nd].IsNeedleAllocationSymbol())
                    {
                        tileWidth++;
                        nd++;
                    }

                    vri.VisualRowTileWidth = tileWidth;

                    INeedleDataSymbolId symIdRow1 = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;
                    // NaSymbolId copies exactly the symbols of that run.
                    vri.NaSymbolId = symIdRow1.Where((i, n) => n >= vri.VisualRowFromNeedle && n < vri.VisualRowFromNeedle + vri.VisualRowTileWidth).ToArray();

                    row = KeData.KeElemData.StateData.GetRowByIndex(vri.VisualRowIndex);
                    // The layer comes from the VRow's own row, not from the matched search row; it
                    // is NoLayer when that row carries none.
                    vri.VisualRowLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? NoLayer;
                }
                else if (!isFirst)
                {
                    // Later VRows without a match row take their range from MnInvisible markers.
                    // Across all rows of the visual row, the lowest and highest marker needles
                    // inside the tile bound the range.
                    IList<IRowData> rangeRows;
                    IRowData row;
                    int technicalRowIndex;

                    // With design rows present, the range is looked up by the row's id; otherwise
                    // it is looked up by tile and row index.
                    if (this.KeData.KeElemData.StateData.DesignRows.Any())
                    {
                        row = this.KeData.KeElemData.StateData.GetRowByIndex(vri.VisualRowIndex);
                        rangeRows = ik.GetVisRowRange(this.KeData.KeElemData.StateData, row.RowId, RowDataType.TechnicRowType, out technicalRowIndex);
                    }
                    else
                    {
                        rangeRows = ik.GetVisRowRange(this.KeData.KeElemData.StateData, this.KeTile, vri.VisualRowIndex, RowDataType.TechnicRowType, out technicalRowIndex);
                    }

                    if (null != rangeRows)
                    {
                        int minIndex = int.MaxValue;
                        int maxIndex = int.MinValue;
                        bool isFirstRow = true;
                        foreach (IRowData ird in rangeRows)
                        {
                            if (isFirstRow)
                            {
                                // The first row of the range decides the layer.
                                vri.VisualRowLayer = ird.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)!.KnittingLayer ?? NoLayer;
                                isFirstRow = false;
                            }

                            INeedleDataSymbolId symIdRowNd = ird.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!;
                            for (int nd1 = this.keTile.FromNeedle; nd1 < this.keTile.ToNeedle + 1; nd1++)
                            {
                                if ((SymbolId.MnInvisible == symIdRowNd[nd1]) && nd1 < minIndex)
                                {
                                    minIndex = nd1;
                                }

                                if ((SymbolId.MnInvisible == symIdRowNd[nd1]) && nd1 > maxIndex)
                                {
                                    maxIndex = nd1;
                                }
                            }
                        }

                        // Two distinct markers are needed; one marker or none leaves the full form
                        // range. The range covers only the needles strictly between them. Example:
                        // markers at 102 and 120 give VisualRowFromNeedle 103 and width 17, that
                        // is, needles 103..119.
                        if (minIndex < int.MaxValue && maxIndex > int.MinValue && (minIndex != maxIndex))
                        {
                            vri.VisualRowFromNeedle = minIndex + 1;
                            vri.VisualRowTileWidth = maxIndex - vri.VisualRowFromNeedle;
                        }
                    }
                }

                // Spans are recomputed with the final range. SetNarrowingWideningWidthReduceValues
                // is not run again, so the reduction values still come from the execute VRow's
                // earlier spans.
                vri.VisualRowMatchRow = idMatchingRow;
                vri.GetRealVRowSpans(this.keTile.RepeatRowRanges, vri.VisualRowFromNeedle, vri.VisualRowTileWidth, Side, out vri.SpansSRE, ref vri.ShapeExcessWidthLeft, ref vri.ShapeExcessWidthRight);
                isFirst = false;
            }

            int matchingIndex = -1;
            KeTileVRow preViItem = null;
            // Consecutive VRows with the same match row form a group. The first gets
            // FirstVisualRowOfMatchGroup, and every member copies its VisualRowIndex. The last
            // gets LastVisualRowOfMatchGroup when the next VRow has no match row, starts a new
            // group, or the list ends. Example: match rows 40, 40, -1, 55 mark VRow 0 first, VRow
            // 1 last, and VRow 3 both first and last.
            foreach (KeTileVRow itVrri in keTileVRowList)
            {
                if (-1 != itVrri.VisualRowMatchRow && matchingIndex != itVrri.VisualRowMatchRow)
                {
                    itVrri.FirstVisualRowOfMatchGroup = true;
                    itVrri.FirstVisualRowIndexMatchGroup = itVrri.VisualRowIndex;
                    matchingIndex = itVrri.VisualRowMatchRow;
                }

                if (preViItem != null && -1 != preViItem.VisualRowMatchRow)
                {
                    if (-1 == itVrri.VisualRowMatchRow || itVrri.FirstVisualRowOfMatchGroup)
                    {
                        preViItem.LastVisualRowOfMatchGroup = true;
                    }
                }

                if (preViItem != null && -1 != preViItem.VisualRowMatchRow && preViItem.VisualRowMatchRow == itVrri.VisualRowMatchRow)
                {
                    itVrri.FirstVisualRowIndexMatchGroup = preViItem.FirstVisualRowIndexMatchGroup;
                }

                preViItem = itVrri;
            }

            if (preViItem != null && -1 != preViItem.VisualRowMatchRow)
            {
                preViItem.LastVisualRowOfMatchGroup = true;
            }

            // Invalidates the cache used by GetFirstVisualRowStartWidht.
            FirstVisualRowStartWidht = -1;
            
            KwLayer? firstLayer = null;
            // The column at FromNeedleFm supplies the layer of the form's first needle; L1 is used
            // when the column or its layer is missing.
            IControlDataColumnKwLayer nPatrowwithkwlayer = this.KeData.KeElemData.StateData.GetColumnByIndex(FromNeedleFm)?.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer);
            if (nPatrowwithkwlayer?.KnittingLayer.HasValue == true)
            {
                firstLayer = nPatrowwithkwlayer.KnittingLayer;
            }

            FromNeedleKwLayer = firstLayer != null ? nPatrowwithkwlayer!.KnittingLayer : KwLayer.L1;
        }

        /// <summary>
        /// Ermittelt die Werte für die NarrowWidening und dem LayerWechsel
        /// </summary>
        /// <param name="keVRow">KeVRow</param>
        private void SetNarrowingWideningWidthReduceValues(KeTileVRow keVRow)
        {
            // Pairs the first span with the first cover positions (L0 and L1) and the second span
            // with the second positions. The tile-relative positions from CalculateFormData are
            // compared directly with the span starts.
            bool hasNoRepeatData = false;
            SpanSRE span = keVRow.SpansSRE.FirstOrDefault();
            if (null != span)
            {
                // With a repeat span, the reduction is the distance from a cover outside the span
                // to the span, and a cover inside it leaves 0. Example: repeat start 10, count 20
                // (needles 10..29). Cover 4 gives 6, cover 33 gives 33 - 30 + 1 = 4, and cover 15
                // gives 0.
                if (-1 != span.RepeatSpan.Start && -1 != span.RepeatSpan.Count)
                {
                    if (-1 != this.XPositionSymbolCoverWidth)
                    {
                        if (this.XPositionSymbolCoverWidth < span.RepeatSpan.Start)
                        {
                            this.RepeatNarrowWideningWidthReduce = span.RepeatSpan.Start - this.XPositionSymbolCoverWidth;
                        }
                        else if (this.XPositionSymbolCoverWidth >= span.RepeatSpan.Start + span.RepeatSpan.Count)
                        {
                            this.RepeatNarrowWideningWidthReduce = this.XPositionSymbolCoverWidth - (span.RepeatSpan.Start + span.RepeatSpan.Count) + 1;
                        }
                    }

                    if (-1 != this.XPositionSymbolCoverWidthL1)
                    {
                        if (this.XPositionSymbolCoverWidthL1 < span.RepeatSpan.Start)
                        {
                            this.RepeatNarrowWideningWidthReduceL1 = span.RepeatSpan.Start - this.XPositionSymbolCoverWidthL1;
                        }
                        else if (this.XPositionSymbolCoverWidthL1 >= span.RepeatSpan.Start + span.RepeatSpan.Count)
                        {
                            this.RepeatNarrowWideningWidthReduceL1 = this.XPositionSymbolCoverWidthL1 - (span.RepeatSpan.Start + span.RepeatSpan.Count) + 1;
                        }
                    }
                }
                else
                {
                    // Without a repeat span the start span is used. On the left or an undefined
                    // side, the reduction runs from the cover to the start span's last needle,
                    // plus the left shape excess. On the right side it runs from the span start to
                    // the cover, plus the right excess. Example (left): start 0, count 12, cover
                    // 4, excess 2 give 11 - 4 + 2 = 9.
                    if (-1 != span.StartSpan.Start && -1 != span.StartSpan.Count)
                    {
                        if (AttribSide.RightSide != Side)
                        {
                            if (-1 != this.XPositionSymbolCoverWidth)
                            {
                                this.StartNarrowWideningWidthReduce = span.StartSpan.Start + span.StartSpan.Count - 1 - this.XPositionSymbolCoverWidth;
                                this.StartNarrowWideningWidthReduce += keVRow.ShapeExcessWidthLeft;
                            }

                            if (-1 != this.XPositionSymbolCoverWidthL1)
                            {
                                this.StartNarrowWideningWidthReduceL1 = span.StartSpan.Start + span.StartSpan.Count - 1 - this.XPositionSymbolCoverWidthL1;
                                this.StartNarrowWideningWidthReduceL1 += keVRow.ShapeExcessWidthLeft;
                            }
                        }
                        else
                        {
                            if (-1 != this.XPositionSymbolCoverWidth)
                            {
                                this.StartNarrowWideningWidthReduce = this.XPositionSymbolCoverWidth - span.StartSpan.Start;
                                this.StartNarrowWideningWidthReduce += keVRow.ShapeExcessWidthRight;
                            }

                            if (-1 != this.XPositionSymbolCoverWidthL1)
                            {
                                this.StartNarrowWideningWidthReduceL1 = this.XPositionSymbolCoverWidthL1 - span.StartSpan.Start;
                                this.StartNarrowWideningWidthReduceL1 += keVRow.ShapeExcessWidthRight;
                            }
                        }
                    }

                    // A first span without repeat columns marks the tile as having none.
                    hasNoRepeatData = true;
                }
            }

            // HasTileNoRepeatColumns is false when there is no span; a second span can only clear
            // the flag, never set it.
            this.HasTileNoRepeatColumns = hasNoRepeatData;
            hasNoRepeatData = false;
            // The second span repeats the same rules for the second cover positions.
            span = keVRow.SpansSRE.Skip(1)?.FirstOrDefault();
            if (null != span)
            {
                if (-1 != span.RepeatSpan.Start && -1 != span.RepeatSpan.Count)
                {
                    if (-1 != this.XPositionSymbolCoverWidth2)
                    {
                        if (this.XPositionSymbolCoverWidth2 < span.RepeatSpan.Start)
                        {
                            this.RepeatNarrowWideningWidthReduce2 = span.RepeatSpan.Start - this.XPositionSymbolCoverWidth2;
                        }
                        else if (this.XPositionSymbolCoverWidth2 >= span.RepeatSpan.Start + span.RepeatSpan.Count)
                        {
                            this.RepeatNarrowWideningWidthReduce2 = this.XPositionSymbolCoverWidth2 - (span.RepeatSpan.Start + span.RepeatSpan.Count) + 1;
                        }
                    }

                    if (-1 != this.XPositionSymbolCoverWidth2L1)
                    {
                        if (this.XPositionSymbolCoverWidth2L1 < span.RepeatSpan.Start)
                        {
                            this.RepeatNarrowWideningWidthReduce2L1 = span.RepeatSpan.Start - this.XPositionSymbolCoverWidth2L1;
                        }
                        else if (this.XPositionSymbolCoverWidth2L1 >= span.RepeatSpan.Start + span.RepeatSpan.Count)
                        {
                            this.RepeatNarrowWideningWidthReduce2L1 = this.XPositionSymbolCoverWidth2L1 - (span.RepeatSpan.Start + span.RepeatSpan.Count) + 1;
                        }
                    }
                }
                else
                {
                    if (-1 != span.StartSpan.Start && -1 != span.StartSpan.Count)
                    {
                        if (AttribSide.RightSide != Side)
                        {
                            if (-1 != this.XPositionSymbolCoverWidth2)
                            {
                                this.StartNarrowWideningWidthReduce2 = span.StartSpan.Start + span.StartSpan.Count - 1 - this.XPositionSymbolCoverWidth2;
                                this.StartNarrowWideningWidthReduce2 += keVRow.ShapeExcessWidthLeft;
                            }

                            if (-1 != this.XPositionSymbolCoverWidth2L1)
                            {
                                this.StartNarrowWideningWidthReduce2L1 = span.StartSpan.Start + span.StartSpan.Count - 1 - this.XPositionSymbolCoverWidth2L1;
                                this.StartNarrowWideningWidthReduce2L1 += keVRow.ShapeExcessWidthLeft;
                            }
                        }
                        else
                        {
                            if (-1 != this.XPositionSymbolCoverWidth2)
                            {
                                this.StartNarrowWideningWidthReduce2 = this.XPositionSymbolCoverWidth2 - span.StartSpan.Start;
                                this.StartNarrowWideningWidthReduce2 += keVRow.ShapeExcessWidthRight;
                            }

                            if (-1 != this.XPositionSymbolCoverWidth2L1)
                            {
                                this.StartNarrowWideningWidthReduce2L1 = this.XPositionSymbolCoverWidth2L1 - span.StartSpan.Start;
                                this.StartNarrowWideningWidthReduce2L1 += keVRow.ShapeExcessWidthRight;
                            }
                        }
                    }

                    hasNoRepeatData = true;
                }

                this.HasTileNoRepeatColumns &= hasNoRepeatData;
            }
        }

        /// <summary>
        /// Ermittelt den Rechtecksbreich aus dem RangeMarkItem
        /// </summary>
        /// <param name="rect">Rechtecsbereich</param>
        /// <param name="rowIndex">RowIndex</param>
        /// <param name="rmItem">RangeMarkItem</param>
        public void SetRectValues(ref Rectangle rect, int rowIndex, KeTile.NeedleRangeMarkItem rmItem)
        {
            // Rectangles use needles on X and row indexes on Y. Rectangle.IsEmpty is true only for
            // an all-zero rectangle, so the first mark creates a one-row rectangle over its needle
            // range.
            if (rect.IsEmpty)
            {
                rect = new Rectangle(rmItem.FromNeedle, rowIndex, rmItem.ToNeedle - rmItem.FromNeedle + 1, 1);
                return;
            }

            // Later marks widen the rectangle: left and right edges grow to include the mark's
            // needles, and a later row extends the height. Example: X 10, Y 5, width 6, height 1
            // and a mark over needles 8..18 on row 7 give X 8, width 11, height 3.
            if (rmItem.FromNeedle < rect.Left)
            {
                rect.Width += rect.X - rmItem.FromNeedle;
                rect.X = rmItem.FromNeedle;
            }

            if (rect.Right <= rmItem.ToNeedle)
            {
                rect.Width = rmItem.ToNeedle - rect.X + 1;
            }

            if (rowIndex < rect.Top)
            {
                rect.Y = rowIndex;
            }

            if (rect.Top < rowIndex)
            {
                rect.Height = rowIndex - rect.Y + 1;
            }
        }

		/// <summary>
		/// Hilfsmerker für GetFirstVisualRowStartWidht().
		/// </summary>
		private int FirstVisualRowStartWidht { get; set; }

	    /// <summary>
	    /// Liste mit KE-Daten für Darstellung in der Form/Matrize
	    /// </summary>
		private List<KeTileVRow> keTileVRowList = new List<KeTileVRow>();

		/// <summary>
		/// Functions für KnittingElement Instreds
		/// </summary>
		private IKEInsert ik = DependencyInjectionFactory.GetInstance<IKEInsert>();

        /// <summary>
        /// Summe der am meisten "matched" VisualRows
        /// </summary>
        private int maxCountVisualRowMatchingGroup = -1;

        /// <summary>
        /// Liefert/Setzt die Seite
        /// </summary>
        public AttribSide Side { get; set; } = AttribSide.Undefined;

        /// <summary>
        /// Liefert/Setzt ob der Rand unter (true) oder über (false) dem Rapport liegt.
        /// </summary>
        private bool IsBelow { get; set; } = true;
        /// <summary>
        /// Left-layer and second-cover variants of IsBelow; all default to true until a cover
        /// symbol is found.
        /// </summary>
        private bool IsBelowL1 { get; set; } = true;
        private bool IsBelow2 { get; set; } = true;
        private bool IsBelow2L1 { get; set; } = true;

        /// <summary>
        /// Liefert/Setzt die Layer
        /// </summary>
        private KwLayer Layer { get; set; } = NoLayer;

        /// <summary>
        /// Liefert/Setzt die nächste Layer
        /// </summary>
        private KwLayer Layer2 { get; set; } = NoLayer;

		/// <summary>
		/// Ermittelt und Füllt die Row-Daten.
		/// </summary>
		private void CalculateFormDataForDrawingModul()
		{
			// Drawing modules span the whole needle bed, 0 to NrOfNeedles - 1, and this range is
			// also written back into the tile.
			FromNeedleFm = 0;
			ToNeedleFm = this.KeData.KeElemData.StateData.NrOfNeedles - 1;
			keTile.FromNeedle = FromNeedleFm;
			keTile.ToNeedle = ToNeedleFm;

			// No cover here: IsBelow true, width 0, position -1. With FromNeedleFm 0, the
			// subtraction below leaves the positions at -1.
			IsBelow = true;
			IsBelowL1 = true;
			CoverWidth = 0;
			CoverWidthL1 = 0;

			XPositionSymbolCoverWidth = -1;
			XPositionSymbolCoverWidthL1 = -1;

			this.CountInsertVRows = 0;
			this.CountInsertExecVRows = 0;
			this.CountInsertAdditionalVRows = 0;
			this.RepeatNarrowWideningWidthReduce = 0;
			this.RepeatNarrowWideningWidthReduceL1 = 0;
			this.StartNarrowWideningWidthReduce = 0;
			this.StartNarrowWideningWidthReduceL1 = 0;
			this.HasAdditionalVRowsHaveNeedleAllocs = false;

			// The single VRow counts as an execute insert.
			CountInsertExecVRows = 1;

			XPositionSymbolCoverWidth -= FromNeedleFm;
			XPositionSymbolCoverWidthL1 -= FromNeedleFm;

			// The VRow is based on the first row flagged IsTechnicalRow. Without one, the method
			// returns and leaves the VRow list unchanged.
			IRowData designRow = this.KeData.KeElemData.StateData.Rows.FirstOrDefault(i => i.IsTechnicalRow);
			if (null == designRow)
			{
				return;
			}

			// VisualRows einfügen
			if (0 < CountInsertExecVRows)
			{
				KeTileVRow keVRow = new KeTileVRow(this, this.KeData.KeElemData)
					{ VisualRow = designRow.VisualRowNumber, VisualRowIndex = designRow.RowIndex, VisualRowTileWidth = ToNeedleFm - FromNeedleFm + 1, VisualRowMatchRow = -1 };
				// A single repeat span over the full width, with start and end spans set to -1, so
				// span consumers see the whole row as repeat area with no start or end part.
				SpanSRE span = new SpanSRE() { StartSpan = new PhxSpan<int>(-1, -1), RepeatSpan = new PhxSpan<int>(0, keVRow.VisualRowTileWidth), EndSpan = new PhxSpan<int>(-1, -1) };
				keVRow.SpansSRE = new List<SpanSRE>() { span };
				this.keTileVRowList.Clear();
				this.keTileVRowList.Add(keVRow);
			}

			CountInsertVRows = CountInsertExecVRows + CountInsertAdditionalVRows;
			HasIncludeRangeMarkRanges = false;
			// Callers reading KeTile.AttribValues afterwards get an empty attribute set instead of
			// null.
			if (null == KeTile.AttribValues)
			{
				KeTile.AttribValues = new KeTile.AttributeValues();
			}

			// Side is forced to Undefined, so checks for RightSide fall to the left-side formulas
			// and no shape excess side is chosen.
			Side = AttribSide.Undefined;
		}
	}
}
