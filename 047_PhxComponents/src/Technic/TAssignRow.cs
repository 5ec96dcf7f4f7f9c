using System.Collections.Generic;

using Phx.Components.Technic;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Reihenzuordnung
    /// </summary>
    public class TAssignRow : ITAssignRow
    {
        /// <summary>
        /// Referenzreihe
        /// </summary>
        private uint uidReferenceRow;
        /// <summary>
        /// Unique ID der Arbeitsreihe auf der die Änderung vorgenommen wurde.
        /// Sie ist für die Zuordnung der Arbeitsreihen zueinander notwendig.
        /// </summary>
        public uint UidReferenceRow
        {
            get => uidReferenceRow; set => uidReferenceRow = value;
        }

        /// <summary>
        /// Referenzreihe
        /// </summary>
        private uint maKnitReferenceRow;
        /// <summary>
        /// Anzahl der Maschenreihen dieser Arbeitsreihe für die Maschenreihen erzeugt werden. 
        /// </summary>
        public uint MaKnitReferenceRow
        {
            get => maKnitReferenceRow; set => maKnitReferenceRow = value;
        }

        /// <summary>
        /// Unique ID der Racking-reihe
        /// </summary>
        private uint uidRefeferenceRowRacking;
        /// <summary>
        /// Unique ID der Racking-reihe
        /// </summary>
        public uint UidRefeferenceRowRacking
        {
            get => uidRefeferenceRowRacking; set => uidRefeferenceRowRacking = value;
        }

        /// <summary>
        /// Verschiebung der Nadelaktion: hinten
        /// </summary>
        private int nAShiftRear;
        /// <summary>
        /// Verschiebung der Nadelaktion: hinten
        /// </summary>
        public int NAShiftRear
        {
            get => nAShiftRear; set => nAShiftRear = value;
        }
        /// <summary>
        /// Verschiebung der Nadelaktion: vorn
        /// </summary>
        private int nAShiftFront;
        /// <summary>
        /// Verschiebung der Nadelaktion: vorn
        /// </summary>
        public int NAShiftFront
        {
            get => nAShiftFront; set => nAShiftFront = value;
        }

        /// <summary>
        /// Schaltung der Angabe in NAShiftRear und NAShiftFront relativ?
        /// </summary>
        private bool isShiftRelativeRacking;
        /// <summary>
        /// Schaltung der Angabe in NAShiftRear und NAShiftFront relativ?
        /// </summary>
        public bool IsShiftRelativeRacking
        {
            get => isShiftRelativeRacking; set => isShiftRelativeRacking = value;
        }

        /// <summary>
        /// Anzahl der Maschineninstruktionen pro Flottur - nicht immer verwendet
        /// </summary>
        private int maNumber;
        /// <summary>
        /// Anzahl der Maschineninstruktionen pro Flottur - nicht immer verwendet
        /// </summary>
        public int MaNumber
        {
            get => maNumber; set => maNumber = value;
        }

        /// <summary>
        /// Referenweiterberechnung je nach dem ob für die Erzeugung ein Referenzmuster benutzt wurde
        /// oder eine Referenzreihe.
        /// 
        /// Das Referenzmuster hat nun eine Arbeitsreihe und das Strickmuster hat Reihen hat dies war der Weg um das Referenzmuster zu finden.
        /// Im Fall der CAM-Integration wird das Referenzmuster aber auch noch in der Reihe: TJx.CAMExchange.CExchangeRow.RefMaPattern geführt.
        /// </summary>
        private bool isReferencePatternIsKnitRow;
        /// <summary>
        /// Referenweiterberechnung je nach dem ob für die Erzeugung ein Referenzmuster benutzt wurde
        /// oder eine Referenzreihe.
        /// 
        /// Das Referenzmuster hat nun eine Arbeitsreihe und das Strickmuster hat Reihen hat dies war der Weg um das Referenzmuster zu finden.
        /// Im Fall der CAM-Integration wird das Referenzmuster aber auch noch in der Reihe: TJx.CAMExchange.CExchangeRow.RefMaPattern geführt.
        /// </summary>
        public bool IsReferencePatternIsKnitRow
        {
            get => isReferencePatternIsKnitRow; set => isReferencePatternIsKnitRow = value;
        }

        /// <summary>
        /// Solle eine Flottur die GNA-Reihe splitten?
        /// </summary>
        private bool isSplitGnaFlottRow;
        /// <summary>
        /// Solle eine Flottur die GNA-Reihe splitten?
        /// </summary>
        public bool IsSplitGNAFlottRow
        {
            get => isSplitGnaFlottRow; set => isSplitGnaFlottRow = value;
        }

        /// <summary>
        /// Werden die Reihen vom Formmodul eingefügt?
        /// </summary>
        private bool isRowsInsertByFormModul;
        /// <summary>
        /// Werden die Reihen vom Formmodul eingefügt?
        /// </summary>
        public bool IsRowsInsertByFormModul
        {
            get => isRowsInsertByFormModul; set => isRowsInsertByFormModul = value;
        }

        /// <summary>
        /// Vektoren in die die Arbeitsreihe eingefügt wird.
        /// </summary>
        private IList<IStructStructTranfer> aUp;
        /// <summary>
        /// Vektoren in die die Arbeitsreihe eingefügt wird.
        /// </summary>
        public IList<IStructStructTranfer> AUp
        {
            get => aUp; set => aUp = value;
        }
        /// <summary>
        /// Vektoren in die die Arbeitsreihe eingefügt wird.
        /// </summary>
        private IList<IStructStructTranfer> aDown;
        /// <summary>
        /// Vektoren in die die Arbeitsreihe eingefügt wird.
        /// </summary>
        public IList<IStructStructTranfer> ADown
        {
            get => aDown; set => aDown = value;
        }
        /// <summary>
        /// Connect-Definitionen
        /// </summary>
        private IList<byte> aConnect;
        /// <summary>
        /// Connect-Definitionen
        /// </summary>
        public IList<byte> AConnect
        {
            get => aConnect; set => aConnect = value;
        }

        /// <summary>
        /// Initialisieren
        /// <para>Erzeugung per Konstruktor und per Boolreturn hatte für zuviele NullReference-Exceptions gesorgt</para>
        /// </summary>
        public void Init()
        {
            // uint.MaxValue marks "no row assigned"; GetRowToInsertFor uses the same value to skip
            // vector entries that have no row, so both places must keep the same sentinel.
            UidReferenceRow = uint.MaxValue;
            MaKnitReferenceRow = uint.MaxValue;
            UidRefeferenceRowRacking = uint.MaxValue;
            NAShiftRear = 0;
            NAShiftFront = 0;
            MaNumber = 0;
            // Unlike the other flags, this one starts as true, so after Init the reference is
            // taken to be a knit row until a caller sets it otherwise.
            IsReferencePatternIsKnitRow = true;

            IsSplitGNAFlottRow = false;
            IsRowsInsertByFormModul = false;

            // Init always sets all three lists to empty, never null, so Count and the indexer in
            // GetRowToInsertFor can be used right after Init. If Init is not called first, the
            // lists are null.
            AUp = new List<IStructStructTranfer>();
            ADown = new List<IStructStructTranfer>();
            AConnect = new List<byte>();
        }

        /// <summary>
        /// Hilfe für UidReferenzRow in up oder down
        /// </summary>
        /// <param name="nVecIndex"></param>
        /// <param name="bUp"></param>
        /// <param name="pnUidRow"></param>
        /// <param name="pbInsertBefore"></param>
        /// <returns></returns>
        public bool GetRowToInsertFor(int nVecIndex, bool bUp, out uint pnUidRow, out bool pbInsertBefore)
        {
            // The out values are set before any return, so a false result still leaves
            // uint.MaxValue and false in them.
            pnUidRow = uint.MaxValue;
            pbInsertBefore = false;
            int u, l;
            int nIdx;

            // The up and down branches run the same search; only the vector differs. A change to
            // one branch must be made in the other as well.
            if (bUp)
            {
                l = AUp.Count;
                // A negative index, an index past the end, or an empty vector returns false before
                // any element is read.
                if (nVecIndex < 0 || nVecIndex >= l)
                {
                    return false;
                }

                // The search looks forward first. The nearest later entry with a row wins, and the
                // new row goes before it. For example, with RowUids [7, Max, Max, 9] and nVecIndex
                // 1, the result is 9 with pbInsertBefore true.
                for (u = nVecIndex + 1; u < l; u++)
                {
                    // The entry at nVecIndex itself is never checked; only its neighbours can give
                    // the row.
                    if (uint.MaxValue != AUp[u].RowUid)
                    {
                        pnUidRow = AUp[u].RowUid;
                        pbInsertBefore = true;
                        return true;
                    }
                }

                // The backward search runs only when no later entry has a row. The nearest earlier
                // row is returned and pbInsertBefore stays false, so the new row goes after it.
                // For example, with [7, Max, Max] and nVecIndex 2, the result is 7 with
                // pbInsertBefore false.
                for (nIdx = nVecIndex - 1; 0 <= nIdx; nIdx--)
                {
                    if (uint.MaxValue != AUp[nIdx].RowUid)
                    {
                        pnUidRow = AUp[nIdx].RowUid;
                        return true;
                    }
                }

                // The method returns false when every other entry in the vector is uint.MaxValue,
                // including a vector of one element.
                return false;
            }

            l = ADown.Count;
            // The same range check applies to ADown as to AUp: a negative index, an index past the
            // end, or an empty vector returns false.
            if (nVecIndex < 0 || nVecIndex >= l)
            {
                return false;
            }

            // The forward search comes before the backward one, so a later row is preferred over
            // an earlier one even when the earlier one is closer.
            for (u = nVecIndex + 1; u < l; u++)
            {
                if (uint.MaxValue != ADown[u].RowUid)
                {
                    pnUidRow = ADown[u].RowUid;
                    pbInsertBefore = true;
                    return true;
                }
            }

            for (nIdx = nVecIndex - 1; 0 <= nIdx; nIdx--)
            {
                if (uint.MaxValue != ADown[nIdx].RowUid)
                {
                    pnUidRow = ADown[nIdx].RowUid;
                    return true;
                }
            }

            return false;
        }
    }
}
