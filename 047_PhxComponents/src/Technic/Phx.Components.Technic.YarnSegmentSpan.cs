/*
 * Models one span of yarn within a row: a column interval in half-stitch units, with its color,
 * flags, carriage directions, rear racking and per-color data. Instances come either from the
 * public constructor or as blank objects from CreateArray. ImportArrays holds those blank objects,
 * Read fills a chosen one field by field, and ReadLink resolves stored indices to the same shared
 * objects. Read or SetExpandedColors supplies the dataPerColor array that GetDataForColor
 * searches. CalculateRanges turns the half-stitch interval into whole front and rear column
 * ranges. The three static comparison methods check two spans field by field, each over a
 * different set of fields.
 */
#nullable enable
using System;
using System.Linq;
using Phx.Components.Infrastructure.SequentialIO;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Equality through IEquatable looks only at the color index and the two half-stitch columns.
    /// That narrow match is what YarnSegmentSpanRow.GetDifference aligns rows by.
    /// </summary>
    public class YarnSegmentSpan : IEquatable<YarnSegmentSpan>
    {
        /// <summary>
        /// Every member is a distinct single bit, so members can be combined, tested and cleared
        /// independently. UpdateFullWidthInfo relies on this when it sets and clears
        /// IsFullWithSpan, IsFullPartSpan and the two EndsOn flags.
        /// </summary>
        [Flags]
        public enum SpanFlags
        {
            NoLayerChangeLeft = 0x0001,
            NoLayerChangeRight = 0x0002,
            SeparationLeft = 0x0004,
            SeparationRight = 0x0008,
            PreferKnittingToTheLeft = 0x0010,
            ValidWhenCarriageDirectionIsLeft = 0x0020,
            ValidWhenCarriageDirectionIsRight = 0x0040,
            SecondMSVariant = 0x0080,
            IsFullWithSpan = 0x0100,
            IsFullPartSpan = 0x0200,
            EndsOnLeftBorderOfPart = 0x0400,
            EndsOnRightBorderOfPart = 0x0800,
            JacWorkFlowYc1 = 0x1000,
            JacWorkFlowYc2 = 0x2000,
            JacWorkFlowYc3 = 0x4000,

            /// <summary>
            /// From here the values continue doubling past 16 bits, so Read has to restore the
            /// whole set from a full int.
            /// </summary>
            NoKnitoutForJacWorkFlowRowsToLeft = 0x8000,
            NoKnitoutForJacWorkFlowRowsToRight = 0x1_0000,
            NoKnitinForJacWorkFlowRowsFromLeft = 0x2_0000,
            NoKnitinForJacWorkFlowRowsFromRight = 0x4_0000,
        }
        public int RowNumber;
        public int RecolorRowIndex;
        public int VisualRowNumber;

        public ColorEntry Color;
        public int SubColor;
        public ushort DesignColorLeft;
        public ushort DesignColorRight;

        /// <summary>
        /// Read doesn't restore these, so spans loaded through ImportArrays keep null here even
        /// though Chk4Differences compares them.
        /// </summary>
        public ITableItemRefColorParameter? CpEntryLeft;
        public ITableItemRefColorParameter? CpEntryRight;

        /// <summary>
        /// Read doesn't restore this either, so imported spans keep NoAction.
        /// </summary>
        public KnitOutDirection knitOutDirection = KnitOutDirection.NoAction;

        public SpanFlags Flags;

        public int LeftColTimes2; // inclusive start interval, in units of 1/2 stitches
        public int RightColTimes2; // inclusive end interval, in units of 1/2 stitches

        /// <summary>
        /// The constructor starts these equal to LeftColTimes2 and RightColTimes2.
        /// UpdateFullWidthInfo measures width and part borders with these columns, not with the
        /// Times2 pair.
        /// </summary>
        public int LeftColSpickel; // inclusive start interval, in units of 1/2 stitches
        public int RightColSpickel; // inclusive end interval, in units of 1/2 stitches

        /// <summary>
        /// Both start at -1 and aren't read back by Read, so imported spans also hold -1.
        /// </summary>
        public int NextSeperationColLeftTimes2 = -1;
        public int NextSeperationColRightTimes2 = -1;

        /// <summary>
        /// FromColTimes2 and ToColTimes2 read only this combined direction, never the three source
        /// directions below it.
        /// </summary>
        public CarriageDirectionForExpand CombinedCarriageDirection;
        public CarriageDirectionForExpand carrDirFromModule;
        public CarriageDirectionForExpand carrDirFromRow;
        public CarriageDirectionForExpand carrDirFromFPTable;

        public bool IsYCA;
        internal int RearRacking;
        internal int PartNumber;
        internal int KWPartNumber;
        internal int RegionIndex;

        /// <summary>
        /// Holds one entry per expanded color, filled by Read or replaced by SetExpandedColors. On
        /// spans built by the public constructor it stays null until SetExpandedColors runs, and
        /// until then GetDataForColor returns null.
        /// </summary>
        internal LinkedYarnSegmentSpan.PerColorData[]? dataPerColor;
        internal int _ObjId;
        /// <summary>
        /// The half-stitch columns and the Spickel columns start from the same interval. Every
        /// carriage direction starts as unknown, so FromColTimes2 yields LeftColTimes2 until
        /// CombinedCarriageDirection is set. dataPerColor stays null here.
        /// </summary>
        public YarnSegmentSpan(int rowNumber,
                               int recolorRowIndex,
                               int visualRowNumber,
                               int fromColTimes2,
                               int toColTimes2,
                               ColorEntry color,
                               int subColor,
                               ushort designColorLeft,
                               ushort designColorRight,
                               YarnSegmentSpan.SpanFlags flags,
                               int rearRacking,
                               int partNumber,
                               int kwPartNumber,
                               int regionIndex
            )
        {
            RowNumber = rowNumber;
            RecolorRowIndex = recolorRowIndex;
            VisualRowNumber = visualRowNumber;

            LeftColTimes2 = fromColTimes2;
            RightColTimes2 = toColTimes2;
            LeftColSpickel = fromColTimes2;
            RightColSpickel = toColTimes2;
            Color = color;
            SubColor = subColor;
            DesignColorLeft = designColorLeft;
            DesignColorRight = designColorRight;
            Flags = flags;
            CombinedCarriageDirection = CarriageDirectionForExpand.unknown;
            carrDirFromModule = CarriageDirectionForExpand.unknown;
            carrDirFromRow = CarriageDirectionForExpand.unknown;
            carrDirFromFPTable = CarriageDirectionForExpand.unknown;
            knitOutDirection = KnitOutDirection.NoAction;
            this.RearRacking = rearRacking;
            NextSeperationColLeftTimes2 = -1;
            NextSeperationColRightTimes2 = -1;
            PartNumber = partNumber;
            KWPartNumber = kwPartNumber;
            RegionIndex = regionIndex;
        }

        /// <summary>
        /// Leaves every field at its default or initializer value, so CreateArray can allocate
        /// placeholders that Read fills later.
        /// </summary>
        internal YarnSegmentSpan()
        {
        }

        /// <summary>
        /// The target is a.yarnSegmentSpans at the index given by the headerSize output, not
        /// necessarily this instance. The reader is sequential, so the fields must be read in
        /// exactly this order; moving one read shifts every value after it.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a)
        {
            int version;
            int headerSize;
            r.ReadVersionHeader(111901, out version, out headerSize);
            YarnSegmentSpan i = a.yarnSegmentSpans[headerSize];
            r.Read(out i.RowNumber);
            r.Read(out i.RecolorRowIndex);
            r.Read(out i.VisualRowNumber);
            r.Read(out i.LeftColTimes2);
            r.Read(out i.RightColTimes2);
            r.Read(out i.LeftColSpickel);
            r.Read(out i.RightColSpickel);
            r.Read(out i.carrDirFromModule);
            r.Read(out i.carrDirFromRow);
            r.Read(out i.carrDirFromFPTable);
            r.Read(out i.CombinedCarriageDirection);
            
            // Design colors and flags are stored as ints and narrowed on load. The ushort cast
            // keeps the low 16 bits in an unchecked context.
            int tmp;
            r.Read(out tmp);
            i.DesignColorLeft = (ushort)tmp;
            r.Read(out tmp);
            i.DesignColorRight = (ushort)tmp;
            r.Read(out i.RearRacking);
            r.Read(out i.PartNumber);
            r.Read(out i.KWPartNumber);
            r.Read(out i.RegionIndex);

            r.Read(out tmp);
            i.Flags = (YarnSegmentSpan.SpanFlags)tmp;
            r.Read(out i.IsYCA);
            // Color arrives as a link. The per-color entries follow as a count and then that many
            // links, each resolved through PerColorData.ReadLink.
            i.Color = ColorEntry.ReadLink(r, a);
            long count = r.ReadLinkCount();
            // A count of zero gives an empty array rather than null. GetDataForColor then returns
            // null because it finds no match.
            i.dataPerColor = new LinkedYarnSegmentSpan.PerColorData[count];
            for (long t = 0; t < count; ++t)
            {
                i.dataPerColor[t] = LinkedYarnSegmentSpan.PerColorData.ReadLink(r, a);
            }
        }

        /// <summary>
        /// A negative stored index means no span and returns null. Any other index returns the
        /// shared preallocated object, which may still be blank if its own Read comes later in the
        /// stream.
        /// </summary>
        internal static YarnSegmentSpan? ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0)
            {
                return null;
            }
            return a.yarnSegmentSpans[index];
        }

        /// <summary>
        /// Every slot gets a blank instance, so Read and ReadLink can index the array without null
        /// checks. ImportArrays must hold this array before either of them runs.
        /// </summary>
        internal static YarnSegmentSpan[] CreateArray(int nrOfElements)
        {
            YarnSegmentSpan[] arr = new YarnSegmentSpan[nrOfElements];
            for (int i = 0; i < arr.Length; ++i)
            {
                arr[i] = new YarnSegmentSpan();
            }
            return arr;
        }

        /// <summary>
        /// Replaces dataPerColor with one PerColorData per expanded color, at the same index.
        /// Per-color flags are then derived from the plating color's member flags. Entries without
        /// a PlatingColor get no extra flags, and an empty input gives an empty array.
        /// </summary>
        public void SetExpandedColors(ColorEntry.ExpandedColor[] expandedColors)
        {
            dataPerColor = new LinkedYarnSegmentSpan.PerColorData[expandedColors.Length];
            for (int i = 0; i < expandedColors.Length; ++i)
            {
                dataPerColor[i] = new LinkedYarnSegmentSpan.PerColorData(null, expandedColors[i]);
                if (expandedColors[i].PlatingColor != null)
                {
                    ColorEntry.WeftFalgs weftFalgs = expandedColors[i].PlatingColor.PlatingMemberColorFlags(expandedColors[i].PlatingIndex);
                    // IsAbdeckfaden is tested as a single bit, separately from the weft check
                    // below, so an entry can receive both kinds of flag.
                    if ((weftFalgs & ColorEntry.WeftFalgs.IsAbdeckfaden) != 0)
                    {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsAbdeckfaden;
                    }
                    if ((weftFalgs & ColorEntry.WeftFalgs.IsSchussfaden) != 0)
                    {
                        // The switch compares the whole flag value, not single bits. Only a value
                        // exactly equal to one listed case adds a per-color flag, and extra bits
                        // alongside it match no case. The bare IsSchussfaden value adds nothing.
                        switch (weftFalgs)
                        {
                            case ColorEntry.WeftFalgs.IsSchussfaden: // is no variant, maybe it was a variant of QD: but variant was forget
                                break;
                            case ColorEntry.WeftFalgs.IsQ:
                                dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQ;
                                break;
                            case ColorEntry.WeftFalgs.IsQW:
                                dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQw;
                                break;
                            case ColorEntry.WeftFalgs.IsQT1:
                                dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt1;
                                break;
                            case ColorEntry.WeftFalgs.IsQT2:
                                dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt2;
                                break;
                            case ColorEntry.WeftFalgs.IsQT3:
                                dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt3;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the start column in travel order. For toTheLeft it's the right end; for any other
        /// direction, unknown included, it's the left end. Example: with Left 4 and Right 20,
        /// toTheLeft gives From 20 and To 4, and any other direction gives From 4 and To 20.
        /// </summary>
        public int FromColTimes2
        {
            get
            {
                return CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft ? RightColTimes2 : LeftColTimes2;
            }
        }

        /// <summary>
        /// Mirrors FromColTimes2, so the pair always covers the same interval, either reversed or
        /// in normal order.
        /// </summary>
        public int ToColTimes2
        {
            get
            {
                return CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft ? LeftColTimes2 : RightColTimes2;
            }
        }

        /// <summary>
        /// Formats as row, colon, then left-right in half-stitch units, for example 12:4-20.
        /// </summary>
        public override string ToString()
        {
            return RowNumber.ToString() + ":" + LeftColTimes2.ToString() + "-" + RightColTimes2.ToString();
        }

        /// <summary>
        /// Converts the half-stitch interval into inclusive whole-column ranges clamped to the
        /// front and rear lengths, with the rear range shifted by RearRacking. Example: Left 3,
        /// Right 10, racking 0 and both lengths 100 give front 2..5 and rear 1..4. An interval
        /// narrower than one column can make the first value exceed the last: Left 3, Right 3 gives
        /// front 2..1, an empty range.
        /// </summary>
        public void CalculateRanges(int frontLength, int rearLength, out int firstFrontCol, out int lastFrontCol, out int firstRearCol, out int lastRearCol)
        {
            int racking = RearRacking;
            const int half = 5000; // shifst is 0, 2500, 5000, 7500
            const int full = 2 * half;
            // (L+1)/2 rounds up for non-negative L, so L 3 and L 4 both give column 2.
            firstFrontCol = Math.Max(0, (LeftColTimes2 + 1) / 2); // inclusive, rounding up, we want the left border to be full covered 
            lastFrontCol = Math.Min(RightColTimes2 / 2, frontLength - 1); // inclusive, rounding down, we want the right border. in full.
            // Adding full before halving keeps the dividend positive, so integer division floors
            // instead of truncating toward zero; subtracting half then removes the offset.
            // Example: L -1 gives (9999)/2 - 5000 = -1, where -1/2 alone would give 0, and Max
            // then clamps the result to 0.
            firstRearCol = Math.Max(0, racking + (LeftColTimes2 + full) / 2 - half); // inclusive, rounding down, we want the left border to be full covered 
            // Using R-1 counts a rear column only when its right border is covered. With racking
            // 0, R 10 gives 10009/2 - 5000 = 4, and R 11 gives 5.
            lastRearCol = Math.Min(racking + (RightColTimes2 - 1 + full) / 2 - half, rearLength - 1); // inclusive, rounding down, we want the right border. in full.  
        }

        /// <summary>
        /// Searches linearly and returns the first entry whose color index without subcolor
        /// matches. If several entries share that index, only the first is ever returned. Returns
        /// null when dataPerColor is unset or nothing matches.
        /// </summary>
        public LinkedYarnSegmentSpan.PerColorData? GetDataForColor(int colorIndex)
        {
            if (dataPerColor == null)
            {
                return null;
            }
            foreach (LinkedYarnSegmentSpan.PerColorData data in dataPerColor)
            {
                if (data.ExpandedColor.Color.ColorIndexWithoutSubcolor == colorIndex)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores row numbers, flags and directions, so spans from different rows can compare
        /// equal. other is dereferenced, so callers must pass a non-null span.
        /// </summary>
        public bool Equals(YarnSegmentSpan? other)
        {
            return this.Color.ColorIndex == other!.Color.ColorIndex && this.LeftColTimes2 == other.LeftColTimes2 && this.RightColTimes2 == other.RightColTimes2;
        }

        /// <summary>
        /// Compares only Color with ==, ignoring the columns. GetColorDifference uses this to align
        /// rows by color alone.
        /// </summary>
        public bool ColorEquals(YarnSegmentSpan other)
        {
            return Color == other.Color;
        }

        /// <summary>
        /// Returns false if the row number, visual row number, either half-stitch column or the
        /// Color check differs. The Color check goes through ColorEntry.Chk4Differences with
        /// doThrow false.
        /// </summary>
        internal static bool DebugTraceDifferencesFlat(YarnSegmentSpan s1, YarnSegmentSpan s2)
        {
            bool identical = true;

            if (s1.RowNumber != s2.RowNumber)
            {
                identical = false;
            }
            if (s1.VisualRowNumber != s2.VisualRowNumber)
            {
                identical = false;
            }

            ColorEntry.Chk4Differences(s1.Color, s2.Color, false, ref identical);
            if (s1.LeftColTimes2 != s2.LeftColTimes2)
            {
                identical = false;
            }
            if (s1.RightColTimes2 != s2.RightColTimes2)
            {
                identical = false;
            }

            return identical;
        }

        /// <summary>
        /// Reports each mismatching field through DebugSupport.HandleDifference, passing doThrow
        /// and the shared identical flag. One call can therefore add to results gathered across
        /// many spans, and callers start identical as true. Flags, Color, SubColor,
        /// RecolorRowIndex, PartNumber, KWPartNumber, RegionIndex and IsYCA aren't compared here.
        /// </summary>
        internal static void Chk4Differences(YarnSegmentSpan yNative, YarnSegmentSpan yManaged, bool doThrow, ref bool identical)
        {
            if (yNative.RowNumber != yManaged.RowNumber)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.VisualRowNumber != yManaged.VisualRowNumber)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }

            if (yNative.DesignColorLeft != yManaged.DesignColorLeft)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.DesignColorRight != yManaged.DesignColorRight)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }

            // Both operands are interface-typed, so != here compares references.
            if (yNative.CpEntryLeft != yManaged.CpEntryLeft)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.CpEntryRight != yManaged.CpEntryRight)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }

            if (yNative.knitOutDirection != yManaged.knitOutDirection)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }

            if (yNative.LeftColTimes2 != yManaged.LeftColTimes2)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.RightColTimes2 != yManaged.RightColTimes2)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.LeftColSpickel != yManaged.LeftColSpickel)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.RightColSpickel != yManaged.RightColSpickel)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.CombinedCarriageDirection != yManaged.CombinedCarriageDirection)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.carrDirFromModule != yManaged.carrDirFromModule)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.carrDirFromRow != yManaged.carrDirFromRow)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.carrDirFromFPTable != yManaged.carrDirFromFPTable)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.RearRacking != yManaged.RearRacking)
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            // A null array on only one side counts as one difference. When both arrays exist,
            // entries are compared pairwise over the native array's length.
            if ((yNative.dataPerColor == null) != (yManaged.dataPerColor == null))
            {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            else if (yNative.dataPerColor != null)
            {
                for (int i = 0; i < yNative.dataPerColor.Length; ++i)
                {
                    LinkedYarnSegmentSpan.PerColorData.Chk4Differences(yNative.dataPerColor[i], yManaged.dataPerColor![i], doThrow, ref identical);
                }
            }
        }

        /// <summary>
        /// Throws on the first mismatching field. Unlike Chk4Differences, it checks
        /// RecolorRowIndex, Flags, PartNumber, RegionIndex and IsYCA. It skips CpEntry,
        /// knitOutDirection, CombinedCarriageDirection, KWPartNumber, Color and dataPerColor.
        /// </summary>
        internal static void ThrowOnDifferences(YarnSegmentSpan s1, YarnSegmentSpan s2)
        {
            if (s1.RecolorRowIndex != s2.RecolorRowIndex)
            {
                // StackFrame(1, true) skips this method's own frame and asks for source info, so
                // the message names the calling method. The file and line parts are only filled in
                // when debug symbols are available.
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.RowNumber != s2.RowNumber)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.VisualRowNumber != s2.VisualRowNumber)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.DesignColorLeft != s2.DesignColorLeft)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.DesignColorRight != s2.DesignColorRight)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }

            if (s1.Flags != s2.Flags)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.LeftColTimes2 != s2.LeftColTimes2)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.RightColTimes2 != s2.RightColTimes2)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.LeftColSpickel != s2.LeftColSpickel)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.RightColSpickel != s2.RightColSpickel)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.carrDirFromModule != s2.carrDirFromModule)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.carrDirFromRow != s2.carrDirFromRow)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.carrDirFromFPTable != s2.carrDirFromFPTable)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.RearRacking != s2.RearRacking)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.PartNumber != s2.PartNumber)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.RegionIndex != s2.RegionIndex)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
            if (s1.IsYCA != s2.IsYCA)
            {
                var myFrame = new System.Diagnostics.StackFrame(1, true);
                throw new Exception(myFrame.GetMethod()!.Name + ": File:" + myFrame.GetFileName() + " Line:" + myFrame.GetFileLineNumber());
            }
        }
    }
}
