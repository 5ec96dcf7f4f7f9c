/*
 * Describes one span of needles in a source row of the pattern, together with the
 * knitting-element, connection point, carriage and piece-number state that later processing
 * attaches to it. The constructor sets the values passed in and puts most other fields to fixed
 * defaults. PhxClone builds a new unit from the same constructor arguments and then copies the
 * remaining fields. A KnittingElementInstance groups such units in its list and compares itself by
 * its first unit's SrcRowIndex and Span.Start.
 */
using Phx.Components.Data;
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public class PatternSpanUnit : IPhxCloneable<PatternSpanUnit>
    {
        public IList<Key16> YcColorKeys;
        public int SrcRowIndex;
        public PhxSpan<int> Span;
        public bool IsKnitRow;
        public Key16 StitchLengthForExtraRow;
        public ushort JacquardKey;
        public KeKey16 CpKeKey;
        public ConnectionPointKind CpKind;
        public bool IsCpConstantDirection;
        /// <summary>
        /// A KnittingElementInstance's equality depends only on its first unit's SrcRowIndex and
        /// Span.Start. Two distinct instances whose first units match therefore compare equal.
        /// </summary>
        public KnittingElementInstance ActKeInstance;
        public bool IsLastRowOfKeInstance;

        public bool IsUsed;

        public KnittingElementInstance WaitingForKeInstance;
        public bool IsWaitingLeft;

        public bool IsCarriageDirectionForced;
        public bool IsOppositeYarnDirection;
        public CarriageDirection? CarDir;
        public int KeOffsetY;
        public int KeOffsetX;
        public Key16 YcDefinitionColor;
        public Key16 DesignColor;
        public bool IsKnitInSpan;
        public bool IsKnitOutSpan;
        public bool IsMultigauge;
        public bool IsNested;
        [Obsolete("Use variable multiPieceNumber and kwPieceNumber")]
        public byte FabricPieceNumber;
        public byte MultiPieceNumber;
        public byte KwPieceNumber;
        public sbyte RackingValue;

        public PatternSpanUnit(int srcRowIndex, PhxSpan<int> span, bool isKnitRow, sbyte rackingValue, Key16 ycDefinitionColor, Key16 designColor, CarriageDirection? carriageDirection, byte multiPieceNumber, byte kwPieceNumber)
        {
            YcColorKeys = new List<Key16>();
            SrcRowIndex = srcRowIndex;
            Span = span;
            IsKnitRow = isKnitRow;
            RackingValue = rackingValue;
            YcDefinitionColor = ycDefinitionColor;
            DesignColor = designColor;
            CarDir = carriageDirection;

            StitchLengthForExtraRow = Key16.Empty;
            // JacquardKey stores the raw ushort key of Key16.Empty rather than a Key16.
            JacquardKey = Key16.Empty.Key;
            CpKeKey = KeKey16.Empty;
            CpKind = ConnectionPointKind.Undefined;
            IsCpConstantDirection = false;
            ActKeInstance = null;
            IsLastRowOfKeInstance = false;

            IsUsed = false;

            WaitingForKeInstance = null;
            IsWaitingLeft = false;

            IsCarriageDirectionForced = false;
            IsOppositeYarnDirection = false;

            // Both offsets start at int.MinValue rather than zero, so a zero offset assigned later
            // stays distinct from the initial value.
            KeOffsetY = int.MinValue;
            KeOffsetX = int.MinValue;

            // Knit-in and knit-out default to true, while the other flags start false.
            IsKnitInSpan = true;
            IsKnitOutSpan = true;

            IsMultigauge = false;
            IsNested = false;

            MultiPieceNumber = multiPieceNumber;
            KwPieceNumber = kwPieceNumber;
        }

        public PatternSpanUnit PhxClone()
        {
            // The initializer overwrites the fields the constructor reset. YcColorKeys is assigned
            // by reference, so the clone and the original share one list and a key added through
            // either shows in both. ActKeInstance and WaitingForKeInstance likewise point to the
            // same instances.
            var cloned = new PatternSpanUnit(SrcRowIndex, Span, IsKnitRow, RackingValue, YcDefinitionColor, DesignColor, CarDir, MultiPieceNumber, KwPieceNumber)
            {
                YcColorKeys = YcColorKeys,
                StitchLengthForExtraRow = StitchLengthForExtraRow,
                JacquardKey = JacquardKey,
                CpKeKey = CpKeKey,
                CpKind = CpKind,
                IsCpConstantDirection = IsCpConstantDirection,
                ActKeInstance = ActKeInstance,
                IsLastRowOfKeInstance = IsLastRowOfKeInstance,

                IsUsed = IsUsed,

                WaitingForKeInstance = WaitingForKeInstance,
                IsWaitingLeft = IsWaitingLeft,

                IsCarriageDirectionForced = IsCarriageDirectionForced,
                IsOppositeYarnDirection = IsOppositeYarnDirection,
                KeOffsetY = KeOffsetY,
                KeOffsetX = KeOffsetX,

                IsKnitInSpan = IsKnitInSpan,
                IsKnitOutSpan = IsKnitOutSpan,

                IsMultigauge = IsMultigauge,
                IsNested = IsNested,

                MultiPieceNumber = MultiPieceNumber,
                KwPieceNumber = KwPieceNumber
            };

            return cloned;
        }
    }
}
