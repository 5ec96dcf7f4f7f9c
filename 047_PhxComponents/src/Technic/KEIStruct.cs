/*
 * Holds the source and destination state data for one knitting-element insert, and sets the
 * transparency of source rows before that insert runs. A caller assigns KEStateData (the element's
 * rows) and DestStateData first, then XYTo, because the XYTo setter looks up the destination row
 * id in DestStateData. SetAllActivePos, MaskPositions and ActivePositions write NeedleTransparency
 * values into source rows, and write a row back only when one of its needles changed.
 * GetFirstAndLastRowOfInsertedNa reads those values back through KEIPosInsert to find the
 * destination rows that visible needles reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Threading.Tasks;


namespace Phx.Components.Technic
{
    internal class KEIStruct : IKEIStruct
    {
        /// <summary>
        /// Backing field for XYTo; the setter keeps RowUidTo in step with it.
        /// </summary>
        private Position<int> xyTo;

        #region *** Properties ***
        public IStateDataBase KEStateData { get; set; }
        public IStateDataBase DestStateData { get; set; }

        public KeTile KETile { get; set; }

        public Position<int> XYTo
        {
            get => xyTo;
            set
            {
                xyTo = value;
                // A row index Y inside DestStateData gives that row's RowId. A negative Y is cast
                // to uint and stored, so Y = -1 becomes 4294967295. Every other case gives 0,
                // including a null DestStateData or a Y at or past NrOfRows.
                if (null != DestStateData && 0 <= XYTo.Y && XYTo.Y < DestStateData.NrOfRows)
                    RowUidTo = DestStateData.GetRowByIndex(XYTo.Y).RowId;
                else if (null != DestStateData && XYTo.Y < 0)
                {
                    RowUidTo = (uint) XYTo.Y;
                }
                else
                    RowUidTo = 0;
            }
        }
        /// <summary>
        /// Usually filled by the XYTo setter; a direct assignment is replaced the next time XYTo is
        /// set.
        /// </summary>
        public uint RowUidTo { get; set; }


        /// <summary>
        /// Source-to-destination position entries; GetFirstAndLastRowOfInsertedNa walks them in
        /// list order.
        /// </summary>
        public List<IKEIPositions> KEIPosInsert { get; set; }
        public List<IKEIPositions> DefKEIPosInsert { get; set; } = null;
        public bool UseTransparency { get; set; }
        public PhxSpan<int> SearchAreaDest { get; set; } = PhxSpan<int>.Empty;
        #endregion
        public KEIStruct()
        {
            Init();
        }

        /// <summary>
        /// Clears only the two state data references and the transparency switch; XYTo, RowUidTo
        /// and the position lists keep their values.
        /// </summary>
        public void Init()
        {
            KEStateData = null;
            DestStateData = null;
            UseTransparency = false;
        }
        /// <summary>
        /// Sets needles pos through pos+nSpan-1 of one row to bTransparency, clipped at the row's
        /// length. With length 100, pos 95 and nSpan 10, nLenght is 5 and needles 95..99 change.
        /// When pos is at or past the length, nLenght is zero or negative and the loop does not
        /// run.
        /// </summary>
        public void ActivePositions(IRowData iRow, int pos, int nSpan, NeedleTransparency bTransparency)
        {
            if (iRow == null)
                return;

            // Works on a writeable copy of the row's transparency data; with no such data the row
            // is left as it is.
            INeedleDataTransparencyRw iTranspRw = iRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                .GetWriteable();
            if (iTranspRw == null)
                return;

            int nLenght = Math.Min(nSpan, iTranspRw.Length - pos);
            bool isModified = false;
            for (int p = pos; p < pos + nLenght; p++)
            {
                if (iTranspRw[p] != bTransparency)
                    isModified = true;

                iTranspRw[p] = bTransparency;
            }
            
            // The row is written back only when at least one needle changed.
            if (isModified)
                iRow.Set(NeedleDataKind.Transparency, iTranspRw);
        }


        /// <summary>
        /// Rows rowIndexSrc through rowIndexSrc+countRows-1 run in parallel, one row per iteration;
        /// each iteration touches only its own row.
        /// </summary>
        public void ActivePositions(IRowData[] iRows, int rowIndexSrc, int countRows, int pos, int nSpan, NeedleTransparency bActivate)
        {
            Parallel.For(rowIndexSrc, rowIndexSrc + countRows, rPat =>
            {
                ActivePositions(iRows[rPat], pos, nSpan, bActivate);
            });
            
        }

        /// <summary>
        /// Gives every needle of every source row the same transparency; with no source data it
        /// does nothing.
        /// </summary>
        public void SetAllActivePos(NeedleTransparency bTransparency)
        {
            if (KEStateData == null)
                return;

            int needles = KEStateData.NrOfNeedles;
            for (int i = 0; i < KEStateData.NrOfRows; i++)
            {
                ActivePositions(KEStateData.GetRowByIndex(i), 0, needles, bTransparency);
            }
        }

        /// <summary>
        /// Maps mask rows, in order, onto the source rows of one kind: design rows when bDesignRows
        /// is true, technical rows otherwise. i counts mask rows used and pat walks all rows, so
        /// rows of the other kind are skipped without using a mask row. With rows [technical,
        /// design, design] and a 2-row mask in design mode, mask row 0 goes to row 1 and mask row 1
        /// to row 2. The loop stops when either the rows or the mask rows run out.
        /// </summary>
        public void MaskPositions(bool[,] aActivate, bool bDesignRows)
        {
            if (null == KEStateData)
                return;

            int needles = KEStateData.NrOfNeedles;
            IRowData[] designRows = KEStateData.Rows.ToArray();
            for (int i = 0, pat = 0; pat < designRows.GetLength(0) && i < aActivate.GetLength(0); pat++)
            {
                if (designRows[pat].IsDesignRow & bDesignRows)
                {
                    INeedleDataTransparencyRw iTranspRw = designRows[pat].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                        .GetWriteable();
                    if (iTranspRw != null)
                    {
                        bool isModified = false;
                        // Only the first min(needles, mask width) needles are written; needles
                        // past the mask width keep their value.
                        for (int x = 0; x < needles && x < aActivate.GetLength(1); x++)
                        {
                            // Same mapping as for design rows: true becomes InsideForm and false
                            // becomes FullyTransparent.
                            NeedleTransparency needleTransparency = aActivate[i, x] ? NeedleTransparency.InsideForm : NeedleTransparency.FullyTransparent;
                            if (iTranspRw[x] != needleTransparency)
                                isModified = true;

                            iTranspRw[x] = needleTransparency;
                        }

                        if (isModified)
                            designRows[pat].Set(NeedleDataKind.Transparency, iTranspRw);
                    }
                    // i advances even when the row has no transparency data, so later mask rows
                    // stay aligned with later matching rows.
                    i++;
                }
                else if (designRows[pat].IsTechnicalRow && !bDesignRows)
                {
                    INeedleDataTransparencyRw iTranspRw =
                        designRows[pat].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    if (iTranspRw != null)
                    {
                        bool isModified = false;
                        for (int x = 0; x < needles && x < aActivate.GetLength(1); x++)
                        {
                            NeedleTransparency needleTransparency = aActivate[i, x] ? NeedleTransparency.InsideForm : NeedleTransparency.FullyTransparent;
                            if (iTranspRw[x] != needleTransparency)
                                isModified = true;

                            iTranspRw[x] = needleTransparency;
                        }

                        if (isModified)
                            designRows[pat].Set(NeedleDataKind.Transparency, iTranspRw);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// This method gets the range of row indices with inserted na needles
        /// </summary>
        public bool GetFirstAndLastRowOfInsertedNa(out int firstRowIndex, out int lastRowIndex)
        {
            // Both outputs stay -1 when nothing is found.
            firstRowIndex = -1;
            lastRowIndex = -1;
            int start = -1;
            int end = -1;
            // With no position entries or no source data there is nothing to scan, so the result
            // is false.
            if (KEIPosInsert == null || !KEIPosInsert.Any() || KEStateData == null)
                return false;

            IRowData ike = null;
            int KeIpos = -1;
            int KeIposX = -1;
            foreach (IKEIPositions ikei in KEIPosInsert)
            {
                // Skips negative source positions and repeated entries for the same source row and
                // start needle, since such consecutive entries would give the same visibility result.
                if (ikei.XYFrom.Y >= 0 && ikei.XYFrom.X >= 0 && (KeIpos != ikei.XYFrom.Y || KeIposX != ikei.XYFrom.X))
                {
                    KeIpos = ikei.XYFrom.Y;
                    KeIposX = ikei.XYFrom.X;
                    ike = KEStateData.GetRowByIndex(ikei.XYFrom.Y);
                    if (ike != null)
                    {
                        ike.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparencys);
                        
                        bool bAct = false;
                        // A source row counts as inserted if at least one needle in its span is
                        // InsideForm; the destination row XYTo.Y then widens the start..end range.
                        for (int x = ikei.XYFrom.X; x < ikei.XYFrom.X + ikei.SpanLength; x++)
                        {
                            if (transparencys[x] == NeedleTransparency.InsideForm)
                            {
                                bAct = true;
                                break;
                            }
                        }

                        if (bAct)
                        {
                            // The first visible hit sets both bounds; each later hit only widens
                            // them.
                            if (start == -1)
                            {
                                start = ikei.XYTo.Y;
                                end = ikei.XYTo.Y;
                            }
                            else
                            {
                                if (ikei.XYTo.Y < start)
                                    start = ikei.XYTo.Y;

                                if (ikei.XYTo.Y > end)
                                    end = ikei.XYTo.Y;
                            }
                        }
                    }
                }
            }
            firstRowIndex = start;
            lastRowIndex = end;
            // With visible hits at destination rows 7, 3 and 5, the outputs are 3 and 7 and the
            // result is true.
            return firstRowIndex != -1 && lastRowIndex != -1;
        }
    }
}
