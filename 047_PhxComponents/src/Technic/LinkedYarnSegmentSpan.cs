/*
 * Models a span of one row, bounded by doubled column positions and carrying a colour, together
 * with per-colour link data and records for display, connection modules, yarn-area calculation and
 * recolouring. Spans are built in one of two ways. The public constructor copies a
 * YarnSegmentSpan, and SetExpandedColors then fills the per-colour entries. On import, each
 * CreateArray preallocates blank objects into ImportArrays, each Read fills one object from a
 * TypedReader, and each ReadLink turns a stored index into a reference from those arrays, so all
 * arrays must exist before any Read runs. Chk4Differences and CompareLinks compare two such object
 * graphs field by field.
 */
using Phx.Infrastructure.Datastructures;
using Phx.Components.Technic.YarnAreaCalculator;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure.SequentialIO;
using System;

namespace Phx.Components.Technic
{
    public class LinkedYarnSegmentSpan
    {
        /// <summary>
        /// Per-colour state of a span, one entry per expanded colour. LinkedParentSpan points back
        /// to the owning span. nextOfSameColorInSameRow and equivalentPerColorDataOfOtherPart are
        /// references to other entries that only Read assigns in this type.
        /// </summary>
        public class PerColorData
        {
            public ColorEntry.ExpandedColor ExpandedColor;
            /// <summary>
            /// Graph edges whose UserData.Cost is what CompareLinks compares. Read does not restore
            /// either edge, so imported entries keep them null.
            /// </summary>
            public GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Edge EdgeKnittingToTheLeft;
            public GenericDirectedGraph<KnittingResolutionGraph.NodeInfo, KnittingResolutionGraph.EdgeInfo>.Edge EdgeKnittingToTheRight;
            public List<SpanLink> leftLinks;
            public List<SpanLink> rightLinks;
            /// <summary>
            /// Both yarn-area indexes start at -1 in the public constructor. HashOfYarnAreaIndex
            /// folds YAIndex into the span's hash.
            /// </summary>
            public int YAIndex;
            public int YaIndexForReidentification;
            /// <summary>
            /// Set by SetExpandedColors from the plating member flags. Chk4Differences ignores the
            /// bits in 0x8360 when comparing.
            /// </summary>
            public ExpandedColorFlags PerColorFlags;
            public LinkedYarnSegmentSpan LinkedParentSpan;
            public PerColorData nextOfSameColorInSameRow;
            public int SortIndex;
			public PerColorData equivalentPerColorDataOfOtherPart;

		    /// <summary>
		    /// Fills this entry in a fixed stream order. The header constant identifies the record
		    /// type, and the object id it yields is discarded. Only version 1 is decoded, so any
		    /// other version leaves every field at its blank CreateArray default. ExpandedColor and
		    /// both edges are never read.
		    /// </summary>
		    internal void Read(TypedReader r, ImportArrays a)
		    {
                int myVersion = -1;
                int myObjId;
                r.ReadVersionHeader(1923890545, out myVersion, out myObjId);
                if (myVersion == 1) {
                    // this.ExpandedColor.Read(r, a); (declared nowhere; no code shows the stream layout of an expanded colour)
                    long leftLinksCnt = r.ReadLinkCount();
                    // Each link list is stored as a count followed by that many link indexes,
                    // resolved through SpanLink.ReadLink against the import arrays.
                    this.leftLinks = new List<SpanLink>();
                    for (long leftLinksi = 0; leftLinksi < leftLinksCnt; leftLinksi++) {
                        this.leftLinks.Add(SpanLink.ReadLink(r, a));
                    }
                    

                    long rightLinksCnt = r.ReadLinkCount();
                    this.rightLinks = new List<SpanLink>();
                    for (long rightLinksi = 0; rightLinksi < rightLinksCnt; rightLinksi++) {
                        this.rightLinks.Add(SpanLink.ReadLink(r, a));
                    }
                    

                    this.YAIndex = r.ReadInt();
                    this.YaIndexForReidentification = r.ReadInt();
                    // References to spans and other entries are indexes into ImportArrays, so they
                    // may point to objects whose own Read has not run yet. The order of these
                    // reads must match the writer exactly.
                    this.LinkedParentSpan = LinkedYarnSegmentSpan.ReadLink(r, a);
                    this.nextOfSameColorInSameRow = PerColorData.ReadLink(r, a);
                    this.SortIndex = r.ReadInt();
                    this.equivalentPerColorDataOfOtherPart = PerColorData.ReadLink(r, a);
                    // Flags travel as a plain int and are cast back without any range check.
                    this.PerColorFlags = (ExpandedColorFlags) r.ReadInt();
                    
                }
		    } //Read

		    /// <summary>
		    /// Reads an int index. Any negative value yields null; otherwise it returns the
		    /// preallocated object at that slot of a.perColorData. For example, 3 gives
		    /// a.perColorData[3] and -1 gives null.
		    /// </summary>
		    internal static PerColorData ReadLink(TypedReader r, ImportArrays a)
		    {
		        long t = r.ReadInt();
		        if (t < 0) {
		            return null;
		        } else {
		            return a.perColorData[t];
		        }
		    } //ReadLink

