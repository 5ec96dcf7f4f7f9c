/*
 * Represents a grid line between two grid points. Each line is numbered by and registered with its
 * grid, and keeps the intersections it shares with other lines, which are removed from both sides
 * at once. For a spatial tree it reports an X interval and a rectangle that covers both endpoints
 * before and after a move, and it holds the tree node that the tree assigns to it.
 */
using Phx.Infrastructure.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_GridLine : IGA_SurroundingIntervalAccessor, IGA_SurroundingRectangleAccessor, IGA_CanStoreTreeNode
    {
        /// <summary>
        /// Reads the old positions (Pos), not NewPos, and orders them. For example, P1.Pos.Y = 3
        /// and P2.Pos.Y = 1 give vMin = 1 and vMax = 3.
        /// </summary>
        static public void VerticalRange(GA_GridLine line, out float vMin, out float vMax)
        {
            float v1 = line.P1.Pos.Y;
            float v2 = line.P2.Pos.Y;
            vMin = Math.Min(v1, v2);
            vMax = Math.Max(v1, v2);
        }

        /// <summary>
        /// Works the same way as VerticalRange but on X. GetInterval uses this, so the interval
        /// reflects Pos only.
        /// </summary>
        static public void HorizontalRange(GA_GridLine line, out float vMin, out float vMax)
        {
            float v1 = line.P1.Pos.X;
            float v2 = line.P2.Pos.X;
            vMin = Math.Min(v1, v2);
            vMax = Math.Max(v1, v2);
        }

        /// <summary>
        /// Each member is a separate bit, so the flags can be combined and tested with &amp;.
        /// </summary>
        [FlagsAttribute]
        public enum GridLineFlags : int
        {
            Moved = 0x01,
            HasBeenProcessed = 0x02,
            IsShortConnectionFloat = 0x04, // these lines are not cutted but, lines on the same position will reamain on the same position. 
            IsStatic = 0x08,  // no loops on this line at the moment
            IsHanging = 0x10,  // the animation moves the line to the same position as its base point, or to somewhere behind the other loops and intersections 
            IsAuxLine = 0x20,    // not an original grid line
            IsFDF = 0x40,  // (only if !IsAuxLine): this line is displayed fifty/fifty in the middle  
            MaxLengthWasChanged = 0x80,
            LineIsActive = 0x100,
        }

        public GA_GridPoint P1;
        public GA_GridPoint P2;
        /// <summary>
        /// Each GA_Intersection is expected to sit in the lists of both its L1 and its L2.
        /// DeleteIntersection depends on this to unlink it from both lines.
        /// </summary>
        public LinkedList<GA_Intersection> Intersections;
        public GridLineFlags Flags;
        public uint Index;
        public GA_KnittingElementLoop Loop;  // this gridLine represents this Loop
        public struct ZInfo
        {
            public float UValue;    // a point on the line
            public int ZIndex;      // and its ZIndex

            public override string ToString()
            {
                return UValue.ToString("F3") + ":" + ZIndex.ToString();
            }
        }
        public ZInfo[] ZInfoTable;
        /// <summary>
        /// The constructor starts MaxLength at 1.0.
        /// </summary>
        public float MaxLength;
        public float LastMaxLength;  // the last value before MaxLength was increased by V_MAX_LINE_LENGTH_TO_ADD
        /// <summary>
        /// The constructor sets all four neighbour links to null.
        /// </summary>
        public GA_GridLine LeftLineAtP1, RightLineAtP1, LeftLineAtP2, RightLineAtP2;
        public float Force;
        public int LineIndex;    // in a solution state: the index of the RemaingUnordedLines list where this line was in when its Cycle was done 

        /// <summary>
        /// An opaque slot written and read only through IGA_CanStoreTreeNode. It stays null until a
        /// tree stores its node here.
        /// </summary>
        protected object treeNode;
        /// <summary>
        /// With a non-null grid, the line takes the current grid.LineIndex and then increments it,
        /// so lines are numbered in creation order and appended to LinesByIndex. With a null grid,
        /// Index stays 0. The constructor does not call AddLine on p1 or p2.
        /// </summary>
        public GA_GridLine(GA_OrderGrid grid, GA_GridPoint p1, GA_GridPoint p2, GA_KnittingElementLoop loop)
        {
            P1 = p1;
            P2 = p2;
            Intersections = new LinkedList<GA_Intersection>();
            if (grid != null)
            {
                Index = grid.LineIndex++;
                grid.LinesByIndex.Add(this);
            }
            Loop = loop;
            MaxLength = 1.0f;
            LeftLineAtP1 = null;
            RightLineAtP1 = null;
            LeftLineAtP2 = null;
            RightLineAtP2 = null;
            treeNode = null;
            LineIndex = 0;
        }

        public override string ToString()
        {
            // ToShortString prints NewPos, so the text shows the moved endpoints.
            return "(" + P1.ToShortString() + ") ------ (" + P2.ToShortString() + ") (" + Flags.ToString() + ")";
        }



        /// <summary>
        /// Removes inter from the other line's list first and then from this line's own list. If
        /// this line is neither L1 nor L2, only its own list changes.
        /// </summary>
        public void DeleteIntersection(GA_Intersection inter)
        {
            if (this == inter.L1)
            {
                inter.L2.Intersections.Remove(inter);
            }
            else if (this == inter.L2)
            {
                inter.L1.Intersections.Remove(inter);
            }
            Intersections.Remove(inter);
        }


        /// <summary>
        /// Each pass removes the current first node, so the loop ends when the list is empty. A
        /// foreach over Intersections would fail here, because the list is changed while it is
        /// being walked.
        /// </summary>
        public void DeleteAllIntersections()
        {
            while (Intersections.First != null)
            {
                DeleteIntersection(Intersections.First.Value);
            }
        }

        /* __________________________________________ TreeNode logic implementation __________________________________________ */
        public void GetInterval(out float min, out float max)
        {
            // The interval is the X extent of the old positions only, unlike
            // GetSurroundingRectangle, which also covers NewPos.
            GA_GridLine.HorizontalRange(this, out min, out max);
        }

        /// <summary>
        /// Euclidean length between the new positions. For example, (0,0) to (3,4) gives 5.
        /// </summary>
        public float GetLength()
        {
            float deltaX = (P2.NewPos.X - P1.NewPos.X);
            float deltaY = (P2.NewPos.Y - P1.NewPos.Y);
            return (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        /// <summary>
        /// Starts from P1's Pos/NewPos pair and widens the bounds with P2's two positions, so all
        /// four points are enclosed. For example, P1 Pos(0,0) NewPos(2,1) and P2 Pos(1,3)
        /// NewPos(-1,2) give l = -1, r = 2, b = 0, t = 3, which is RectangleF(-1, 0, 3, 3).
        /// </summary>
        public RectangleF GetSurroundingRectangle()
        {
            float l, r;
            if (P1.Pos.X < P1.NewPos.X)
            {
                l = P1.Pos.X;
                r = P1.NewPos.X;
            }
            else
            {
                l = P1.NewPos.X;
                r = P1.Pos.X;
            }
            float b, t;
            if (P1.Pos.Y < P1.NewPos.Y)
            {
                b = P1.Pos.Y;
                t = P1.NewPos.Y;
            }
            else
            {
                b = P1.NewPos.Y;
                t = P1.Pos.Y;
            }
            if (P2.Pos.X < l)
            {
                l = P2.Pos.X;
            }
            if (P2.NewPos.X < l)
            {
                l = P2.NewPos.X;
            }

            if (P2.Pos.X > r)
            {
                r = P2.Pos.X;
            }
            if (P2.NewPos.X > r)
            {
                r = P2.NewPos.X;
            }

            if (P2.Pos.Y < b)
            {
                b = P2.Pos.Y;
            }
            if (P2.NewPos.Y < b)
            {
                b = P2.NewPos.Y;
            }

            if (P2.Pos.Y > t)
            {
                t = P2.Pos.Y;
            }
            if (P2.NewPos.Y > t)
            {
                t = P2.NewPos.Y;
            }

            return new RectangleF(l, b, r - l, t - b);
        }

        /// <summary>
        /// An explicit interface implementation, so it can only be called through an
        /// IGA_CanStoreTreeNode reference.
        /// </summary>
        object IGA_CanStoreTreeNode.GetTreeNode()
        {
            return this.treeNode;
        }

        void IGA_CanStoreTreeNode.SetTreeNode(object node)
        {
            treeNode = node;
        }
    }
}
