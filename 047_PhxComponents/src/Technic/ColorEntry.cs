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

            /// <summary>
            /// Whether one yarn carrier can knit on from span data of colour <paramref name="a"/>
            /// to span data of colour <paramref name="b"/> (the linking of spans between rows):
            /// both must be the same member of the same plating colour and the same member (in
            /// the same variant) of the same multi-system colour, or no member at all. Members of a
            /// multi-system colour take turns row by row, each with a carrier of its own.
            /// </summary>
            internal static bool CanBeConnected(ExpandedColor a, ExpandedColor b)
            {
                return a.PlatingColor == b.PlatingColor && a.PlatingIndex == b.PlatingIndex
                    && a.MultisystemColor == b.MultisystemColor && a.MultisystemIndex == b.MultisystemIndex
                    && a.MultisystemVariantIndex == b.MultisystemVariantIndex;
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

        // The variant engine: a plating or multi-system colour of the design is the template of
        // variants, one per set of yarn carriers that knits it (FindColor); a variant knows its
        // template and the carriers (active colours) it was made for.
        private ColorEntry template;
        private ActiveColorInfo[] activeColors;
        private readonly List<ColorEntry> variants = new List<ColorEntry>();
        // The carrier (yarn carrier, magazine or plating variant key) assigned to each member of a
        // multi-system colour, per variant slot (first and second multi-system variant).
        private Dictionary<int, int>[] assignedMagazinColors = { new Dictionary<int, int>(), new Dictionary<int, int>() };

        // Knit counters of the multi-system simulation (ColorFactory.ClearKnitCounters/StartNewRow).
        private int knitCounter;
        private bool knittedInThisRow;
        private int[] multisystemIndexTable;
        private int multisystemIndexPosition;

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

        /// <summary>
        /// Set by the track assignment (FDFTrackAssignmentCalculation) from
        /// <see cref="ColorChecker.CheckMemberColors"/>: what kind of plating or multi-system colour
        /// this is (multi-system of yarn colours, of magazine/carrier colours, of plating colours).
        /// </summary>
        internal ColorChecker.ColorKind ColorKind { get; set; }

        /// <summary>
        /// Technic, magazine and yarn carrier colours name one yarn carrier, so all spans of such
        /// a colour inside a row are knitted by that carrier and must be connected; the spans of a
        /// yarn colour may be knitted by carriers of their own.
        /// </summary>
        internal bool IsConnectInsiderow => IsTechnic || IsMagazin || IsYarnCarrier;

        /// <summary>
        /// A yarn colour used as a weft yarn (Q, Qs, Qw, Qt1-3) by a plating colour of the factory.
        /// </summary>
        internal bool IsSchussFaden
        {
            get {
                if (factory == null || !IsAtomic)
                    return false;
                foreach (ITableItemRefPlatingYarnCarrier pt in factory.copyOfPlatingColors) {
                    if (pt == null)
                        continue;
                    foreach ((Key16 key, WeftYarnFlags flags) in pt.GetColorAndWeftYarnFlags()) {
                        if (flags != WeftYarnFlags.Empty && key.Key != Key16.Empty.Key && key.GetColorKeyMainNumber() == ColorIndexWithoutSubcolor)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The variants made of this plating or multi-system colour (<see cref="FindColor(IList{ActiveColorInfo})"/>),
        /// in the order they were made; their names count from 1 in this order.
        /// </summary>
        internal IEnumerable<ColorEntry> Variants => variants;

        /// <summary>
        /// The plating or multi-system variant of this colour that is knitted by the given
        /// carriers (one per member, in member order): an existing variant made for the same
        /// carriers, else a new one that the factory makes under a free plating / multi-system
        /// yarn carrier key. An atomic colour is its own variant.
        /// </summary>
        internal ColorEntry FindColor(IList<ActiveColorInfo> actColors)
        {
            if (IsAtomic)
                return this;
            foreach (ColorEntry variant in variants) {
                if (variant.activeColors.Length == actColors.Count
                    && variant.activeColors.Select(a => a.YcKey).SequenceEqual(actColors.Select(a => a.YcKey)))
                    return variant;
            }
            ColorEntry result = IsPlating ? factory.CreatePlatingColor(this, actColors) : factory.CreateMultisystemColor(this, actColors);
            variants.Add(result);
            return result;
        }

        /// <summary>
        /// The variant knitted by the given colours, one per member in member order (the
        /// carriers <see cref="MemberColorsWithAssignedMagzinColor"/> gives).
        /// </summary>
        internal ColorEntry FindColor(ColorEntry[] colorsUsed)
        {
            ColorEntry[] members = MemberColors;
            return FindColor(colorsUsed.Select((c, i) => new ActiveColorInfo(i < members.Length ? members[i] : c, c.ColorIndex)).ToArray());
        }

        /// <summary>
        /// A new plating variant of <paramref name="template"/> under <paramref name="colorIndex"/>:
        /// its members are the carriers of <paramref name="actColors"/>.
        /// </summary>
        internal static ColorEntry CreatePlatingColor(ColorEntry template, int colorIndex, IList<ActiveColorInfo> actColors)
        {
            return CreateVariant(template, colorIndex, actColors);
        }

        /// <summary>
        /// A new multi-system variant of <paramref name="template"/> under
        /// <paramref name="colorIndex"/>: its members are the carriers of <paramref name="actColors"/>.
        /// </summary>
        internal static ColorEntry CreateMultisystemColor(ColorEntry template, int colorIndex, IList<ActiveColorInfo> actColors)
        {
            return CreateVariant(template, colorIndex, actColors);
        }

        private static ColorEntry CreateVariant(ColorEntry template, int colorIndex, IList<ActiveColorInfo> actColors)
        {
            var result = new ColorEntry(template.factory, colorIndex);
            result.template = template;
            result.activeColors = actColors.ToArray();
            result.memberColors = actColors.Select(a => template.factory.GetColor(a.YcKey)).ToArray();
            result.ColorKind = template.ColorKind;
            return result;
        }

        /// <summary>
        /// Stores the carrier that knits member <paramref name="memberIndex"/> of this
        /// multi-system colour in variant slot <paramref name="slot"/> (0 first, 1 second
        /// multi-system variant): a yarn carrier or magazine colour key, or the key of the plating
        /// variant that knits a plating member.
        /// </summary>
        internal void SetMagazinColorForMemberColor(int memberIndex, int colorKey, int slot)
        {
            assignedMagazinColors[slot][memberIndex] = colorKey;
        }

        /// <summary>
        /// The member colours of this multi-system colour as variant slot <paramref name="slot"/>
        /// knits them: each member replaced by the carrier assigned to it
        /// (<see cref="SetMagazinColorForMemberColor"/>), a member without one as it is.
        /// </summary>
        internal IEnumerable<ColorEntry> MemberColorsWithAssignedMagzinColor(int slot)
        {
            ColorEntry[] members = MemberColors;
            for (int i = 0; i < members.Length; i++) {
                if (assignedMagazinColors[slot].TryGetValue(i, out int key))
                    yield return factory.GetColor(key);
                else
                    yield return members[i];
            }
        }

        /// <summary>
        /// Writes the variants of this plating or multi-system colour to the factory's output
        /// tables (plating yarn carrier / multi-system yarn carrier table) under their keys: the
        /// template's colour, the carriers of the members, the variant's name as description.
        /// </summary>
        internal void WriteBackVariants()
        {
            foreach (ColorEntry variant in variants) {
                Key16 key = (Key16)(ushort)variant.ColorIndex;
                if (IsPlating) {
                    ITableRefPlatingYarnCarrier table = factory.PlatingYcTableOut;
                    if (table.ContainsKey(key))
                        table.Remove(table[key]);
                    ITableItemRefPlatingYarnCarrier item = table.CreateItem(key);
                    item.PlatingColorKey = ColorType == TableColorTypes.PlatingColor || factory.copyOfPlatingColors[ColorIndex] == null
                        ? (Key16)(ushort)ColorIndex : factory.copyOfPlatingColors[ColorIndex].PlatingColorKey;
                    for (int i = 0; i < variant.activeColors.Length; i++)
                        item.SetYcColorKey(i, (Key16)(ushort)variant.activeColors[i].YcKey);
                    item.Description = variant.Name;
                    table.Add(item);
                }
                else if (IsMultiSystem) {
                    ITableRefMultiSystemYarnCarrier table = factory.MultiSystemTableOut;
                    if (table.ContainsKey(key))
                        table.Remove(table[key]);
                    ITableItemRefMultiSystemYarnCarrier item = table.CreateItem(key);
                    item.MultiSystemColorKey = ColorType == TableColorTypes.MultiSystemColor || factory.copyOfMultiSystemColors[ColorIndex] == null
                        ? (Key16)(ushort)ColorIndex : factory.copyOfMultiSystemColors[ColorIndex].MultiSystemColorKey;
                    for (int i = 0; i < variant.activeColors.Length; i++)
                        item.SetYcOrPlatingColorKey(i, (Key16)(ushort)variant.activeColors[i].YcKey);
                    item.Description = variant.Name;
                    table.Add(item);
                }
            }
        }

        /// <summary>
        /// Sets the knit counter to zero before the rows are simulated.
        /// </summary>
        internal void ClearKnitCounters()
        {
            knitCounter = 0;
            knittedInThisRow = false;
        }

        /// <summary>
        /// A new row starts: the colour has not been knitted in it yet.
        /// </summary>
        internal void StartNewRow()
        {
            knittedInThisRow = false;
        }

        /// <summary>
        /// The colour is knitted in the current row: counts the row once (however many spans of
        /// the colour the row has), and a multi-system colour hands on to its next member.
        /// </summary>
        internal void KnitColor()
        {
            if (knittedInThisRow)
                return;
            knittedInThisRow = true;
            knitCounter++;
            if (IsMultiSystem)
                multisystemIndexPosition++;
        }

        /// <summary>
        /// The order in which the members of a multi-system colour knit, one row each: the members
        /// in the order of the colour's table entry.
        /// </summary>
        internal void CreateMultisystemIndexTable()
        {
            multisystemIndexTable = Enumerable.Range(0, MemberColors.Length).ToArray();
        }

        /// <summary>
        /// The multi-system colour starts (again) with its first member.
        /// </summary>
        internal void ClearMultisystemIndex()
        {
            multisystemIndexPosition = 0;
        }

        /// <summary>
        /// The colours that knit a span of this colour in the current row, each with the flags the
        /// simulation gives it: an atomic colour knits itself; a plating colour knits all its
        /// members together; a multi-system colour knits the member whose turn it is (the row's
        /// place in the index table), a plating member with all its members, with the rows the
        /// colour has knitted so far as counter and the variant slot (1 for the second
        /// multi-system variant). Weft and cover flags
        /// of plating members are added by the span (SetExpandedColors), knit-in/out flags later,
        /// so the simulation adds none.
        /// </summary>
        internal (ExpandedColor, ExpandedColorFlags)[] KnittingColorsWithMultisystemSimulation(bool secondVariant)
        {
            var result = new List<(ExpandedColor, ExpandedColorFlags)>();
            int variantIndex = secondVariant ? 1 : 0;
            if (IsPlating) {
                ColorEntry[] members = MemberColors;
                for (int i = 0; i < members.Length; i++)
                    result.Add((new ExpandedColor(members[i], this, null, i, -1, 0, 0), 0));
            }
            else if (IsMultiSystem) {
                ColorEntry[] members = MemberColors;
                if (members.Length > 0) {
                    if (multisystemIndexTable == null || multisystemIndexTable.Length != members.Length)
                        CreateMultisystemIndexTable();
                    int msIndex = multisystemIndexTable[multisystemIndexPosition % multisystemIndexTable.Length];
                    ColorEntry member = members[msIndex];
                    if (member.IsPlating) {
                        ColorEntry[] platingMembers = member.MemberColors;
                        for (int i = 0; i < platingMembers.Length; i++)
                            result.Add((new ExpandedColor(platingMembers[i], member, this, i, msIndex, knitCounter, variantIndex), 0));
                    }
                    else {
                        result.Add((new ExpandedColor(member, null, this, -1, msIndex, knitCounter, variantIndex), 0));
                    }
                }
            }
            else {
                result.Add((new ExpandedColor(this, null, null, -1, -1, 0, 0), 0));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The needle where this yarn carrier parks for a knit-out in
        /// <paramref name="direction"/>: outside the needle bed, 100 needles apart per place as the
        /// optimizer's bed (OptimNeedleBedInfo) lays them out: left at -100 (L) .. -400 (LLLL),
        /// right at needle count + 100 (R) .. + 400 (RRRR). Automatic (and any other direction)
        /// parks on the side of the carrier's base position.
        /// </summary>
        internal int NeedlePositionOfParking(KnitOutDirection direction)
        {
            int place = System.Math.Max(1, System.Math.Abs(PositionOnTrack));
            bool toLeft = direction == KnitOutDirection.ToLeft
                || (direction != KnitOutDirection.ToRight && PositionOnTrack < 0);
            if (toLeft)
                return -100 * place;
            int needleCount = factory?.order?.PatternCollection?.MachineData?.Attrib?.Gauges?.NeedleCount ?? 0;
            return needleCount + 100 * place;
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