            /// <summary>
            /// Builds a fresh entry for a span with empty link lists and no edges. SortIndex and
            /// equivalentPerColorDataOfOtherPart keep their defaults, 0 and null.
            /// </summary>
            public PerColorData(LinkedYarnSegmentSpan parentSpan, ColorEntry.ExpandedColor color)
            {
                LinkedParentSpan = parentSpan;
                ExpandedColor = color;
                EdgeKnittingToTheLeft = null;
                EdgeKnittingToTheRight = null;
                leftLinks = new List<SpanLink>();
                rightLinks = new List<SpanLink>();
                PerColorFlags = (ExpandedColorFlags)0 /* NoFlags */;
                YAIndex = -1;
                YaIndexForReidentification = -1;
                nextOfSameColorInSameRow = null;
            }

		    /// <summary>
		    /// Blank instance for CreateArray. Every field, the link lists included, stays at its
		    /// default until Read runs.
		    /// </summary>
		    internal PerColorData() {}
		    /// <summary>
		    /// Preallocates nrOfElements blank entries so that ReadLink can hand out references by
		    /// index before those entries are themselves read.
		    /// </summary>
		    internal static PerColorData[] CreateArray(int nrOfElements) {
		        PerColorData[] arr = new PerColorData[nrOfElements];
		        for (int i = 0; i < arr.Length; i++) {
		            arr[i] = new PerColorData();
		        }
		        return arr;
		    } //CreateArray

            /// <summary>
            /// Compares two entries and reports each mismatch through DebugSupport.HandleDifference
            /// with doThrow and identical. After a mismatch it keeps checking further fields,
            /// except when the right-link counts differ.
            /// </summary>
            internal static void Chk4Differences(PerColorData yNative, PerColorData yManaged, bool doThrow, ref bool identical) {
                ColorEntry.ExpandedColor.Chk4Differences(yNative.ExpandedColor, yManaged.ExpandedColor, doThrow, ref identical);
                // Bits in 0x8360 are cleared from both flag sets before comparing, so only the
                // remaining bits must match.
                ExpandedColorFlags flagsToCompare = (ExpandedColorFlags)~0x8360;
                if ((yNative.PerColorFlags & flagsToCompare) != (yManaged.PerColorFlags & flagsToCompare)) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }

                // The count of yManaged excludes connectNextYarnAreaLeft and
                // connectNextYarnAreaRight links. When the counts agree, links are compared
                // pairwise by position in the two unfiltered lists.
                if (yNative.leftLinks.Count != yManaged.leftLinks.Where(a => a.typ != SpanLinkType.connectNextYarnAreaLeft && a.typ != SpanLinkType.connectNextYarnAreaRight).Count()) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                } else {
                    for (int i = 0; i < yNative.leftLinks.Count; i++) {
                        SpanLink.Chk4Differences(yNative.leftLinks[i], yManaged.leftLinks[i], doThrow, ref identical);
                    }
                }

