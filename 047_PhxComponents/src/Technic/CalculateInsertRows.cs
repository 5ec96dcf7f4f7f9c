/*
 * Gathers row references, widths, keys, flags and state bytes into one settable object behind
 * ICalculateInsertRows, with no logic of its own. Callers fill the properties before passing the
 * object on. Nothing here validates or links the values, so each one stays exactly as it was last
 * assigned.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;


namespace Phx.Components.Technic {
    public class CalculateInsertRows : ICalculateInsertRows {
        /// <summary>
        /// Both row references start null and are never checked here, so code reading them must
        /// handle an unset row.
        /// </summary>
        public IRowData RowData { get; set; }
        public IRowData RowInsertConsiderCollectiveLayer { get; set; }
        public int NX { get; set; }
        public int BorderNX { get; set; }
        public int OtherBorderNX { get; set; }
        public int BorderRackStep { get; set; }
        /// <summary>
        /// KANumber and CANumber are the only auto-properties given a starting value, Key16.Empty.
        /// Every other auto-property starts at its type default.
        /// </summary>
        public Key16 KANumber { get; set; } = Key16.Empty;
        public Key16 CANumber { get; set; } = Key16.Empty;
        public ExpandFlags ExpandPresetting { get; set; }
        public int SpanLen { get; set; }
        public IKAArrangement KAArrangement { get; set; }
        public int XMaPosition { get; set; }
        /// <summary>
        /// From here on, each property only reads and writes a private field, so it behaves like an
        /// auto-property. The class itself never touches these fields otherwise.
        /// </summary>
        public byte StatePattern { get => statePattern; set => statePattern = value; }
        public byte StateModul { get => stateModul; set => stateModul = value; }
        public KwLayer Layer { get => layer; set => layer = value; }
        public uint PostTransferNr { get => postTransferNr; set => postTransferNr = value; }
        public bool IsFormTransfer { get => isFormTransfer; set => isFormTransfer = value; }
        public bool HasIgnoreCheckNaInRange { get => hasIgnoreCheckNaInRange; set => hasIgnoreCheckNaInRange = value; }
        public bool IsSpecialMode { get => isSpecialMode; set => isSpecialMode = value; }
        public bool IsUseCaMode { get => isUseCaMode; set => isUseCaMode = value; }
        public bool IsOriginalMaWithNaColor { get => isOriginalMaWithNaColor; set => isOriginalMaWithNaColor = value; }
        public bool IsNoCaAndColorlessVRowInfoMoved { get => isNoCaAndColorlessVRowInfoMoved; set => isNoCaAndColorlessVRowInfoMoved = value; }
        /// <summary>
        /// This property has the same IRowData type as RowData but is stored in its own field, so
        /// setting one never changes the other.
        /// </summary>
        public IRowData IRowCaTransferShape { get => iRowCaTransferShape; set => iRowCaTransferShape = value; }

        private byte statePattern;
        private byte stateModul;
        /// <summary>
        /// The backing fields start at their type defaults (zero, false or null).
        /// </summary>
        private KwLayer layer /* = KwLayer.KnittingRow; (other version: KwLayer holds no knitting row layer) */;
        private uint postTransferNr;
        private bool isFormTransfer;
        private bool hasIgnoreCheckNaInRange;
        private bool isSpecialMode;
        private bool isUseCaMode;
        private bool isOriginalMaWithNaColor;
        private bool isNoCaAndColorlessVRowInfoMoved;
        private IRowData iRowCaTransferShape;

    }
}
