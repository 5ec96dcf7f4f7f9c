using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    /// <summary>
    /// One colour of a Technic or Recolor run, created and owned by a <see cref="ColorFactory"/>
    /// under its colour key (low byte the main number, high byte the extension). What the colour
    /// is (yarn, yarn carrier, magazine, technic, plating, multi-system) follows from the key's
    /// range; name, description, track and position come from the factory's colour and yarn
    /// carrier tables.
    /// </summary>
    public class ColorEntry
    {
        /// <summary>
        /// Weft yarn flags of a colour as the YPI instruction of a row or the weft yarn flags of a
        /// plating member give them. Every weft variant carries the IsSchussfaden bit, so
        /// (flags &amp; IsSchussfaden) != 0 tells a weft yarn; IsQT3 holds the bits of IsQT1 and
        /// IsQT2, as the callers test (flags &amp; IsQT3) == IsQT1.
        /// </summary>
        [System.Flags]
        public enum WeftFalgs
        {
            IsSchussfaden = 1,
            IsQ = IsSchussfaden | 2,
            IsQW = IsSchussfaden | 4,
            IsQT1 = IsSchussfaden | 8,
            IsQT2 = IsSchussfaden | 16,
            IsQT3 = IsQT1 | IsQT2,
            IsAbdeckfaden = 32,
        }

        /// <summary>
        /// A colour as a span knits it: the colour itself and, where it is a member of a plating
        /// or multi-system colour, that colour and the member's index in it.
        /// </summary>
        public struct ExpandedColor
        {
            public ColorEntry Color;
            public ColorEntry PlatingColor;
            public ColorEntry MultisystemColor;
            public int PlatingIndex;
            public int MultisystemIndex;
            public int MultisystemIndexCounter;
            public int MultisystemVariantIndex;

            public ExpandedColor(ColorEntry color, ColorEntry platingColor, ColorEntry multisystemColor, int platingIndex, int multisystemIndex, int multisystemIndexCounter, int multisystemVariantIndex)
            {
                Color = color;
                PlatingColor = platingColor;
                MultisystemColor = multisystemColor;
                PlatingIndex = platingIndex;
                MultisystemIndex = multisystemIndex;
                MultisystemIndexCounter = multisystemIndexCounter;
                MultisystemVariantIndex = multisystemVariantIndex;
            }

            internal static void Chk4Differences(ExpandedColor yNative, ExpandedColor yManaged, bool doThrow, ref bool identical)
            {
                ColorEntry.Chk4Differences(yNative.Color, yManaged.Color, doThrow, ref identical);
                ColorEntry.Chk4Differences(yNative.PlatingColor, yManaged.PlatingColor, doThrow, ref identical);
                ColorEntry.Chk4Differences(yNative.MultisystemColor, yManaged.MultisystemColor, doThrow, ref identical);
                if (yNative.PlatingIndex != yManaged.PlatingIndex) DebugSupport.HandleDifference(doThrow, ref identical);
                if (yNative.MultisystemIndex != yManaged.MultisystemIndex) DebugSupport.HandleDifference(doThrow, ref identical);
                if (yNative.MultisystemIndexCounter != yManaged.MultisystemIndexCounter) DebugSupport.HandleDifference(doThrow, ref identical);
                if (yNative.MultisystemVariantIndex != yManaged.MultisystemVariantIndex) DebugSupport.HandleDifference(doThrow, ref identical);
            }
        }

        /// <summary>
        /// A colour that is active in a span together with the key of the yarn carrier that knits
        /// it there.
        /// </summary>
        public class ActiveColorInfo
        {
            internal readonly ColorEntry Color;
            internal readonly int YcKey;

            public ActiveColorInfo(ColorEntry color, int ycKey)
            {
                Color = color;
                YcKey = ycKey;
            }
        }

        private readonly ColorFactory factory;
        private ColorEntry[] memberColors;
        private string name;

        /// <summary>
        /// Only for <see cref="CreateArray"/>: the entry is filled by Read.
        /// </summary>
        internal ColorEntry()
        {
        }

        internal ColorEntry(ColorFactory factory, int colorIndex)
        {
            this.factory = factory;
            ColorIndex = colorIndex;
            AssignedYarnCarrierColor = null;
        }

        /// <summary>
        /// The colour key this entry stands for.
        /// </summary>
        public int ColorIndex { get; private set; }

        /// <summary>
        /// The main number of the key (low byte); plating and multi-system keys are kept whole,
        /// as <see cref="ColorTableKeyExtension.GetColorKeyMainNumber"/> does.
        /// </summary>
        public int ColorIndexWithoutSubcolor => ((Key16)(ushort)ColorIndex).GetColorKeyMainNumber();

        private TableColorTypes ColorType => ((Key16)(ushort)ColorIndex).GetTableColorType();

        public bool IsYarn => ColorType == TableColorTypes.YarnColor;

        public bool IsYarnCarrier => ColorType == TableColorTypes.YarnCarrierColor;

        public bool IsMagazin => ColorType == TableColorTypes.MagazinColor;

        public bool IsTechnic => ColorType == TableColorTypes.TechnicColor;

        /// <summary>
        /// Plating colours and plating yarn carrier colours (the factory hands out the latter).
        /// </summary>
        public bool IsPlating => ColorType == TableColorTypes.PlatingColor || ColorType == TableColorTypes.PlatingYcColor;

        public bool IsMultiSystem => ColorType == TableColorTypes.MultiSystemColor || ColorType == TableColorTypes.MultiSystemYcColor;

        /// <summary>
        /// A colour knitted by one yarn: neither a plating nor a multi-system colour, which are
        /// made of member colours.
        /// </summary>
        public bool IsAtomic => !IsPlating && !IsMultiSystem;

        /// <summary>
        /// Set by <see cref="ColorFactory.GetPatternColor"/> for colours the pattern uses.
        /// </summary>
        public bool IsColorInPattern { get; set; }

        /// <summary>
        /// For a technic colour: the yarn carrier colour assigned to it
        /// (<see cref="ColorFactory.StoreAssignedYarnCarriersAtTechnicColors"/>).
        /// </summary>
        public ColorEntry AssignedYarnCarrierColor { get; set; }

        /// <summary>
        /// For a yarn carrier colour: the key of the technic colour of the factory's technic
        /// colour table whose assigned yarn carrier is this colour, -1 without one.
        /// </summary>
        public int AssginedTechnicColorIndex
        {
            get {
                if (!IsYarnCarrier || factory?.tcTable == null)
                    return -1;
                foreach (ITableItemRefTechnicColor tc in factory.tcTable) {
                    if (tc != null && tc.AssignedYarnCarrierKey.Key == ColorIndex)
                        return ((ITableItemRefBase)tc).Key.Key;
                }
                return -1;
            }
        }

        /// <summary>
        /// The name of the colour key (<see cref="ColorFactory.GetNameForColorIndex"/>) until a
        /// caller names the entry otherwise (the yarn area analysis names plating and
        /// multi-system variants after their base colour).
        /// </summary>
        public string Name
        {
            get => name ?? ColorFactory.GetNameForColorIndex(ColorIndex, factory?.ycTable);
            set => name = value;
        }

        /// <summary>
        /// The description of the colour table entry of this key, empty without one.
        /// </summary>
        public string Description
        {
            get {
                Key16 key = (Key16)(ushort)ColorIndex;
                if (factory?.colorTable != null && factory.colorTable.ContainsKey(key))
                    return factory.colorTable[key].Description;
                return string.Empty;
            }
        }

        private ITableItemRefYc YcItem
        {
            get {
                Key16 key = (Key16)(ushort)ColorIndex;
                if (IsYarnCarrier && factory?.ycTable != null && factory.ycTable.ContainsKey(key))
                    return factory.ycTable[key];
                return null;
            }
        }

        /// <summary>
        /// The track of a yarn carrier colour: from the yarn carrier table, else from the key,
        /// whose main numbers from 65 on come in fours per track (LL, L, R, RR), as
        /// <see cref="ColorFactory.GetNameForColorIndex"/> names them. 0 for other colours.
        /// </summary>
        public int Track
        {
            get {
                if (!IsYarnCarrier)
                    return 0;
                ITableItemRefYc yc = YcItem;
                if (yc != null)
                    return yc.Track;
                return 1 + (ColorIndexWithoutSubcolor - 65) / 4;
            }
        }

        /// <summary>
        /// The base position of a yarn carrier colour on its track, from the yarn carrier table,
        /// else from the key (LL, L, R, RR); Undefined for other colours.
        /// </summary>
        public BasePosition BasePosition
        {
            get {
                if (!IsYarnCarrier)
                    return BasePosition.Undefined;
                ITableItemRefYc yc = YcItem;
                if (yc != null)
                    return yc.BasePosition;
                switch ((ColorIndexWithoutSubcolor - 65) % 4) {
                    case 0:
                        return BasePosition.LL;
                    case 1:
                        return BasePosition.L;
                    case 2:
                        return BasePosition.R;
                    default:
                        return BasePosition.RR;
                }
            }
        }

        /// <summary>
        /// The side of the carrier's base position (negative left, positive right) and, by its
        /// magnitude, how far out it is: LLLL -4 .. L -1, R 1 .. RRRR 4; 0 without a position.
        /// </summary>
        public int PositionOnTrack
        {
            get {
                switch (BasePosition) {
                    case BasePosition.LLLL:
                        return -4;
                    case BasePosition.LLL:
                        return -3;
                    case BasePosition.LL:
                        return -2;
                    case BasePosition.L:
                    case BasePosition.Left:
                        return -1;
                    case BasePosition.R:
                    case BasePosition.Right:
                        return 1;
                    case BasePosition.RR:
                        return 2;
                    case BasePosition.RRR:
                        return 3;
                    case BasePosition.RRRR:
                        return 4;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The member colours of a plating colour (its yarn carrier colours) or of a multi-system
        /// colour (its yarn carrier or plating colours), in the order of the factory's copied
        /// table entry; empty for other colours or without an entry.
        /// </summary>
        public ColorEntry[] MemberColors
        {
            get {
                if (memberColors == null) {
                    IEnumerable<Key16> keys = Enumerable.Empty<Key16>();
                    if (factory != null && ColorIndex >= 0 && ColorIndex < ushort.MaxValue) {
                        if (IsPlating && factory.copyOfPlatingColors[ColorIndex] != null)
                            keys = factory.copyOfPlatingColors[ColorIndex].NonZeroYcColorKeys;
                        else if (IsMultiSystem && factory.copyOfMultiSystemColors[ColorIndex] != null)
                            keys = factory.copyOfMultiSystemColors[ColorIndex].NonZeroYcOrPlatingYcColorKeys;
                    }
                    memberColors = keys.Select(k => factory.GetColor(k.Key)).ToArray();
                }
                return memberColors;
            }
        }

        /// <summary>
        /// The weft yarn flags of the plating member at <paramref name="index"/>, from the weft
        /// yarn flags of the factory's plating yarn carrier entry. Qs is a weft yarn without a
        /// variant of its own.
        /// </summary>
        internal WeftFalgs PlatingMemberColorFlags(int index)
        {
            if (factory == null || ColorIndex < 0 || ColorIndex >= ushort.MaxValue || factory.copyOfPlatingColors[ColorIndex] == null)
                return 0;
            switch (factory.copyOfPlatingColors[ColorIndex].GetWeftYarnFlags(index)) {
                case WeftYarnFlags.Q:
                    return WeftFalgs.IsQ;
                case WeftYarnFlags.Qs:
                    return WeftFalgs.IsSchussfaden;
                case WeftYarnFlags.Qw:
                    return WeftFalgs.IsQW;
                case WeftYarnFlags.Qt1:
                    return WeftFalgs.IsQT1;
                case WeftYarnFlags.Qt2:
                    return WeftFalgs.IsQT2;
                case WeftYarnFlags.Qt3:
                    return WeftFalgs.IsQT3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// For a yarn carrier colour: the main number of the yarn colour its yarn carrier table
        /// entry is assigned to (<see cref="ITableItemRefYc.AssignedYarnColor"/>, the yarn colour
        /// the carrier stands for); -1 without an entry.
        /// </summary>
        public int OriginalYarnColor
        {
            get {
                ITableItemRefYc yc = YcItem;
                return yc != null ? yc.AssignedYarnColor.GetColorKeyMainNumber() : -1;
            }
        }

        internal static ColorEntry ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            // A negative index stands for a null reference.
            if (index < 0)
                return null;
            return a.colorEntrys[index];
        }

        internal static ColorEntry[] CreateArray(int nrOfElements)
        {
            ColorEntry[] elementList = new ColorEntry[nrOfElements];
            for (int i = 0; i < elementList.Length; i++) {
                elementList[i] = new ColorEntry();
            }
            return elementList;
        }

        /// <summary>
        /// Two entries are the same colour when both are null or both stand for the same key.
        /// </summary>
        internal static void Chk4Differences(ColorEntry yNative, ColorEntry yManaged, bool doThrow, ref bool identical)
        {
            if (yNative == null && yManaged == null)
                return;
            if (yNative == null || yManaged == null || yNative.ColorIndex != yManaged.ColorIndex)
                DebugSupport.HandleDifference(doThrow, ref identical);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