                // The same check for right links, but here a count mismatch returns at once, so no
                // right link is compared.
                if (yNative.rightLinks.Count != yManaged.rightLinks.Where(a => a.typ != SpanLinkType.connectNextYarnAreaLeft && a.typ != SpanLinkType.connectNextYarnAreaRight).Count()) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                    return;
                }
                for (int i = 0; i < yNative.rightLinks.Count; i++) {
                    SpanLink.Chk4Differences(yNative.rightLinks[i], yManaged.rightLinks[i], doThrow, ref identical);
                }
            } //Chk4Differences

            /// <summary>
            /// Two entries match when, for each side, both edges are present with equal
            /// UserData.Cost or both are absent, and both link lists match element by element. For
            /// example, left edges with costs 4 and 4 pass, while a left edge present on only one
            /// entry fails.
            /// </summary>
            internal static bool CompareLinks(PerColorData pcd1, PerColorData pcd2)
            {
                if (pcd1.EdgeKnittingToTheLeft != null && pcd2.EdgeKnittingToTheLeft != null) {
                    if (pcd1.EdgeKnittingToTheLeft.UserData.Cost != pcd2.EdgeKnittingToTheLeft.UserData.Cost) {
                        return false;
                    }
                } else if (pcd1.EdgeKnittingToTheLeft != null != (pcd2.EdgeKnittingToTheLeft != null)) {
                    return false;
                }

                if (pcd1.EdgeKnittingToTheRight != null && pcd2.EdgeKnittingToTheRight != null) {
                    if (pcd1.EdgeKnittingToTheRight.UserData.Cost != pcd2.EdgeKnittingToTheRight.UserData.Cost) {
                        return false;
                    }
                } else if (pcd1.EdgeKnittingToTheRight != null != (pcd2.EdgeKnittingToTheRight != null)) {
                    return false;
                }

                return CompareLinkLists(pcd1.leftLinks, pcd2.leftLinks) && CompareLinkLists(pcd1.rightLinks, pcd2.rightLinks);
            }

            /// <summary>
            /// The lists must have equal length and agree at each index on typ, uncoolnessFactor,
            /// Flow, and the presence and Cost of Edge and directKnitInEdge. Order matters, so the
            /// same links in another order compare unequal. Two empty lists compare equal.
            /// </summary>
            private static bool CompareLinkLists(List<SpanLink> links1, List<SpanLink> links2)
            {
                if (links1.Count != links2.Count) {
                    return false;
                }

                for (int i = 0; i < links1.Count; i++) {
                    SpanLink l1 = links1[i];
                    SpanLink l2 = links2[i];
                    if (l1.typ != l2.typ) {
                        return false;
                    }
                    if (l1.uncoolnessFactor != l2.uncoolnessFactor) {
                        return false;
                    }

                    if (l1.Edge != null && l2.Edge != null) {
                        if (l1.Edge.UserData.Cost != l2.Edge.UserData.Cost) {
                            return false;
                        }
                    } else if (l1.Edge != null != (l2.Edge != null)) {
                        return false;
                    }

                    if (l1.directKnitInEdge != null && l2.directKnitInEdge != null) {
                        if (l1.directKnitInEdge.Cost != l2.directKnitInEdge.Cost) {
                            return false;
                        }
                    } else if (l1.directKnitInEdge != null != (l2.directKnitInEdge != null)) {
                        return false;
                    }

                    if (l1.Flow != l2.Flow) {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Delegates to the owning span, so LinkedParentSpan must be set.
            /// </summary>
            public override string ToString()
            {
                return LinkedParentSpan.ToString();
            }

		}// PerColorData

        /// <summary>
        /// Display-side values of a span, plus the outgoing links used on each side. The
        /// constructor zeroes the four colour and row ints and nulls both lists; the other fields
        /// keep their language defaults.
        /// </summary>
        public class DisplayParameters
        {
            public int colorLeft;
            public int colorRight;
            public int displayRowLeft;
            public int displayRowRight;
            public int RowNumberInExpanedPatternElement;
            public CarriageDirectionForExpand carriageDirectionFromYarnCarrierAreas;
            public int spanIndex;

            public DisplayParameters()
            {
                this.colorLeft = 0;
                this.colorRight = 0;
                this.displayRowLeft = 0;
                this.displayRowRight = 0;
                this.usedOutgoingLinksLeft = null;
                this.usedOutgoingLinksRight = null;
            }

		    /// <summary>
		    /// These stay null for spans built by the public constructor until set elsewhere. Read
		    /// always replaces them with lists, which may be empty.
		    /// </summary>
		    public List<SpanLink> usedOutgoingLinksLeft;
		    public List<SpanLink> usedOutgoingLinksRight;

		    /// <summary>
		    /// The version-1 layout is four ints, then the left and right link lists (each a count
		    /// plus indexes), then the row number, the carriage direction as an int, and the span
		    /// index.
		    /// </summary>
		    internal void Read(TypedReader r, ImportArrays a)
		    {
		        int myVersion = -1;
		        int myObjId;
		        r.ReadVersionHeader(78922423, out myVersion, out myObjId);
		        if (myVersion == 1) {
		            this.colorLeft = r.ReadInt();
		            this.colorRight = r.ReadInt();
		            this.displayRowLeft = r.ReadInt();
		            this.displayRowRight = r.ReadInt();
		            {
		                long usedOutgoingLinksLeftCnt = r.ReadLinkCount();
		                this.usedOutgoingLinksLeft = new List<SpanLink>();
		                for (long usedOutgoingLinksLefti = 0; usedOutgoingLinksLefti < usedOutgoingLinksLeftCnt; usedOutgoingLinksLefti++) {
		                    this.usedOutgoingLinksLeft.Add(SpanLink.ReadLink(r, a));
		                }
		                
		            }
		            {
		                long usedOutgoingLinksRightCnt = r.ReadLinkCount();
		                this.usedOutgoingLinksRight = new List<SpanLink>();
		                for (long usedOutgoingLinksRighti = 0; usedOutgoingLinksRighti < usedOutgoingLinksRightCnt; usedOutgoingLinksRighti++) {
		                    this.usedOutgoingLinksRight.Add(SpanLink.ReadLink(r, a));
		                }
		                
		            }
		            this.RowNumberInExpanedPatternElement = r.ReadInt();
		            this.carriageDirectionFromYarnCarrierAreas = (CarriageDirectionForExpand) r.ReadInt();
		            this.spanIndex = r.ReadInt();
		        }
		    } //Read

		    /// <summary>
		    /// Uses the same index scheme as the other ReadLink methods, against
		    /// a.displayParameters.
		    /// </summary>
		    internal static DisplayParameters ReadLink(TypedReader r, ImportArrays a)
		    {
		        long t = r.ReadInt();
		        if (t < 0) {
		            return null;
		        } else {
		            return a.displayParameters[t];
		        }
		    } //ReadLink

            internal static DisplayParameters[] CreateArray(int nrOfElements) {
                DisplayParameters[] arr = new DisplayParameters[nrOfElements];
                for (int i = 0; i < arr.Length; i++) {
                    arr[i] = new DisplayParameters();
                }
                return arr;
            } //CreateArray

            /// <summary>
            /// Returns true only when colorLeft, colorRight, displayRowLeft and displayRowRight all
            /// match, stopping at the first difference. The link lists, row number, direction and
            /// span index are ignored. Nothing is reported; only the bool is returned.
            /// </summary>
            internal bool DebugTraceDifferences(DisplayParameters other)
            {
                if (this.colorLeft != other.colorLeft) {
                    return false;
                }
                if (this.colorRight != other.colorRight) {
                    return false;
                }
                if (this.displayRowLeft != other.displayRowLeft) {
                    return false;
                }
                if (this.displayRowRight != other.displayRowRight) {
                    return false;
                }
                return true;
            }

		}// DisplayParameters

        /// <summary>
        /// Connection-module data of a span. The span constructor sets moduleKey to 0, moduleRow to
        /// UInt16.MaxValue, conInstance to null and cdFromModule from the source span; every other
        /// field keeps its default there.
        /// </summary>
        public class ConnectionModuleParameters
        {
            public ushort moduleKey;
            public ushort moduleRow;
            public ushort keOffSetLeft;
            public ushort keOffSetRight;
            public int incomingConnectionColor;
            public int incommingConnectionRow;
            public int outgoingConnectionColor;
            public ConnectionModuleInstance conInstance;
            /// <summary>
            /// Because this is a set, duplicate instances read from the stream collapse into one
            /// element. It stays null for spans made by the public constructor.
            /// </summary>
            public HashSet<ConnectionModuleInstance> conInstanceChain;
            public LinkedYarnSegmentSpan PrevInRow;
            public LinkedYarnSegmentSpan NextInRow;
            public CarriageDirectionForExpand cdFromModule;

		    /// <summary>
		    /// The version-1 layout is four ushorts, three ints, the instance link, the chain as a
		    /// count plus links, the previous and next span links, and finally the direction as an
		    /// int.
		    /// </summary>
		    internal void Read(TypedReader r, ImportArrays a)
		    {
		        int myVersion = -1;
		        int myObjId;
		        r.ReadVersionHeader(28914895, out myVersion, out myObjId);
		        if (myVersion == 1) {
		            this.moduleKey = r.ReadUInt16();
		            this.moduleRow = r.ReadUInt16();
		            this.keOffSetLeft = r.ReadUInt16();
		            this.keOffSetRight = r.ReadUInt16();
		            this.incomingConnectionColor = r.ReadInt();
		            this.incommingConnectionRow = r.ReadInt();
		            this.outgoingConnectionColor = r.ReadInt();
		            this.conInstance = ConnectionModuleInstance.ReadLink(r, a);
		            {
		                long conInstanceChainCnt = r.ReadLinkCount();
		                this.conInstanceChain = new HashSet<ConnectionModuleInstance>();
		                for (long conInstanceChaini = 0; conInstanceChaini < conInstanceChainCnt; conInstanceChaini++) {
		                    this.conInstanceChain.Add(ConnectionModuleInstance.ReadLink(r, a));
		                }
		                
		            }
		            this.PrevInRow = LinkedYarnSegmentSpan.ReadLink(r, a);
		            this.NextInRow = LinkedYarnSegmentSpan.ReadLink(r, a);
		            this.cdFromModule = (CarriageDirectionForExpand) r.ReadInt();
		        }
		    } //Read

		    internal static ConnectionModuleParameters[] CreateArray(int nrOfElements) {
		        ConnectionModuleParameters[] arr = new ConnectionModuleParameters[nrOfElements];
		        for (int i = 0; i < arr.Length; i++) {
		            arr[i] = new ConnectionModuleParameters();
		        }
		        return arr;
		    } //CreateArray

		    internal static ConnectionModuleParameters ReadLink(TypedReader r, ImportArrays a)
		    {
		        long t = r.ReadInt();
		        if (t < 0) {
		            return null;
		        } else {
		            return a.connectionModuleParameters[t];
		        }
		    } //ReadLink

            /// <summary>
            /// Compares only the four ushort fields and the three int fields. The instance link,
            /// the chain, the neighbour spans and cdFromModule are not checked.
            /// </summary>
            internal static void Chk4Differences(ConnectionModuleParameters yNative, ConnectionModuleParameters yManaged, bool doThrow, ref bool identical)
            {
                if (yNative.moduleKey != yManaged.moduleKey) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.moduleRow != yManaged.moduleRow) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.keOffSetLeft != yManaged.keOffSetLeft) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.keOffSetRight != yManaged.keOffSetRight) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.incomingConnectionColor != yManaged.incomingConnectionColor) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.incommingConnectionRow != yManaged.incommingConnectionRow) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.outgoingConnectionColor != yManaged.outgoingConnectionColor) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
            } //Chk4Differences
        }// ConnectionModuleParameters

        /// <summary>
        /// Working values for the yarn-area calculation of a span. Both reach costs start at
        /// long.MaxValue for new objects and for CreateArray objects alike; Read overwrites them
        /// with the stored values.
        /// </summary>
        public class YarnAreaCalculationParameters
        {
            public int positionInSpansBelow;
            public long costToReachForward = long.MaxValue;
            public long costToReachReverse = long.MaxValue;
            public bool forwardKnittingDirectionIsLeft;
            public bool reverseKnittingDirectionIsLeft;
            public bool forwardKnittingValid;
            public bool reverseKnittingValid;
            /// <summary>
            /// s is not part of the stream and stays null after Read.
            /// </summary>
            public KnittingSpan s;
            /// <summary>
            /// This index is separate from the span's own RegionIndex. The span constructor sets
            /// this one to -1 while copying the other from the source span.
            /// </summary>
            public int RegionIndex;
            public int NextSeperationColLeftTimes2;
            public int NextSeperationColRightTimes2;
            public int SubColor;

            /// <summary>
            /// Reads the fields in declaration order, with s skipped; each bool comes from its own
            /// ReadBool.
            /// </summary>
            internal void Read(TypedReader r, ImportArrays a) {
                int myVersion = -1;
                int myObjId;
                r.ReadVersionHeader(349078034, out myVersion, out myObjId);
                if (myVersion == 1) {
                    this.positionInSpansBelow = r.ReadInt();
                    this.costToReachForward = r.ReadLong();
                    this.costToReachReverse = r.ReadLong();
                    this.forwardKnittingDirectionIsLeft = r.ReadBool();
                    this.reverseKnittingDirectionIsLeft = r.ReadBool();
                    this.forwardKnittingValid = r.ReadBool();
                    this.reverseKnittingValid = r.ReadBool();
                    this.RegionIndex = r.ReadInt();
                    this.NextSeperationColLeftTimes2 = r.ReadInt();
                    this.NextSeperationColRightTimes2 = r.ReadInt();
                    this.SubColor = r.ReadInt();
                }
            } //Read

            internal static YarnAreaCalculationParameters[] CreateArray(int nrOfElements) {
                YarnAreaCalculationParameters[] arr = new YarnAreaCalculationParameters[nrOfElements];
                for (int i = 0; i < arr.Length; i++) {
                    arr[i] = new YarnAreaCalculationParameters();
                }
                return arr;
            } //CreateArray

            internal static YarnAreaCalculationParameters ReadLink(TypedReader r, ImportArrays a) {
                long t = r.ReadInt();
                if (t < 0) {
                    return null;
                } else {
                    return a.yarnAreaCalculationParameters[t];
                }
            } //ReadLink

            /// <summary>
            /// Although declared as an instance method, it uses only its two arguments. It compares
            /// both costs, both direction flags and RegionIndex. The validity flags,
            /// positionInSpansBelow, the separation columns and SubColor are not compared.
            /// </summary>
            internal void Chk4Differences(YarnAreaCalculationParameters yNative, YarnAreaCalculationParameters yManaged, bool doThrow, ref bool identical) {
                if (yNative.costToReachForward != yManaged.costToReachForward) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.costToReachReverse != yManaged.costToReachReverse) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.forwardKnittingDirectionIsLeft != yManaged.forwardKnittingDirectionIsLeft) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.reverseKnittingDirectionIsLeft != yManaged.reverseKnittingDirectionIsLeft) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
                if (yNative.RegionIndex != yManaged.RegionIndex) {
                    DebugSupport.HandleDifference(doThrow, ref identical);
                }
            } //Chk4Differences
        } //YarnAreaCalculationParameters

		/// <summary>
		/// Pairs a ushort key with an equivalent span. Both start at zero or null, and only Read
		/// assigns them in this type.
		/// </summary>
		internal class DesignNotChangedSinceLastRecolor 
		{
            internal ushort ycKeyFromYcState;
		    internal LinkedYarnSegmentSpan EquivalentSpanInYcState;
		    
		    internal DesignNotChangedSinceLastRecolor() {
		        this.EquivalentSpanInYcState = null;
		        this.ycKeyFromYcState = 0;
		    }
		    internal void Read(TypedReader r, ImportArrays a) {
		        int myVersion = -1;
		        int myObjId;
		        r.ReadVersionHeader(234691478, out myVersion, out myObjId);
		        if (myVersion == 1) {
		            this.ycKeyFromYcState = r.ReadUInt16();
		            this.EquivalentSpanInYcState = LinkedYarnSegmentSpan.ReadLink(r, a);
		        }
		    }

		    internal static DesignNotChangedSinceLastRecolor ReadLink(TypedReader r, ImportArrays a)
		    {
		        long t = r.ReadInt();
		        if (t < 0) {
		            return null;
		        } else {
		            return a.designNotChangedSinceLastRecolor[t];
		        }
		    } //ReadLink

            internal static DesignNotChangedSinceLastRecolor[] CreateArray(int nrOfElements) {
                DesignNotChangedSinceLastRecolor[] arr = new DesignNotChangedSinceLastRecolor[nrOfElements];
                for (int i = 0; i < arr.Length; i++) {
                    arr[i] = new DesignNotChangedSinceLastRecolor();
                }
                return arr;
            } //CreateArray
        }

		/// <summary>
		/// Left and right bounds on a doubled column scale. Overlapps and CalculateRanges treat
		/// both ends as inclusive.
		/// </summary>
		public int LeftColTimes2;

		public int RightColTimes2;

		public int RowNumber;

		public int RecolorRowIndex;

		/// <summary>
		/// PartNumber and RegionIndex are copied from the source span. KWPartNumber is set to 0 by
		/// the constructor and is not part of the stream.
		/// </summary>
		internal int PartNumber;
		
		internal int KWPartNumber;
		
		internal int RegionIndex;

        public ColorEntry Color;

		public LinkedYarnSegmentSpan.DisplayParameters displayParameters;
		public LinkedYarnSegmentSpan.ConnectionModuleParameters connectionModuleParameters;

		public YarnAreaCalculationParameters yarnAreaCalculationParameters;
		
		internal DesignNotChangedSinceLastRecolor designNotChangedSinceTheLastRecolor;


        public CarriageDirectionForExpand CombinedCarriageDirection;

        public LinkedSpanFlags linkedSpanFlags;

        /// <summary>
        /// The span this one was built from. CalculateRanges reads its RearRacking, so it must be
        /// non-null there.
        /// </summary>
        public YarnSegmentSpan originalSpan;

        /// <summary>
        /// These three indexes start at -1 in the public constructor and are restored by Read.
        /// </summary>
        public int YcaColorIndexToWrite;
        public int ColorIndexToWrite;
        public int YaIndexForUI;
        
        /// <summary>
        /// Null until SetExpandedColors or Read sets it. Entries follow the order of the expanded
        /// colour array, and the atomic case of HashOfYarnAreaIndex reads element 0.
        /// </summary>
        public PerColorData[] dataPerColor;

        /// <summary>
        /// Read by CompareLinks. This field is not part of the stream.
        /// </summary>
        public LinkedYarnSegmentSpan equivalentSpanOfOtherPart;

        /// <summary>
        /// The object id from the version header; of all the records here, only this class keeps
        /// it.
        /// </summary>
        internal int _ObjId;

        /// <summary>
        /// The result depends on the kind of colour. It is -2 without a colour. For an atomic
        /// colour it is the first entry's YAIndex. A plating colour packs the YAIndex values and
        /// multiplies by ColorIndex. A multi-system colour gives its index with a variant bit. Any
        /// other colour gives -1.
        /// </summary>
        public long HashOfYarnAreaIndex {
            get{
                if (Color == null) {
                    return -2;
                }

                if (Color.IsAtomic) {
                    return dataPerColor[0].YAIndex;
                } else if (Color.IsPlating) {
                    // Each entry shifts the earlier bits up 16 and ORs in its low 16 bits, so -1
                    // packs as 0xffff. With more than four entries, the earliest bits fall off the
                    // 64-bit value. For example, YAIndex values 3 and 5 pack to (3 << 16) | 5 =
                    // 196613, which is then multiplied by ColorIndex.
                    long colorHash = 0;
                    foreach (PerColorData pcd in dataPerColor) {
                        colorHash = colorHash << 16 | (pcd.YAIndex & 0xffff);
                    }
                    colorHash *= Color.ColorIndex;
                    return colorHash;
                } else if (Color.IsMultiSystem) {
                    // Bit 29 marks the SecondMSVariant flag and bit 28 its absence. For example,
                    // index 5 without the flag gives 5 | 268435456 = 268435461.
                    long ind = Color.ColorIndexWithoutSubcolor;
                    if ((this.linkedSpanFlags & LinkedSpanFlags.SecondMSVariant) != 0) {
                        ind |= (1<<29);
                    } else {
                        ind |= (1 << 28);
                    }
                    return ind;
                }

                return -1;
            }
        }

        /// <summary>
        /// Copies row, part, region, colour and direction from the source span and gives every
        /// nested record its own fresh instance. dataPerColor stays null until SetExpandedColors is
        /// called.
        /// </summary>
        public LinkedYarnSegmentSpan(YarnSegmentSpan other, int leftColTimes2, int rightColTimes2)
        {
            LeftColTimes2 = leftColTimes2;
            RightColTimes2 = rightColTimes2;
            linkedSpanFlags = (LinkedSpanFlags)0 /* NoFlags */;
            originalSpan = other;
            RowNumber = other.RowNumber;
            RecolorRowIndex = other.RecolorRowIndex;
            PartNumber = other.PartNumber;
            RegionIndex = other.RegionIndex;
            Color = other.Color;
            CombinedCarriageDirection = other.CombinedCarriageDirection;

            YcaColorIndexToWrite = -1;
            ColorIndexToWrite = -1;
            YaIndexForUI = -1;
            dataPerColor = null;

            connectionModuleParameters = new ConnectionModuleParameters();
            connectionModuleParameters.moduleKey = 0;
            // UInt16.MaxValue is the constructor's starting value for moduleRow, while moduleKey
            // starts at 0.
            connectionModuleParameters.moduleRow = UInt16.MaxValue;
            connectionModuleParameters.conInstance = null;
            connectionModuleParameters.cdFromModule = other.carrDirFromModule;

            yarnAreaCalculationParameters = new YarnAreaCalculationParameters();
            yarnAreaCalculationParameters.SubColor = other.SubColor;
            yarnAreaCalculationParameters.RegionIndex = -1;
            KWPartNumber = 0;

            displayParameters = new DisplayParameters();


            designNotChangedSinceTheLastRecolor = new DesignNotChangedSinceLastRecolor();
        }

        /// <summary>
        /// Produces text such as "12(3):4..9      Color:Red/Second", where the suffix appears only
        /// with SecondMSVariant. Color must be non-null.
        /// </summary>
        public override string ToString()
        {
            string withFlags = "";
            if (0 != (linkedSpanFlags & LinkedSpanFlags.SecondMSVariant)) {
                withFlags = "/Second";
            }
            return RowNumber.ToString() + "(" + RecolorRowIndex.ToString() + "):" + LeftColTimes2.ToString() + ".." + RightColTimes2.ToString() + "      Color:" + Color.Name + withFlags;
        }

        /// <summary>
        /// The inclusive ranges share at least one doubled column. For example, 2..6 and 6..9 give
        /// l = 6 and r = 6, which counts as overlapping.
        /// </summary>
        public bool Overlapps(LinkedYarnSegmentSpan other)
        {
            int l = Math.Max(this.LeftColTimes2, other.LeftColTimes2);
            int r = Math.Min(this.RightColTimes2, other.RightColTimes2);
            return l <= r;
        }

        /// <summary>
        /// This also accepts a gap of up to 2 on the doubled scale. For example, 2..4 and 6..8 give
        /// l = 6 and r = 4, and 6 - 2 &lt;= 4 holds.
        /// </summary>
        public bool OverlappsOrIsClose(LinkedYarnSegmentSpan other)
        {
            int l = Math.Max(LeftColTimes2, other.LeftColTimes2);
            int r = Math.Min(RightColTimes2, other.RightColTimes2);
            return l - 2 <= r;
        }

        /// <summary>
        /// Searches in three passes, and the first pass that matches wins. The first pass looks for
        /// an exact ColorIndexWithoutSubcolor, the second for a yarn-carrier entry whose
        /// OriginalYarnColor equals colorIndex, and the third for an entry whose index is 201. It
        /// returns null when dataPerColor is null or no pass matches.
        /// </summary>
        public LinkedYarnSegmentSpan.PerColorData GetDataForColor(int colorIndex)
        {
            if (dataPerColor == null) {
                return null;
            }

            foreach (PerColorData data in dataPerColor) {
                if (data.ExpandedColor.Color.ColorIndexWithoutSubcolor == colorIndex) {
                    return data;
                }
            }

            foreach (PerColorData data in dataPerColor) {
                if (data.ExpandedColor.Color.IsYarnCarrier) {
                    if (data.ExpandedColor.Color.OriginalYarnColor == colorIndex) {
                        return data;
                    }
                }
            }

            foreach (PerColorData data in dataPerColor) {
                // This pass ignores colorIndex and accepts any entry whose
                // ColorIndexWithoutSubcolor is 201.
                if (data.ExpandedColor.Color.ColorIndexWithoutSubcolor == 201) {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the array is unset or dataIndex is at or past its length; otherwise it
        /// returns the entry at dataIndex.
        /// </summary>
        public LinkedYarnSegmentSpan.PerColorData GetDataForIndex(int dataIndex)
        {
            if (dataPerColor == null || dataPerColor.Length <= dataIndex) {
                return null;
            } else {
                return dataPerColor[dataIndex];
            }
        }

        /// <summary>
        /// Replaces dataPerColor with one new entry per expanded colour, in the same order, each
        /// pointing back to this span. For plating members it copies the IsAbdeckfaden flag and at
        /// most one flag of the Q family.
        /// </summary>
        public void SetExpandedColors(ColorEntry.ExpandedColor[] expandedColors)
        {
            dataPerColor = new PerColorData[expandedColors.Length];
            for (int i = 0; i < expandedColors.Length; i++) {
                dataPerColor[i] = new PerColorData(this, expandedColors[i]);

                if (expandedColors[i].PlatingColor != null) {
                    ColorEntry.WeftFalgs wf = expandedColors[i].PlatingColor.PlatingMemberColorFlags(expandedColors[i].PlatingIndex);
                    if ((wf & ColorEntry.WeftFalgs.IsAbdeckfaden) != 0) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsAbdeckfaden;
                    }
                    // The checks run in order and the first match wins. IsQ and IsQW must appear
                    // in full, while the three QT variants compare the bits under the IsQT3 mask
                    // against each variant's value.
                    if ((wf & ColorEntry.WeftFalgs.IsQ) == ColorEntry.WeftFalgs.IsQ) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQ;
                    } else if ((wf & ColorEntry.WeftFalgs.IsQW) == ColorEntry.WeftFalgs.IsQW) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQw;
                    } else if ((wf & ColorEntry.WeftFalgs.IsQT3) == ColorEntry.WeftFalgs.IsQT1) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt1;
                    } else if ((wf & ColorEntry.WeftFalgs.IsQT3) == ColorEntry.WeftFalgs.IsQT2) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt2;
                    } else if ((wf & ColorEntry.WeftFalgs.IsQT3) == ColorEntry.WeftFalgs.IsQT3) {
                        dataPerColor[i].PerColorFlags |= ExpandedColorFlags.IsQt3;
                    }
                }
            }
        }

	    /// <summary>
	    /// Converts the doubled bounds into inclusive column ranges for both beds, clamped to 0 and
	    /// to length - 1. On the front bed, LeftColTimes2 rounds up and RightColTimes2 rounds down.
	    /// For example, 3..7 gives front columns 2..3.
	    /// </summary>
	    public void CalculateRanges(int frontLength, int rearLength, out int firstFrontCol, out int lastFrontCol, out int firstRearCol, out int lastRearCol)
	    {
            int rearCarrierOffset = originalSpan.RearRacking;
            int maxOffsetPerBed = 5000;

            int maxOffset = 2 * maxOffsetPerBed;
            firstFrontCol = Math.Max(0, (LeftColTimes2 + 1) / 2);
            lastFrontCol = Math.Min(RightColTimes2 / 2, frontLength - 1);
            // Adding maxOffset keeps the dividend non-negative down to -10000, so the division
            // floors instead of truncating toward zero. For example, LeftColTimes2 = -3 with no
            // racking gives (9997 / 2) - 5000 = -2, then clamped to 0. For 3..7 with no racking,
            // the rear range is 1..3.
            firstRearCol  = Math.Max(0,                    rearCarrierOffset + (LeftColTimes2 + maxOffset) / 2 - maxOffsetPerBed);
            lastRearCol   = Math.Min(rearCarrierOffset +  (RightColTimes2 - 1 + maxOffset) / 2 - maxOffsetPerBed, rearLength - 1);
	    }

        /// <summary>
        /// An overload, not an override of object.Equals, so collections that call object.Equals do
        /// not use it. It compares only ColorIndex and the two bounds, and both spans need a
        /// non-null Color.
        /// </summary>
        public bool Equals(LinkedYarnSegmentSpan other)
        {
            bool tmp = Color.ColorIndex == other.Color.ColorIndex &&
                       LeftColTimes2 == other.LeftColTimes2 &&
                       RightColTimes2 == other.RightColTimes2;
            return tmp;
        }

        /// <summary>
        /// Two null spans match, and exactly one null span is a single difference. Otherwise the
        /// scalar fields are compared, the per-colour entries only when chkChilds is set, and the
        /// colours last in every case.
        /// </summary>
        internal static void Chk4Differences(LinkedYarnSegmentSpan yNative, LinkedYarnSegmentSpan yManaged, bool doThrow, ref bool identical, bool chkChilds)
        {
            if (yNative == null && yManaged == null) {
                return;
            }

            if ((yNative == null && yManaged != null) ||
                (yNative != null && yManaged == null)) {
                DebugSupport.HandleDifference(doThrow, ref identical);
                return;
            }

            if (yNative.LeftColTimes2 != yManaged.LeftColTimes2) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.RightColTimes2 != yManaged.RightColTimes2) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.RowNumber != yManaged.RowNumber) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.CombinedCarriageDirection != yManaged.CombinedCarriageDirection) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }
            if (yNative.linkedSpanFlags != yManaged.linkedSpanFlags) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            }

            // The per-colour loop runs over the length of the yNative array.
            if (yNative.dataPerColor == null != (yManaged.dataPerColor == null)) {
                DebugSupport.HandleDifference(doThrow, ref identical);
            } else if (yNative.dataPerColor != null && chkChilds) {
                for (int i = 0; i < yNative.dataPerColor.Length; i++) {
                    PerColorData.Chk4Differences(yNative.dataPerColor[i], yManaged.dataPerColor[i], doThrow, ref identical);
                }
            }

            ColorEntry.Chk4Differences(yNative.Color, yManaged.Color, doThrow, ref identical);
        }

        /// <summary>
        /// With an equivalent span present, any flag difference outside the bits in 0x18000 returns
        /// false at once. Every per-colour entry then needs an equivalent that passes
        /// PerColorData.CompareLinks; a missing equivalent makes the result false. dataPerColor
        /// must be set.
        /// </summary>
        internal bool CompareLinks() {
           
            bool identical = true;
            LinkedYarnSegmentSpan other = this.equivalentSpanOfOtherPart;
            if (other != null) {
                if ((((int)this.linkedSpanFlags ^ (int)other.linkedSpanFlags) & ~0x18000) != 0) {
                    return false;
                }
            }

            foreach (PerColorData data in this.dataPerColor) {
                LinkedYarnSegmentSpan.PerColorData otherData = data.equivalentPerColorDataOfOtherPart;

                if (otherData != null) {
                    identical &= LinkedYarnSegmentSpan.PerColorData.CompareLinks(data, otherData);
                } else {
                    identical = false;
                }
                
            }
            return identical;
        }

        /// <summary>
        /// Preallocates blank spans for import. Their nested records stay null until Read links
        /// them.
        /// </summary>
        internal static LinkedYarnSegmentSpan[] CreateArray(int nrOfElements)
        {
            LinkedYarnSegmentSpan[] arr = new LinkedYarnSegmentSpan[nrOfElements];
            for (int i = 0; i < arr.Length; i++) {
                arr[i] = new LinkedYarnSegmentSpan();
            }
            return arr;
        }

        internal LinkedYarnSegmentSpan() {}
        /// <summary>
        /// Reads the span fields in a fixed order, then the per-colour links and the four nested
        /// records as indexes into ImportArrays. Only version 1 is decoded.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a) {
            int myVersion = -1;
            r.ReadVersionHeader(23434902, out myVersion, out _ObjId);
            if (myVersion == 1) {
                this.LeftColTimes2 = r.ReadInt();
                this.RightColTimes2 = r.ReadInt();
                int linkedSpanFlagsTmp;
                r.Read(out linkedSpanFlagsTmp);this.linkedSpanFlags = (LinkedSpanFlags)linkedSpanFlagsTmp;
                
                this.originalSpan = YarnSegmentSpan.ReadLink(r, a);
                this.RowNumber = r.ReadInt();
                this.RecolorRowIndex = r.ReadInt();
                this.PartNumber = r.ReadInt();
                this.RegionIndex = r.ReadInt();
                this.Color = ColorEntry.ReadLink(r, a);
                r.Read(out this.CombinedCarriageDirection);
                this.YcaColorIndexToWrite = r.ReadInt();
                this.ColorIndexToWrite = r.ReadInt();
                this.YaIndexForUI = r.ReadInt();
                {
                    long dataPerColorCnt = r.ReadLinkCount();
                    // The array length is taken straight from the stored count.
                    this.dataPerColor = new PerColorData[dataPerColorCnt];
                    for (long dataPerColori = 0; dataPerColori < dataPerColorCnt; dataPerColori++) {
                        this.dataPerColor[dataPerColori] = PerColorData.ReadLink(r, a);
                    }
                    
                }
                this.displayParameters = DisplayParameters.ReadLink(r, a);
                this.connectionModuleParameters = ConnectionModuleParameters.ReadLink(r, a);
                this.yarnAreaCalculationParameters = YarnAreaCalculationParameters.ReadLink(r, a);
                this.designNotChangedSinceTheLastRecolor = DesignNotChangedSinceLastRecolor.ReadLink(r, a);
            }
        } //Read

        /// <summary>
        /// Reads an int index: a negative value gives null, and any other value gives the
        /// preallocated span at that slot of a.LinkedYarnSegmentSpans.
        /// </summary>
        internal static LinkedYarnSegmentSpan ReadLink(TypedReader r, ImportArrays a)
        {
            long t = r.ReadInt();
            if (t < 0) {
                return null;
            } else {
                return a.LinkedYarnSegmentSpans[t];
            }
        } //ReadLink
    } //LinkedYarnSegmentSpan
}
